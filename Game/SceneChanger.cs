/*
 * Loads the headquarters map additively once setup is complete, or the start area otherwise, then
 * removes this component from its object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChanger : MonoBehaviour {

    public void ChangeScene()
    {
		if( Singleton<GlobalGameInfo>.Instance.GameSettings.SetupComplete ) {
			SceneManager.LoadScene("map00_headquaters", LoadSceneMode.Additive);
		} else {
			SceneManager.LoadScene("StartArea", LoadSceneMode.Additive);
		}

        Destroy(this);
    }
}
