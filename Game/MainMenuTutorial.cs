using UnityEngine;

/// <summary>
/// Tutorial hint shown while the hand holds nothing; removed for good once the menu has been
/// opened.
/// </summary>
public class MainMenuTutorial : MonoBehaviour
{
    public Grabber HandGrabber;
    private Renderer TutorialRenderer;
    // Start is called before the first frame update
    void Start()
    {
        TutorialRenderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (HandGrabber.GrabbedObject == null) {
            TutorialRenderer.enabled = true;
        }
        else {
            TutorialRenderer.enabled = false;
        }
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.HasOpenedMenu()) {
            Destroy(gameObject);
        }
    }
}
