/*
 * Marks the menu as opened in the game save file when this object starts.
 */
using UnityEngine;


public class BaseMenu : MonoBehaviour {
    
    void Start() {
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMenuOpened();
    }
}
