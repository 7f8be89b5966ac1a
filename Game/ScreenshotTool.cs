/*
 * Saves 3840x2160 PNG screenshots while the screenshot mode setting is on, and removes its
 * GameObject once the setting is off. A weapon-action-plus-trigger press on the left hand enables
 * ScreenshotCamera, which OnPreRender keeps on the VR eye's position and facing. The second
 * OnPostRender after the press writes ScreenshotTexture to a Documents subfolder and disables the
 * camera.
 */
using UnityEngine;
using System.IO;

public class ScreenshotTool : MonoBehaviour {

    public Camera ScreenshotCamera;
    public RenderTexture ScreenshotTexture;
    public GameObject LeftHand;
    private SteamVRWrapper VRWrapper;
    private bool IsSecondFrame = false;

    // Use this for initialization
    void Start () {
        VRWrapper = LeftHand.GetComponent<SteamVRWrapper>();
        if (VRWrapper == null)
            Debug.LogError("No VRWrapper found in ArtificialLocomotor parent tree");
    }
	
	// Update is called once per frame
	void Update () {
		if(!Singleton<GlobalGameInfo>.Instance.GameSettings.ScreenshotMode)
            GameObject.Destroy(gameObject);
        if(VRWrapper.IsWeaponActionDown() && VRWrapper.JustTriggerPulled())
        {
            ScreenshotCamera.enabled = true;
            ScreenshotCamera.allowMSAA = true;
            // Restarts the two-frame sequence in OnPostRender.
            IsSecondFrame = false;
        }
    }

    //update camera transform before frame is rendered
    void OnPreRender()
    {
        ScreenshotCamera.transform.position = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position;
        ScreenshotCamera.transform.forward = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.forward;
    }

    //save texture of frame after is has been rendered
    void OnPostRender()
    {
        // The first post-render after a press only sets IsSecondFrame; the capture happens on the
        // next one.
        if (IsSecondFrame)
        {
            string imagePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "COMPOUND_SCREENSHOTS");
            if (!Directory.Exists(imagePath))
                Directory.CreateDirectory(imagePath);
            // Fields are not zero-padded, and a second capture within the same second overwrites
            // the file.
            string screenShotPath = Path.Combine(imagePath, "ScreenShot_" + System.DateTime.Now.Year + "_" + System.DateTime.Now.Month + "_" + System.DateTime.Now.Day + "_" + System.DateTime.Now.Hour + "_" + System.DateTime.Now.Minute + "_" + System.DateTime.Now.Second + ".png");
            Debug.Log("Taking Screenshot: " + screenShotPath);
            Texture2D image = new Texture2D(3840, 2160, TextureFormat.ARGB32, false);
            // ReadPixels copies from the active RenderTexture, so ScreenshotTexture must be at
            // least 3840x2160 for the fixed rectangle.
            RenderTexture.active = ScreenshotTexture;
            image.ReadPixels(new Rect(0, 0, 3840, 2160), 0, 0);
            image.Apply();
            byte[] bytes = image.EncodeToPNG();
            Destroy(image);
            File.WriteAllBytes(screenShotPath, bytes);
            ScreenshotCamera.transform.localEulerAngles = Vector3.zero;
        }
        if (IsSecondFrame)
        {
            ScreenshotCamera.enabled = false;
        }
        else
            IsSecondFrame = true;
    }
}
