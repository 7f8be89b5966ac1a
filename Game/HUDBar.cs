/*
 * Turns current/max into one of seven levels, 0 to 6, shown as a digit: 3 of 10 gives 0.3 × 6 =
 * 1.8, rounded to 2.
 */
using UnityEngine;

public class HUDBar : HUDNumber {

    const int BarLevels = 7;

    protected void SetBar(float current, float max)
    {
        int level = Mathf.RoundToInt(current / max * (BarLevels - 1));
        SetToValue(level);
    }

    protected void SetBarMax()
    {
        SetToValue(BarLevels - 1);
    }
}
