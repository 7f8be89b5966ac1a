/*
 * Each frame, shows or hides the buttons on the vending coils under this object. In monthly
 * challenge mode, the disabled sign is shown and every button is hidden. Otherwise, the sign is
 * hidden and only unlocked coils show their button.
 */
using UnityEngine;

public class VendingMachine : MonoBehaviour
{
    public GameObject DisabledSign;
    VendingCoil[] Coils;

    void Start()
    {
        // Collected once, so coils added under this object later are not managed.
        Coils = GetComponentsInChildren<VendingCoil>();
    }

    void Update()
    {
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MonthlyChallengeMode)
        {
            DisabledSign.SetActive(true);
            foreach (VendingCoil coil in Coils)
            {
                coil.ActivateButton.gameObject.SetActive(false);
            }
            return;
        }

        DisabledSign.SetActive(false);

        foreach (VendingCoil coil in Coils)
        {
            if (coil.IsUnlocked)
            {
                coil.ActivateButton.gameObject.SetActive(true);
            }
            else
            {
                coil.ActivateButton.gameObject.SetActive(false);
            }
        }


    }
}
