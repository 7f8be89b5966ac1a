/*
 * On scene start, sets the game controller's loop count, kills, hits taken and the two
 * weapon-touched flags back to zero or false.
 */
using UnityEngine;

public class StatsResetter : MonoBehaviour
{
    void Start()
    {
        GlobalGameInfo.Instance.GameControllerInstance.LoopKills = 0;
        GlobalGameInfo.Instance.GameControllerInstance.LoopHitsTaken = 0;
        GlobalGameInfo.Instance.GameControllerInstance.Loop = 0;
        GlobalGameInfo.Instance.GameControllerInstance.BlueWeaponTouched = false;
        GlobalGameInfo.Instance.GameControllerInstance.MinigunTouched = false;
    }
}
