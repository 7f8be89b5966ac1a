/*
 * A menu entry drawn as ASCII text that cycles through its Options strings on Select, wrapping to
 * the first after the last. It swaps between normal and selected text objects for highlighting.
 * Whenever display text is built, it sizes a BoxCollider to the text length, and empty text
 * removes the collider.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MenuOption : ASCIIText , MenuOptionInterface 
{
    public GameObject ASCIITextNormal;
    public GameObject ASCIITextSelected;
   
    /// <summary>
    /// Keeps values that were serialized under the old field name ToolTipText.
    /// </summary>
    [FormerlySerializedAs("ToolTipText")]
    [SerializeField]
    public string _ToolTipText;
    public string ToolTipText {
        get { return _ToolTipText; }
        set { _ToolTipText = value; }
    }

    public string[] Options;

    /// <summary>
    /// Subclasses that fill Options late set this together with DisplayText to match a stored
    /// setting.
    /// </summary>
    protected int CurrentOptionindex = 0;

    private BoxCollider CollisionBox;

    protected override void Start() {
        ASCIITextObject = ASCIITextNormal;
        
        base.Start();
        if (Options.Length > 0) {
            DisplayText = Options[CurrentOptionindex];
        }
       
        UpdateDisplay();
    }

    public override void CreateDisplayText(string newText) {
        CreateBoxCollider(newText.Length);
        base.CreateDisplayText(newText);
    }    

    public void HighLight() {
        ASCIITextObject = ASCIITextSelected;
    }

    public void UnHighLight() {
        ASCIITextObject = ASCIITextNormal;
    }
    
    public virtual void Select() {
        if (Options.Length == 0) {
            return;
        }
        IncreaseIndex();
        DisplayText = Options[CurrentOptionindex];
        UpdateDisplay();
    }

    private void IncreaseIndex() {
        CurrentOptionindex++;
        if (CurrentOptionindex >= Options.Length) {
            CurrentOptionindex = 0;
        }
    }

    private void CreateBoxCollider(int stringLength) {
        if (stringLength == 0) {
            if (CollisionBox != null) {
                Destroy(CollisionBox);
            }
            return;
        }
        if (CollisionBox == null) {
            CollisionBox = gameObject.AddComponent<BoxCollider>();
            CollisionBox.transform.position = transform.position;
        }
        // Each character gets one unit of width. The centre shifts so the box starts half a unit
        // before the first character for left alignment, or ends half a unit after the last for
        // right alignment. Example: 4 characters left-aligned gives centre 1.5, spanning -0.5 to
        // 3.5; other alignments leave the centre as it was.
        CollisionBox.size = new Vector3(stringLength, 1.0f, 0.2f);
        if (Alignment == TextAlignment.AlignLeft) {
            CollisionBox.center = new Vector3((stringLength * 0.5f) - 0.5f, 0, 0);
        }
        else if (Alignment == TextAlignment.AlignRight) {
            CollisionBox.center = new Vector3((stringLength * -0.5f) + 0.5f, 0, 0);
        }
    }

}
