/*
 * When the player is inside this trigger and a mutator is active, this clears the mutator and
 * reapplies the current difficulty. It also restarts the MutatorEffect under the camera with its
 * particles stopped and the text "Mutations Removed", then clears extra weapons and reapplies the
 * difficulty again. The early return means this runs once per active mutator, not every frame of
 * contact.
 */
using UnityEngine;

public class MutatorDisabler : MonoBehaviour
{
    void OnTriggerStay(Collider collider)
    {
        if(collider.GetComponent<PlayerController>() == null)
        {
            return;
        }

        if(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.None)
        {
            return;
        }
        Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator = Mutator.None;
        Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(Singleton<GlobalGameInfo>.Instance.GetDifficulty());
        
        Transform EffectObject = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.Find("MutatorEffect");
        // Turning the effect off and then on re-runs the OnEnable handlers of its components,
        // which restarts them.
        EffectObject.gameObject.SetActive(false);
        EffectObject.gameObject.SetActive(true);
        EffectObject.gameObject.GetComponentInChildren<ParticleSystem>().Stop();

        ASCIIText text = EffectObject.gameObject.GetComponentInChildren<ASCIIText>();
        text.DisplayText = "Mutations Removed";
        text.CreateBackground = true;
        text.UpdateDisplay();

        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.ClearExtraWeapons();
        Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(Singleton<GlobalGameInfo>.Instance.GetDifficulty());
    }
}
