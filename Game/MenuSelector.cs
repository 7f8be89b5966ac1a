/*
 * Each hand has one of these, and every frame it decides whether the hand should point at menus.
 * While pointing, it finds the nearest Menu-layer collider near the fingertip, plus every collider
 * under this hand's open weapon menu. It then highlights that item, shows its tooltip, and selects
 * or presses it on a trigger pull. It looks up the other hand's selector through the wrapper and
 * does nothing until one is found. It also switches the grabber object, the hand model and the
 * pose override to suit pointing, holding, empty or both-hands-full states.
 */
using UnityEngine;

public class MenuSelector : MonoBehaviour
{
    public Grabber ThisHandGrabber;
    private MenuSelector OtherMenuSelector;
    /// <summary>
    /// This field and the next hold last frame's and this frame's nearest item, so highlight and
    /// tooltip changes fire only when the nearest item changes.
    /// </summary>
    private GameObject PreviousClosestSelectable;
    private GameObject ClosestSelectable;
    private int MenuLayerMask;
    private ASCIIText ToolTip;
    private SteamVRWrapper VRWrapper;


    void Start()
    {
        // This is a bitmask with only the "Menu" layer's bit set, so the sphere overlaps below
        // ignore colliders on every other layer.
        MenuLayerMask = 1 << LayerMask.NameToLayer("Menu");
        ToolTip = GetComponentInChildren<ASCIIText>();
        VRWrapper = GetComponentInParent<SteamVRWrapper>();
        if(VRWrapper == null) {Debug.LogError("No VRWrapper found in Grabber parent tree");}
    }

    bool BothHandsFull()
    {
        // This is true only when the player's inventory reports an equipped weapon in both the
        // left and the right hand.
        if(
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.HasEquippedWeaponLeft
            && Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.HasEquippedWeaponRight
            )
        {
            return true;
        }
        return false;
    }

    bool CanSelect()
    {
        // A hand may point when it holds nothing, or when both hands hold weapons and pointing
        // takes over from grabbing.
        return ThisHandGrabber.GrabbedObject == null || BothHandsFull();
    }

    bool IsWeaponMenuOpen()
    {
        // WeaponMenu keeps one open menu per hand, and only the menu for this hand's side counts.
        if (VRWrapper.IsLeftHand && WeaponMenu.LeftHandMenu != null)
        {
            return true;
        }
        else if (!VRWrapper.IsLeftHand && WeaponMenu.RightHandMenu != null)
        {
            return true;
        }
        return false;
    }

    bool IsInPointingMode()
    {
        // Pointing needs CanSelect and either a Menu-layer collider within 0.15 units or an open
        // weapon menu. That radius is much wider than the 0.0275 pick radius in Update, so the
        // hand starts pointing before anything can be picked.
        return 
            CanSelect()
            &&
            (Physics.OverlapSphere(transform.position, 0.15f, MenuLayerMask).Length != 0 || IsWeaponMenuOpen());
    }

    void Update()
    {
        // The other hand's selector is looked up each frame until found, including inactive
        // children, because the other wrapper may not be ready when Start runs.
        if(OtherMenuSelector == null)
        {
            if(VRWrapper.OtherHandVRWrapper != null) {
                OtherMenuSelector = VRWrapper.OtherHandVRWrapper.GetComponentInChildren<MenuSelector>(true);
            }
        }
        if(OtherMenuSelector == null) {return;}

        // The current item is shifted to previous before being recomputed, so the comparison
        // further down sees last frame's choice.
        PreviousClosestSelectable = ClosestSelectable;
        ClosestSelectable = null;
        if(IsInPointingMode())
        {
            if(BothHandsFull())
            {
                // With both hands full, the grabber object is turned off while the hand model
                // stays visible, so the pointing hand shows a bare hand.
                ThisHandGrabber.gameObject.SetActive(false);
                ThisHandGrabber.HandModel.SetActive(true);
            }
            VRWrapper.SetHandPosePointing();
            VRWrapper.SetForcePoseOverride(true);
            ThisHandGrabber.IsPointing = true;

            // Only colliders within 0.0275 units of this transform are candidates from the Menu
            // layer.
            Collider[] Everything = Physics.OverlapSphere(transform.position, 0.0275f, MenuLayerMask);
            if(VRWrapper.IsLeftHand && WeaponMenu.LeftHandMenu != null)
            {
                // Colliders of every child of the open weapon menu are appended whatever their
                // distance, and the nearest-item loop below decides among them.
                Collider[] TempEverything = new Collider[Everything.Length + WeaponMenu.LeftHandMenu.transform.childCount];
                int counter = 0;
                for(int i = 0; i < Everything.Length; i++)
                {
                    TempEverything[counter] = Everything[i];
                    counter++;
                }
                for(int i = 0; i < WeaponMenu.LeftHandMenu.transform.childCount; i++)
                {
                    TempEverything[counter] = WeaponMenu.LeftHandMenu.transform.GetChild(i).GetComponent<Collider>();
                    counter++;
                }
                Everything = TempEverything;
            }
            if(!VRWrapper.IsLeftHand && WeaponMenu.RightHandMenu != null)
            {
                Collider[] TempEverything = new Collider[Everything.Length + WeaponMenu.RightHandMenu.transform.childCount];
                int counter = 0;
                for(int i = 0; i < Everything.Length; i++)
                {
                    TempEverything[counter] = Everything[i];
                    counter++;
                }
                for(int i = 0; i < WeaponMenu.RightHandMenu.transform.childCount; i++)
                {
                    TempEverything[counter] = WeaponMenu.RightHandMenu.transform.GetChild(i).GetComponent<Collider>();
                    counter++;
                }
                Everything = TempEverything;
            }

            // This keeps the nearest candidate by squared distance. The first candidate always
            // wins against null, and on a tie the earlier one stays.
            foreach(Collider Selectable in Everything)
            {
                if(IsCloserThan(Selectable.gameObject, ClosestSelectable))
                {
                    ClosestSelectable = Selectable.gameObject;
                }
            }
        }
        else if(
                    BothHandsFull() 
                    && OtherMenuSelector.IsInPointingMode()
                    && 
                    (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponControllerLeft
                    ==
                    Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponControllerRight)
                )
                {
                    // When this hand is not pointing but both hands are full, the other hand is
                    // pointing and both inventory slots reference the same weapon controller, this
                    // hand hides its grabber and makes a fist with the pose override released.
                    ThisHandGrabber.gameObject.SetActive(false);
                    ThisHandGrabber.HandModel.SetActive(true);
                    VRWrapper.SetForcePoseOverride(false);
                    VRWrapper.SetHandPoseFist();
                }
        else if(ThisHandGrabber.GrabbedObject == null)
        {
            // An empty, non-pointing hand releases the forced pose and shows both the grabber and
            // the hand model again.
            VRWrapper.SetForcePoseOverride(false);
            ThisHandGrabber.IsPointing = false;
            ThisHandGrabber.gameObject.SetActive(true);
            ThisHandGrabber.HandModel.SetActive(true);
        }
        else
        {
            // A holding hand keeps its grabber active but hides the hand model.
            ThisHandGrabber.IsPointing = false;
            ThisHandGrabber.gameObject.SetActive(true);
            ThisHandGrabber.HandModel.SetActive(false);
        }

        // The tooltip is cleared and redrawn only when it still shows text, so it is not redrawn
        // every frame.
        if(ClosestSelectable == null && ToolTip.DisplayText != "")
        {
            ToolTip.DisplayText = "";
            ToolTip.UpdateDisplay();
        }
        // Highlight and unhighlight run only on a change of nearest item, with the new item
        // handled before the old one.
        if(ClosestSelectable != PreviousClosestSelectable)
        {
            if(ClosestSelectable != null)
            {
                MenuOptionInterface CurrentMenuOption = ClosestSelectable.GetComponent<MenuOptionInterface>();
                if(CurrentMenuOption != null)
                {
                    CurrentMenuOption.HighLight();
                    CurrentMenuOption.UpdateDisplay();
                    // Menu-option tooltips are capped at 30 characters and ToolTipText ones at
                    // 256. If an object has both components, the ToolTipText text is applied last
                    // and stays.
                    ToolTip.MaxLength = 30;
                    ToolTip.DisplayText = CurrentMenuOption.ToolTipText;
                    ToolTip.UpdateDisplay();
                }
                ToolTipText CurrentToolTip = ClosestSelectable.GetComponent<ToolTipText>();
                if(CurrentToolTip != null)
                {
                    ToolTip.MaxLength = 256;
                    ToolTip.DisplayText = CurrentToolTip.Text;
                    ToolTip.UpdateDisplay();
                }
            }
            if(PreviousClosestSelectable != null)
            {
                MenuOptionInterface PreviousMenuOption = PreviousClosestSelectable.GetComponent<MenuOptionInterface>();
                if(PreviousMenuOption != null)
                {
                    PreviousMenuOption.UnHighLight();
                    PreviousMenuOption.UpdateDisplay();
                }
            }
        }

        // On the frame the trigger is pulled, the nearest item is selected as a menu option and
        // also pressed as a Pressable if it has both components.
        if(VRWrapper.JustTriggerPulled() && ClosestSelectable != null)
        {
            MenuOptionInterface CurrentMenuOption = ClosestSelectable.GetComponent<MenuOptionInterface>();
            if(CurrentMenuOption != null)
            {
                CurrentMenuOption.Select();
            }
            Pressable CurrentPressable = ClosestSelectable.GetComponent<Pressable>();
            if(CurrentPressable != null)
            {
                CurrentPressable.OnPress();
            }
        }
    }

    /// <summary>
    /// This returns true when one is strictly nearer than two, or when two is null, even if one is
    /// also null. For example, one at distance 0.02 (0.0004 squared) against two at 0.01 (0.0001
    /// squared) returns false.
    /// </summary>
    bool IsCloserThan(GameObject one, GameObject two)
    {
        if(two == null){return true;}
        if(one == null){return false;}
        if((transform.position - one.transform.position).sqrMagnitude < (transform.position - two.transform.position).sqrMagnitude)
        {
            return true;
        }
        return false;
    }
}
