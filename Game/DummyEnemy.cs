/*
 * An enemy whose Start and Update are empty, so no base controller setup or per-frame logic runs.
 */
using UnityEngine;

public class DummyEnemy : EnemyController
{
    protected override void Start()
    {

    }

    protected override void Update()
    {
        return;
    }
}
