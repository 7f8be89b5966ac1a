/*
 * Drives a kitchen door's texture frame, looping audio volume and one-shot clips from the current
 * RotationAngle of its RotateTowards component, polled every frame. Start caches the rotator and
 * primes the trigger states silently, so the angle the door starts at plays no clip. Each part is
 * skipped when its audio source, texture or trigger list is missing.
 */
using UnityEngine;


public class KitchenOpenable : MonoBehaviour
{
    // === === ===   Editor Fields   === === === //

    // Door Texture

    [Header("Texture Change")]
    public ConditionType TextureChangeCondition;
    public float TextureChangeAngle;

    [Header("Inside Audio")]
    public AudioSource OpenAudio;
    public float QuietValue;
    public float LoudValue;

    public AnimatedTexture DoorTexture;


    [Header("Trigger Audio")]
    public AudioSource TriggerAudio;
    public AudioTrigger[] Triggers;

    // === === ===   Hidden Fields   === === === //

    // Door State

    RotateTowards DoorRotator;

    // === === ===   Monobehavior   === === === //

    private void Start()
    {
        DoorRotator = GetComponent<RotateTowards>();
        // Silent mode records which triggers already contain the starting angle without playing
        // their clips.
        UpdateTriggerAudio(true);
    }

    private void Update()
    {
        UpdateTexture();
        UpdateInsideAudio();
        UpdateTriggerAudio();
    }

    // === === ===   Private Methods   === === === //

    private void UpdateTexture()
    {
        if (DoorTexture == null)
        {
            return;
        }

        if (TextureChangeCondition == ConditionType.LessThan)
        {
            // Frame 1 is shown while the condition holds and frame 0 otherwise; the comparisons
            // are strict, so an angle equal to TextureChangeAngle always gives frame 0.
            if (DoorRotator.RotationAngle < TextureChangeAngle)
            {
                DoorTexture.SetFrame(1);
            }
            else
            {
                DoorTexture.SetFrame(0);
            }
        }
        else if (TextureChangeCondition == ConditionType.MoreThan)
        {
            if (DoorRotator.RotationAngle > TextureChangeAngle)
            {
                DoorTexture.SetFrame(1);
            }
            else
            {
                DoorTexture.SetFrame(0);
            }
        }
    }
    private void UpdateInsideAudio()
    {
        if (OpenAudio == null)
        {
            return;
        }

        // Maps the angle linearly onto volume 0..1 between QuietValue and LoudValue. For example,
        // Quiet 10 and Loud 90 give Range 80, and an angle of 50 gives (50 - 10) / 80 = 0.5.
        float Range = LoudValue - QuietValue;
        float RangeSignedSign01 = Mathf.Sign(Range);

        float RotationOffset = DoorRotator.RotationAngle + (-RangeSignedSign01 * QuietValue);
        RotationOffset /= Range;

        OpenAudio.volume = Mathf.Clamp01(RotationOffset);
    }

    private void UpdateTriggerAudio(bool silentMode = false)
    {
        if (TriggerAudio == null || Triggers == null || Triggers.Length == 0)
        {
            return;
        }

        foreach (AudioTrigger trigger in Triggers)
        {
            // The swap writes back into the shared trigger object, so a reversed range is
            // corrected once and stays corrected.
            if (trigger.RangeMax < trigger.RangeMin)
            {
                float tempSwap = trigger.RangeMax;
                trigger.RangeMax = trigger.RangeMin;
                trigger.RangeMin = tempSwap;
            }

            // The buffer widens the range only after the angle is already inside it. For example,
            // with range 30..60 and buffer 5, the clip plays on entering above 30, and the trigger
            // stays in range until the angle falls below 25 or rises above 65, so small jitter at
            // an edge does not replay the clip.
            float bufferSize = trigger.IsInRange ? trigger.bufferSize : 0f;

            if (DoorRotator.RotationAngle > trigger.RangeMin - bufferSize && DoorRotator.RotationAngle < trigger.RangeMax + bufferSize)
            {
                if (!trigger.IsInRange && !silentMode)
                {
                    TriggerAudio.PlayOneShot(trigger.TriggerClip);
                }

                trigger.IsInRange = true;
            }
            else
            {
                trigger.IsInRange = false;
            }
        }
    }

    // === === ===   Nested Stuffs   === === === //

    public enum ConditionType { MoreThan, LessThan }

    [System.Serializable]
    public class AudioTrigger
    {
        public float RangeMin;
        public float RangeMax;
        public float bufferSize;
        public AudioClip TriggerClip;

        [HideInInspector]
        public bool IsInRange = false;
    }
}
