/*
 * Counts down a powerup's remaining time and shows it as the label plus seconds on a child
 * ASCIIText. The glow renderer flickers in the last 1.5 seconds, and the object is deactivated
 * when time runs out. OnEnable restarts the countdown, so reactivating the object reuses it.
 */
using UnityEngine;

public class PowerupEffect : MonoBehaviour
{
    public float EffectTime = 8.0f;
    public Renderer GlowEffect;
    public string BaseLabel = "POWERUP";

    private ASCIIText text;
    private float timePassed;

    // Use this for initialization
    protected void Start()
    {
        this.text = this.GetComponentInChildren<ASCIIText>(true);
        this.timePassed = this.EffectTime;
    }

    void OnEnable()
    {
        this.timePassed = this.EffectTime;
    }

    // Update is called once per frame
    protected void Update()
    {
        this.timePassed -= Time.deltaTime;

        if (this.timePassed < 1.5f)
        {
            // Toggles about every 0.13 seconds: 1.4 s gives 10 (even, glow off) and 1.3 s gives 9
            // (odd, glow on).
            int FlickeringAmount = (int)(this.timePassed * 7.5f);
            if (FlickeringAmount % 2 == 0)
            {
                this.GlowEffect.enabled = false;
            }
            else
            {
                this.GlowEffect.enabled = true;
            }
        }
        else
        {
            this.GlowEffect.enabled = true;
        }

        if (this.timePassed < 0.0f)
        {
            this.gameObject.SetActive(false);
        }

        this.text.DisplayText = this.BaseLabel + " " + string.Format("{0:F1}", this.timePassed);
        this.text.UpdateDisplay();
    }
}
