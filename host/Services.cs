// The start: the base scene's service tools: the screenshot camera on the rig (off between shots).
using UnityEngine;

public static partial class BaseScene
{
    static partial void BuildServices(GameController controller)
    {
        GameObject shots = Child(controller.MainCamera.transform.parent.gameObject, "ScreenshotCamera");
        Camera camera = shots.AddComponent<Camera>();
        camera.enabled = false;
        ScreenshotTool tool = shots.AddComponent<ScreenshotTool>();
        tool.ScreenshotCamera = camera;
        tool.ScreenshotTexture = new RenderTexture(3840, 2160, 24);
        tool.LeftHand = controller.LeftController;
    }
}
