/*
 * A weapon icon in a selection menu that enlarges and drops while highlighted and, when chosen,
 * hands its weapon from the inventory to one controller. HighLight and UnHighLight only set target
 * scale and position; Update eases the icon toward them each frame. Select grabs the weapon with
 * the chosen hand's Grabber and destroys the parent object holding the icon.
 */
using UnityEngine;

public class MenuOptionWeapon : MonoBehaviour, MenuOptionInterface
{
    /// <summary>
    /// Decides which controller's Grabber receives the weapon in Select.
    /// </summary>
    [HideInInspector]
    public bool IsLeftHand;

    /// <summary>
    /// Resting scale and position captured once by Init from the icon's transform.
    /// </summary>
    private Vector3 StartScale;
    private Vector3 StartPosition;

    /// <summary>
    /// Values Update moves toward; they equal the resting values when not highlighted.
    /// </summary>
    private Vector3 TargetScale;
    private Vector3 TargetPosition;

    private Renderer IconRenderer;
    
    /// <summary>
    /// Stops a second Init from capturing an already enlarged scale as the resting one.
    /// </summary>
    private bool IsInit;
    /// <summary>
    /// Passed to GrabWeaponFromInventory to name the weapon to take.
    /// </summary>
    public string WeaponType;

    public string _ToolTipText;

    // Use this for initialization
    void Start()
    {
        if (!IsInit)
        {
            Init();
        }
    }

    /// <summary>
    /// The first child Renderer found is treated as the icon that gets animated.
    /// </summary>
    private void Init()
    {
        IconRenderer = GetComponentInChildren<Renderer>();
        StartScale = TargetScale = IconRenderer.transform.localScale;
        StartPosition = TargetPosition = IconRenderer.transform.localPosition;

        IsInit = true;
    }

    void Update()
    {
        // Scale moves 10 units per second: at 90 fps about 0.11 per frame, so 1 to 1.5 takes about
        // 5 frames; position moves at 100 units per second.
        IconRenderer.transform.localScale = Vector3.MoveTowards(IconRenderer.transform.localScale, TargetScale, 10f * Time.deltaTime);
        IconRenderer.transform.localPosition = Vector3.MoveTowards(IconRenderer.transform.localPosition, TargetPosition, 100f * Time.deltaTime);
    }

    /// <summary>
    /// HighLight can run before Start, so it initializes on demand first.
    /// </summary>
    public void HighLight()
    {
        if (!IsInit)
        {
            Init();
        }
        // A resting scale of 1 becomes 1.5, and the icon sits 3 units lower on its local Y axis.
        TargetScale = StartScale * 1.5f;
        TargetPosition = StartPosition - new Vector3(0f, 3f, 0f);
    }

    public void UnHighLight()
    {
        TargetScale = StartScale;
        TargetPosition = StartPosition;
    }

    public void UpdateDisplay()
    {
        
    }

    public void Select()
    {
        if (IsLeftHand)
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LeftController.GetComponentInChildren<Grabber>().GrabWeaponFromInventory(WeaponType);

        }
        else
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RightController.GetComponentInChildren<Grabber>().GrabWeaponFromInventory(WeaponType);

        }

        // Destroys the parent, so the whole menu holding this icon is removed.
        Destroy(transform.parent.gameObject);

    }

    /// <summary>
    /// Exposes the serialized _ToolTipText field through the property.
    /// </summary>
    public string ToolTipText
    {
        get
        {
            return _ToolTipText;
        }

        set
        {
            _ToolTipText = value;
        }
    }

}
