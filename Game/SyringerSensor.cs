/*
 * Drives the vendor's "HasSyringe" animator flag from a short timer. While a syringe or popper
 * overlaps the trigger, the timer is held at 0.5 seconds, so the flag turns false half a second
 * after the last overlap.
 */
using UnityEngine;

public class SyringerSensor : MonoBehaviour
{
    float TimeToClose = -1f;
    public Animator VendorAnimator;

    public AudioSource DropSoundSource;

    // Update is called once per frame
    void Update()
    {
        TimeToClose -= Time.deltaTime;
        if (TimeToClose < 0f)
        {
            VendorAnimator.SetBool("HasSyringe", false);

        }
        else
        {
            VendorAnimator.SetBool("HasSyringe", true);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if ((other.gameObject.GetComponentInParent<SyringeController>() != null) ||
            (other.gameObject.GetComponentInParent<PopperController>() != null))
        {
            // An expired timer means this is a new arrival, so the drop sound plays once rather
            // than on every overlapping frame.
            if (TimeToClose < 0f)
            {
                DropSoundSource.Play();
            }
            TimeToClose = 0.5f;
        }
    }
}
