/*
 * Shakes an object around its starting local position with a separate sine wave on each enabled
 * local axis. Each axis starts at a random phase so the axes do not move in step, and the phases
 * are advanced by frame time.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Vibrator : MonoBehaviour
{
    public bool LocalX = true;
    public bool LocalY = true;
    public bool LocalZ = true;

    public float VibrationsPerSecond = 50.0f;
    public float VibrationAmountLocal = 0.05f;


    float FactorX;
    float FactorY;
    float FactorZ;

    Vector3 StartPosition;

    // Start is called before the first frame update
    void Start()
    {
        // The rest position every offset is added to; moving the object elsewhere afterwards is
        // overwritten on the next frame.
        StartPosition = transform.localPosition;

        // A disabled axis keeps phase 0, and sin(0) is 0, so it gets no offset.
        if (LocalX)
            FactorX = GetRandomVibrateValue();

        if (LocalY)
            FactorY = GetRandomVibrateValue();

        if (LocalZ)
            FactorZ = GetRandomVibrateValue();
    }

    // Update is called once per frame
    void Update()
    {
        // Phase step is 2π × frequency × frame time, for example at 50 per second and 60 fps about
        // 5.24 radians per frame.
        if (LocalX)
        FactorX += Time.deltaTime * Mathf.PI * 2.0f * VibrationsPerSecond;

        if (LocalY)
            FactorY += Time.deltaTime * Mathf.PI * 2.0f * VibrationsPerSecond;

        if (LocalZ)
            FactorZ += Time.deltaTime * Mathf.PI * 2.0f * VibrationsPerSecond;

        // Wrapping keeps the phase small so float precision does not degrade over long runs; sin
        // gives the same value after wrapping.
        FactorX %= 2.0f * Mathf.PI;
        FactorY %= 2.0f * Mathf.PI;
        FactorZ %= 2.0f * Mathf.PI;

        // Each axis moves by at most ±`VibrationAmountLocal` in local units.
        transform.localPosition = StartPosition + new Vector3(Mathf.Sin(FactorX) * VibrationAmountLocal,
                                                              Mathf.Sin(FactorY) * VibrationAmountLocal,
                                                              Mathf.Sin(FactorZ) * VibrationAmountLocal);
    }

    private float GetRandomVibrateValue()
    {
        // A random phase in -2π..2π.
        return ((UnityEngine.Random.value * 4.0f) - 2.0f) * Mathf.PI;
    }
}
