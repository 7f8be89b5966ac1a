/// <summary>
/// A wrist menu entry: highlighted while pointed at, selected on a trigger pull.
/// </summary>
public interface MenuOptionInterface
{
	string ToolTipText { get; }

	void HighLight();

	void UnHighLight();

	void UpdateDisplay();

	void Select();
}
