/*
 * Eases between two values along a quarter sine or cosine wave, with t clamped to 0..1, and
 * EaseInAndOut joins an ease-in to the midpoint with an ease-out from it. The Vector3 overloads
 * run the float version on each axis with the same t. The Euler variants first wrap the difference
 * into -180..180 degrees so angles turn the short way.
 */
using UnityEngine;

public class CircularInterpolator
{
    public static float EaseOut(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        float cf = end - start;
        // sin(t*pi/2) rises fast and levels off; at t 0.5 it covers about 71% of the distance.
        return start + cf * Mathf.Sin(t * Mathf.PI * 0.5f);
    }

    public static float EaseIn(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        float cf = end - start;
        // 1-cos(t*pi/2) starts slowly; at t 0.5 it covers about 29% of the distance.
        return start + cf * (1 - Mathf.Cos(t * Mathf.PI * 0.5f));
    }

    public static float EaseInAndOut(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        float mid = (start + end) / 2;
        // Each half is rescaled to its own 0..1 range; from 0 to 10 at t 0.25 this gives
        // EaseIn(0,5,0.5) ≈ 1.46.
        if (t < 0.5f)
            return EaseIn(start, mid, t * 2);
        return EaseOut(mid, end, t * 2 - 1);
    }

    public static Vector3 EaseOut(Vector3 start, Vector3 end, float t)
    {
        return new Vector3(EaseOut(start.x, end.x, t), EaseOut(start.y, end.y, t), EaseOut(start.z, end.z, t));
    }

    public static Vector3 EaseIn(Vector3 start, Vector3 end, float t)
    {
        return new Vector3(EaseIn(start.x, end.x, t), EaseIn(start.y, end.y, t), EaseIn(start.z, end.z, t));
    }

    public static Vector3 EaseInAndOut(Vector3 start, Vector3 end, float t)
    {
        return new Vector3(EaseInAndOut(start.x, end.x, t), EaseInAndOut(start.y, end.y, t), EaseInAndOut(start.z, end.z, t));
    }

    public static float EaseOutEuler(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        float cf = end - start;
        // From 350 to 10, cf is -340 and wraps to 20, so t 1 returns 370, the same angle as 10 but
        // outside 0..360.
        if(cf > 180)
            cf -= 360;
        else if(cf < -180)
            cf += 360;
        return start + cf * Mathf.Sin(t * Mathf.PI * 0.5f);
    }

    public static float EaseInEuler(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        float cf = end - start;
        if (cf > 180)
            cf -= 360;
        else if (cf < -180)
            cf += 360;
        return start + cf * (1 - Mathf.Cos(t * Mathf.PI * 0.5f));
    }

    public static float EaseInAndOutEuler(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        float cf = end - start;
        if (cf > 180)
        {
            cf -= 360;
            // end is rewritten to the wrapped target so the midpoint lies on the short path: from
            // 350 to 10, end becomes 370 and the midpoint 360 instead of 180.
            end = start + cf;
        }
        else if (cf < -180)
        {
            cf += 360;
            end = start + cf;
        }
        float mid = (start + end) / 2;
        if (t < 0.5f)
            return EaseIn(start, mid, t * 2);
        return EaseOut(mid, end, t * 2 - 1);
    }

    public static Vector3 EaseOutEuler(Vector3 start, Vector3 end, float t)
    {
        return new Vector3(EaseOutEuler(start.x, end.x, t), EaseOutEuler(start.y, end.y, t), EaseOutEuler(start.z, end.z, t));
    }

    public static Vector3 EaseInEuler(Vector3 start, Vector3 end, float t)
    {
        return new Vector3(EaseInEuler(start.x, end.x, t), EaseInEuler(start.y, end.y, t), EaseInEuler(start.z, end.z, t));
    }

    public static Vector3 EaseInAndOutEuler(Vector3 start, Vector3 end, float t)
    {
        return new Vector3(EaseInAndOutEuler(start.x, end.x, t), EaseInAndOutEuler(start.y, end.y, t), EaseInAndOutEuler(start.z, end.z, t));
    }
}
