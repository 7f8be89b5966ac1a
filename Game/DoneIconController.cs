/*
 * Turns on both YesIcon and NoIcon whenever the attached Damageable raises OnDamageHandler, which
 * Start subscribes through a local variable named StartIconController.
 */
using UnityEngine;

public class DoneIconController : MonoBehaviour  {
    public GameObject YesIcon;
    public GameObject NoIcon;

    void Start()
    {
        var StartIconController = GetComponent<Damageable>();
        StartIconController.OnDamageHandler += SwitchOption;
    }

    protected virtual void SwitchOption()
    {
        YesIcon.SetActive(true);
        NoIcon.SetActive(true);
    }
}
