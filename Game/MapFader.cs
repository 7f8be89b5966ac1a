/*
 * Fades this object's material in as red alpha and scales the game controller's master volume by
 * one minus that alpha, then fires a one-shot callback. FadeIn and FadeOut only set a mode and a
 * starting value. Update advances FadeTime each frame and clamps it to 0..1 to get the alpha.
 */
using UnityEngine;

public class MapFader : MonoBehaviour {
    /// <summary>
    /// FadeTime runs past 1 up to this value, so a fade in holds full alpha for 0.25 s (0.5 at 2
    /// per second). A fade out reaches full alpha at 1/3 s and ends at 0.5 s.
    /// </summary>
    private const float Start_Opaqueness = 1.5f;
    private const float IN_FACTOR = 2.0f;
    private const float OUT_FACTOR = 3.0f;

    private Renderer FaderRenderer;
    /// <summary>
    /// Defaults to FadeIn with FadeTime 0, so the first Update ends that fade at once, leaving
    /// alpha 0 and full volume.
    /// </summary>
    private FadeMode CurrentFadeMode;
    private float FadeTime;
    public delegate void FadeEventHandler();

    private enum FadeMode {
        FadeIn,
        FadeOut,
        NoFade
    }

    public FadeEventHandler OnFadeInComplete;
    public FadeEventHandler OnFadeOutComplete;
    

    private void Start() {
        FaderRenderer = GetComponent<Renderer>();
    }

    public void FadeIn() {
        CurrentFadeMode = FadeMode.FadeIn;
        FadeTime = Start_Opaqueness;
    }

    public void FadeOut() {
        CurrentFadeMode = FadeMode.FadeOut;
        FadeTime = 0;
    }

    public bool IsFading {
        get { return (CurrentFadeMode != FadeMode.NoFade); }
    }

    private void Update() {

        if (CurrentFadeMode == FadeMode.NoFade) {
            return;
        }
        float deltatime = Time.deltaTime;
        // A frame longer than 1/80 s counts as 1/80 s, so a hitch slows the fade instead of
        // skipping it.
        if (deltatime > 1.0f / 80.0f) {
            deltatime = 1.0f / 80.0f;
        }
        if (CurrentFadeMode == FadeMode.FadeIn) {
            FadeTime -= deltatime * IN_FACTOR;
        }
        else {
            FadeTime += deltatime * OUT_FACTOR;
        }

        float Clamptime = Mathf.Clamp(FadeTime, 0.0f, 1.0f);
        float VolumeScale = 1.0f - Clamptime;

        FaderRenderer.material.color = new Color(1, 0, 0, Clamptime);

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetFractionOfMasterVolume(VolumeScale);

        if (CurrentFadeMode == FadeMode.FadeIn && FadeTime < 0.0f) {
            CurrentFadeMode = FadeMode.NoFade;
            if (OnFadeInComplete != null) {
                OnFadeInComplete();
            }
            // The handler is cleared after it fires, so it runs once and must be set again for the
            // next fade.
            OnFadeInComplete = null;
        }
        else if (CurrentFadeMode == FadeMode.FadeOut && FadeTime > Start_Opaqueness) {
            CurrentFadeMode = FadeMode.NoFade;
            if (OnFadeOutComplete != null) {
                OnFadeOutComplete();
            }
            OnFadeOutComplete = null;
        }
    }
}
