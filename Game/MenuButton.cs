/*
 * Shows a ready or not-ready menu button, and opens, switches and closes a menu object under
 * MenuTransform. Update decides readiness each frame and closes any open menu while not ready.
 * Pressing the ready button toggles the base menu, and SwitchMenu replaces an open menu with
 * another prefab. While a menu is open, the Grower's LookAtFactor is lowered to 0.2.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {
    public enum Submenu {
        BaseMenu,
        GameMenu,
        MovementMenu,
        TurningMenu,
        AudioMenu,
        PerformanceMenu,
    }
    public Transform MenuTransform;
    public GameObject MenuPrefab;
    public GameObject GameMenuPrefab;
    public GameObject MovementMenuPrefab;
    public GameObject TurningMenuPrefab;
    public GameObject AudioMenuPrefab;
    public GameObject PerformanceMenuPrefab;
    public GameObject ButtonNotReady;
    public GameObject ButtonReady;

    public GrowWhenFacing Grower;

    private Pressable MenuButtonObj;
    private GameObject Menu;

    /// <summary>
    /// LookAtFactor as it was at Start, restored whenever the menu is destroyed.
    /// </summary>
    private float GrowerStartLookAtFactor;

    // Start is called before the first frame update
    void Start() {
        MenuButtonObj = ButtonReady.GetComponent<Pressable>();
        MenuButtonObj.OnPress += ToggleMenu;
        GrowerStartLookAtFactor = Grower.LookAtFactor;
    }

    // Update is called once per frame
    void Update() {

        // Ready means the Grower is full size and either no map is loaded or the map reports no
        // alert enemies. The ready button moves to layer 21 when shown and back to layer 0 when
        // hidden.
        if ((Singleton<GlobalGameInfo>.Instance.Map == null && Grower.IsFullSize()) || (Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.Map.NoAlertEnemies() && Grower.IsFullSize())) {
            ButtonNotReady.SetActive(false);
            ButtonReady.SetActive(true);
            ButtonReady.layer = 21;
        }
        else {
            ButtonNotReady.SetActive(true);
            ButtonReady.SetActive(false);
            ButtonReady.layer = 0;
            // Closes the menu and resets LookAtFactor on every not-ready frame.
            DestroyMenuObject();
        }
    }

    private void ToggleMenu() {
        if (Menu != null) {
            DestroyMenuObject();
            return;
        }
        // Before setup is complete, a press with no menu open does nothing.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.SetupComplete) {
            Menu = Instantiate(MenuPrefab);
            Menu.transform.parent = MenuTransform;
            Menu.transform.localPosition = Vector3.zero;
            Menu.transform.localScale = Vector3.one;
            Menu.transform.localEulerAngles = Vector3.zero;
            Grower.LookAtFactor = 0.2f;
        }
    }

    private void DestroyMenuObject() {
        Grower.LookAtFactor = GrowerStartLookAtFactor;
        if (Menu == null) {
            return;
        }
        // The menu is removed at once rather than at the end of the frame.
        DestroyImmediate(Menu);
        Menu = null;
    }
    
    public void Closemenu() {
        // Unlike a direct DestroyMenuObject call, this leaves LookAtFactor alone when no menu is
        // open.
        if (Menu != null) {
            DestroyMenuObject();
        }
    }
    
    public void SwitchMenu(Submenu submenu) {
        if (Menu == null) {
            return;
        }

        // Destroy waits until the end of the frame, so an option that calls this from its own
        // Select keeps running. LookAtFactor stays lowered across the switch.
        Destroy(Menu);
        switch (submenu) {
            case Submenu.BaseMenu:
                Menu = Instantiate(MenuPrefab);
                break;
            case Submenu.GameMenu:
                Menu = Instantiate(GameMenuPrefab);
                break;
            case Submenu.MovementMenu:
                Menu = Instantiate(MovementMenuPrefab);
                break;
            case Submenu.TurningMenu:
                Menu = Instantiate(TurningMenuPrefab);
                break;
            case Submenu.AudioMenu:
                Menu = Instantiate(AudioMenuPrefab);
                break;
            case Submenu.PerformanceMenu:
                Menu = Instantiate(PerformanceMenuPrefab);
                break;
        }
        // The new menu takes MenuTransform's position, rotation and scale, whatever the prefab's
        // own values are.
        Menu.transform.parent = MenuTransform;
        Menu.transform.localPosition = Vector3.zero;
        Menu.transform.localScale = Vector3.one;
        Menu.transform.localEulerAngles = Vector3.zero;
    }
}
