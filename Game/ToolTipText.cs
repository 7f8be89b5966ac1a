/*
 * Holds the text MenuSelector shows, up to 256 characters, when this object is the nearest item.
 */
using UnityEngine;

public class ToolTipText : MonoBehaviour
{
    public string Text = "";
}
