/*
 * Turns off both YesIcon and NoIcon whenever the attached Damageable raises OnDamageHandler. It
 * does the opposite of DoneIconController's handler.
 */
using UnityEngine;

public class NoIconController : MonoBehaviour  {
    public GameObject YesIcon;
    public GameObject NoIcon;

    void Start()
    {
        var StartIconController = GetComponent<Damageable>();
        StartIconController.OnDamageHandler += SwitchOption;
    }

    protected virtual void SwitchOption()
    {
        YesIcon.SetActive(false);
        NoIcon.SetActive(false);
    }
}
