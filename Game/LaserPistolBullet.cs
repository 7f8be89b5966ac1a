/*
 * Runs the inherited setup, then sets damage to 2 on Hard difficulty or above.
 */
using UnityEngine;
public class LaserPistolBullet : LaserBulletController
{
    void Start()
    {
        base.Start();
        if (GlobalGameInfo.Instance.GetDifficulty() >= GlobalGameInfo.Difficulty.Hard)
            BaseDamage = 2;
    }
}
