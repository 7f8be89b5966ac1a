/*
 * Each physics step sets this digit to the fixed value 1.
 */
using UnityEngine;

public class HUDCurrentMapNumber : HUDNumber {

    void FixedUpdate()
    {
        SetToValue(1);
    }

}
