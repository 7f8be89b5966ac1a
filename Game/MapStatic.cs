/*
 * Sets up a hand-built map when it is enabled: it registers with the GameController, sets music
 * volume, flags the exit trigger to raise difficulty if asked, and lays out guns kept from the
 * last level and, in compound bow mode, a bow. It then fades in, recentres the player and sets
 * FinishedLoading. ResetPlayerPosition moves the VR space under the eye and turns the rig toward
 * positive Z.
 */
using UnityEngine;

public class MapStatic : MapBase
{
    public GameObject ManuallyCreatedDropContainer;
    public Transform  MapScanOrigin;

    public override GameObject DropContainer
    {
        get { return ManuallyCreatedDropContainer; }
    }

    private void OnEnable()
    {
        // Register this map with the GameController
        var gameController = GameObject.Find("GameController");
        if (gameController != null)
        {
            gameController.GetComponent<GameController>().SetMap(this);
        }

        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance != null)
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetMusicVolume();
        }

        if (IncreaseDifficultyOnExit)
        {
            // Passing true finds the trigger even while it is inactive.
            GetComponentInChildren<NextLevelTrigger>(true).IncreaseLoop = true;
        }

        // Drop the guns carried over from the previous level
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns != null && MapName != "Practice Area")
        {
            GameObject[] gunsToDrop = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns;

            float x = DropContainer.transform.position.x;
            float z = DropContainer.transform.position.z;
            // Guns are spaced 0.5 apart, and the row starts half its width left of the container
            // to centre it: three guns start at x - 0.5 and land at x - 0.5, x and x + 0.5.
            Vector3 pos = new Vector3(x - ((gunsToDrop.Length - 1) * 0.5f * 0.5f), 0, z);

            for (int i = 0; i < gunsToDrop.Length; i ++)
            {
                GameObject gun = Instantiate(gunsToDrop[i]);
                gun.transform.parent   = DropContainer.transform;
                gun.transform.position = pos + new Vector3(0.5f * i, 0, 0);
            }

            // Cleared so the same guns are not dropped again the next time a map is enabled.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns = null;
        }

        // Give the player a compound bow in compound bow mode
        if(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.CompoundBow && !Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.HasBow() && MapName != "Practice Area")
        {
            float x = DropContainer.transform.position.x;
            float z = DropContainer.transform.position.z;
            Vector3 pos = new Vector3(x, 0, z);
            GameObject bow = Instantiate(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CompoundBowPrefab);
            bow.transform.parent = DropContainer.transform;
            bow.transform.position = pos;
        }

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.FadeIn();
        ResetPlayerPosition();

        FinishedLoading = true;
    }
    
    public void ResetPlayerPosition()
    {
        // Get the game's space.
        GameObject vrSpace = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.VRSpace;

        // Get the transform under the eyes relative to the stage controller rig
        Vector3 posUnderEyeRelativeToController = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.localPosition;

        // Set the vr space parent to have its origin under the eyes, at the ground
        vrSpace.transform.GetChild(0).localPosition = new Vector3(0, 0, 0);
        // Offsetting by the negated horizontal eye position cancels that offset, so the player
        // stands over the origin at ground height.
        vrSpace.transform.position = new Vector3(-posUnderEyeRelativeToController.x, 0, -posUnderEyeRelativeToController.z);
        // Reset the players collider
        GameObject.Find("PlayerCapsule").GetComponent<VRPlayerCapsule>().Reset();

        // Correct rotation
        Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.eulerAngles = new Vector3(0, 0, 0);
        // Rotate Body - Look Directly Forward
        Vector3 vecA = new Vector3(0, 0, 10) - new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position.x, 0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position.z);
        // vecA points from the eye toward (0, 0, 10) and vecB is the eye's forward, both flattened
        // onto the ground plane.
        Vector3 vecB = new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.forward.x, 0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.forward.z);

        Vector3 a = vecA.normalized;
        Vector3 b = vecB.normalized;
        Vector3 r = new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.right.x, 0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.right.z).normalized;

        float s = 1;
        // The sign comes from which side of the eye's right direction the target lies, since Acos
        // alone gives only an unsigned angle.
        if (Vector3.Dot(r, a) < 0)
        {
            s = -1;
        }
        // 57.23 converts radians to degrees approximately; Dot is clamped so it stays within
        // Acos's range.
        float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f)) * s * 57.23f;

        // Turning about the eye keeps the player in place while the view swings onto the target:
        // with the target directly to the right, the dot is 0, the angle is about 89.9 and the rig
        // turns clockwise seen from above.
        Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.RotateAround(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position, new Vector3(0, 1, 0), angle);

        // Rotators under the rig are reset once the rig has its final orientation.
        FrontFacingRotator[] rotators = Singleton<GlobalGameInfo>.Instance.VRCameraRig.GetComponentsInChildren<FrontFacingRotator>();
        foreach (FrontFacingRotator rotationManipulator in rotators)
        {
            rotationManipulator.Reset();
        }
    }
}
