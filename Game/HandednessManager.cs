/*
 * Turns the per-hand movement and turning objects on or off to match the dominant hand, tracking
 * solution and thumbpad-swap settings. Start applies the settings once. FixedUpdate then compares
 * the cached copies with the live settings every physics step and reapplies them only when one
 * differs. UpdateOptions refreshes the cache first and then sets all four objects' active states
 * from one of eight branches.
 */
using UnityEngine;

public class HandednessManager : MonoBehaviour
{
    public GameObject LeftLocomoter;
    public GameObject LeftRotator;
    public GameObject RightLocomoter;
    public GameObject RightRotator;
    /// <summary>
    /// These three fields cache the settings as they were last applied; only UpdateOptions writes
    /// them, and FixedUpdate reads them to detect a change.
    /// </summary>
    private Settings.Handedness DominantHand;
    private Settings.Tracking TrackingSoltion;
    private bool SwapThumbpads;

    // Use this for initialization
    private void Start()
    {
        // Needed because the cached fields start at their default enum values, so settings equal
        // to those defaults would never look changed in FixedUpdate and the objects would keep
        // their scene state.
        UpdateOptions();
    }
	
    /// <summary>
    /// Rebuilds only when one of the three settings changes after the last rebuild.
    /// </summary>
    private void FixedUpdate()
    {
        if (DominantHand == Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand && TrackingSoltion == Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution && SwapThumbpads == Singleton<GlobalGameInfo>.Instance.GameSettings.SwapThumbpads)
        {
            return;
        }
        UpdateOptions();
    }

    private void UpdateOptions()
    {
        // The cache is refreshed before the branches run, so a combination that matches no branch
        // leaves every object as it was and is not retried until a setting changes again.
        DominantHand = Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand;
        TrackingSoltion = Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution;
        SwapThumbpads = Singleton<GlobalGameInfo>.Instance.GameSettings.SwapThumbpads;

        // Swapping the thumbpads mirrors the hand assignment; in the right-facing setups no
        // rotator is active.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.SwapThumbpads)
        {
            // LEFTHANDED + FRONTFACING
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand == Settings.Handedness.Left && Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution == Settings.Tracking.Frontfacing)
            {
                // For example, swapped with Left and Frontfacing gives the same layout as
                // unswapped with Right and Frontfacing: left stick moves and right stick turns.
                LeftLocomoter.SetActive(true);
                LeftRotator.SetActive(false);
                RightLocomoter.SetActive(false);
                RightRotator.SetActive(true);
            }
            // RIGHTHANDED + FRONTFACING
            else if (Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand == Settings.Handedness.Right && Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution == Settings.Tracking.Frontfacing)
            {
                LeftLocomoter.SetActive(false);
                LeftRotator.SetActive(true);
                RightLocomoter.SetActive(true);
                RightRotator.SetActive(false);
            }
            // LEFTHANDED + RIGHTFACING
            else if (Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand == Settings.Handedness.Left && Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution == Settings.Tracking.Roomscale)
            {
                // In Roomscale exactly one locomoter is on and both rotators are off; with the
                // swap, a left-handed player keeps the left locomoter.
                LeftLocomoter.SetActive(true);
                LeftRotator.SetActive(false);
                RightLocomoter.SetActive(false);
                RightRotator.SetActive(false);
            }
            // RIGHTHANDED + RIGHTFACING
            else if (Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand == Settings.Handedness.Right && Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution == Settings.Tracking.Roomscale)
            {
                LeftLocomoter.SetActive(false);
                LeftRotator.SetActive(false);
                RightLocomoter.SetActive(true);
                RightRotator.SetActive(false);
            }
        }
        else
        {
            // RIGHTHANDED + FRONTFACING
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand == Settings.Handedness.Right && Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution == Settings.Tracking.Frontfacing)
            {
                // Unswapped, a right-handed front-facing player moves with the left stick and
                // turns with the right.
                LeftLocomoter.SetActive(true);
                LeftRotator.SetActive(false);
                RightLocomoter.SetActive(false);
                RightRotator.SetActive(true);
            }
            // LEFTHANDED + FRONTFACING
            else if (Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand == Settings.Handedness.Left && Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution == Settings.Tracking.Frontfacing)
            {
                LeftLocomoter.SetActive(false);
                LeftRotator.SetActive(true);
                RightLocomoter.SetActive(true);
                RightRotator.SetActive(false);
            }
            // RIGHTHANDED + RIGHTFACING
            else if (Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand == Settings.Handedness.Right && Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution == Settings.Tracking.Roomscale)
            {
                // Unswapped Roomscale gives the right-handed player only the left locomoter, the
                // opposite hand from the swapped case.
                LeftLocomoter.SetActive(true);
                LeftRotator.SetActive(false);
                RightLocomoter.SetActive(false);
                RightRotator.SetActive(false);
            }
            // LEFTHANDED + RIGHTFACING
            else if (Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand == Settings.Handedness.Left && Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution == Settings.Tracking.Roomscale)
            {
                // Left-handed Roomscale without the swap leaves only the right locomoter active.
                LeftLocomoter.SetActive(false);
                LeftRotator.SetActive(false);
                RightLocomoter.SetActive(true);
                RightRotator.SetActive(false);
            }
        }
    }
}
