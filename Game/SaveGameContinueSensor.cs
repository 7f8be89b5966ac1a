/*
 * Raises or lowers a save sign according to game state. HQ signs appear when save data exists;
 * other signs appear when a save is queued for the next map change. While something is in the
 * trigger, the sign eases up toward a target height. Non-HQ signs also need a loaded map with
 * every enemy dead before they rise. Otherwise the sign eases back to where it started.
 */
using UnityEngine;

public class SaveGameContinueSensor : MonoBehaviour {
	public GameObject SaveSign;
	public bool IsHQSign;

	private float StartY = 1.2f;
	public float OffsetY = 1.5f;

	private bool InTrigger;

	void Start() {
		StartY = SaveSign.transform.position.y;
		// OffsetY turns from a rise into an absolute target height: a sign at y 1.2 with the
		// default 1.5 gets a target of 2.7.
		OffsetY += StartY;
	}

	void OnTriggerEnter( Collider other ) {
		InTrigger = true;
	}

	void OnTriggerExit( Collider other ) {
		InTrigger = false;
	}

	void Update() {
		if( IsHQSign ) {
			if( Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsSaveDataAvailable ) {
				SaveSign.SetActive( true );
			} else {
				SaveSign.SetActive( false );
			}
		} else {
			if( Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange ) {
				SaveSign.SetActive( true );
			} else {
				SaveSign.SetActive( false );
			}
		}
		// HQ signs rise whenever something is in the trigger, while other signs also need a loaded
		// map whose enemies are all dead.
		if( IsHQSign && InTrigger || !IsHQSign && InTrigger && Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead() ) {
			// Each frame closes 5 × deltaTime of the remaining gap, about 8% at 60 fps, so the
			// motion slows as it nears the target.
			SaveSign.transform.position = new Vector3( SaveSign.transform.position.x, SaveSign.transform.position.y + ( OffsetY - SaveSign.transform.position.y ) * 5.0f * Time.deltaTime, SaveSign.transform.position.z );
		} else {
			SaveSign.transform.position = new Vector3( SaveSign.transform.position.x, SaveSign.transform.position.y + ( StartY - SaveSign.transform.position.y ) * 5.0f * Time.deltaTime, SaveSign.transform.position.z );
		}
	}
}
