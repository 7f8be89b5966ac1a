/*
 * On destruction, clears ChildrenToSave on the parent's SaveChildrenBeforeDeath component and then
 * destroys that component; unparented objects do nothing.
 */
using UnityEngine;

public class SavedChild : MonoBehaviour {
	void OnDestroy() {
		if( transform.parent == null ) {
			return;
		}
		SaveChildrenBeforeDeath Save = transform.parent.gameObject.GetComponent<SaveChildrenBeforeDeath>();
		if( Save != null ) {
			Save.ChildrenToSave = null;
			Destroy( Save );
		}
	}
}
