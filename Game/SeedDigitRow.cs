/*
 * Connects one row's up and down buttons to the SeedTumbler found among its children, and swaps
 * the pressable buttons with their disabled counterparts.
 */
using UnityEngine;

public class SeedDigitRow : MonoBehaviour {

	public GameObject ButtonUpDisabled;
	public GameObject ButtonDownDisabled;

	public Pressable ButtonUp;
	public Pressable ButtonDown;

	private SeedTumbler Tumbler;

	void Start () {
		Tumbler = GetComponentInChildren<SeedTumbler>();
		ButtonUp.OnPress += new Pressable.PressEventHandler( Tumbler.RollUp );
		ButtonDown.OnPress += new Pressable.PressEventHandler( Tumbler.RollDown );
	}

	/// <summary>
	/// The tumbler is switched along with the buttons, and enabling it also rewrites its digit into
	/// the seed.
	/// </summary>
	public void SetButtonsActive( bool active ) {
		ButtonUpDisabled.SetActive(!active);
		ButtonDownDisabled.SetActive(!active);
		ButtonUp.gameObject.SetActive(active);
		ButtonDown.gameObject.SetActive(active);

		Tumbler.SetTumblerActive(active);
	}
}
