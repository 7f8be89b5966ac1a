/*
 * Each physics step shows 0, whether or not a map is loaded.
 */
using UnityEngine;

public class HUDCurrentLoopNumber : HUDNumber {

    void FixedUpdate()
    {
        if (GlobalGameInfo.Instance.Map != null)
        {
            SetToValue(0);
        }
        else
        {
            SetToValue(0);
        }
    }
}
