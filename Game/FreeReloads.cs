using UnityEngine;

/// <summary>
/// Powerup that only runs the base start and update.
/// </summary>
public class FreeReloads : PowerupEffect
{
    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }
}
