/*
 * Flashes a damaged shield to a white material for about 0.025 s, then shows a grid material
 * picked by remaining health. Its Damageable's damage event drives the flash, and Update restores
 * the grid.
 */
using UnityEngine;

public class OfficeShield : MonoBehaviour
{
	
    public Renderer ShieldRenderer;

    public Material[] ShieldGridMaterials;

    public Material DamageFlashMaterial;

    /// <summary>
    /// True while the flash material is showing; Update uses it to swap back only once per hit.
    /// </summary>
    private bool IsWhite;

    private Damageable DamageableComponent;

    private float TimeSinceDamage = 10f;

    private void Start()
    {
        DamageableComponent = gameObject.GetComponent<Damageable>();
        DamageableComponent.OnDamageHandler += OnDamage;
    }

    private void OnDamage()
    {
        TimeSinceDamage = 0f;
        IsWhite = true;
       
        // The texture offset is copied across each material swap so the pattern keeps its
        // position.
        Vector2 mainTextureOffset = ShieldRenderer.material.mainTextureOffset;
        ShieldRenderer.material = DamageFlashMaterial;
        ShieldRenderer.material.mainTextureOffset = mainTextureOffset;
    }

    private void Update()
    {
        TimeSinceDamage += Time.deltaTime;
        // The flash lasts until at least 0.025 s after the latest hit; a hit during the flash
        // restarts the timer.
        if (IsWhite && TimeSinceDamage >= 0.025f)
        {
            
            Vector2 mainTextureOffset = ShieldRenderer.material.mainTextureOffset;
            float healthFraction = (float)DamageableComponent.GetCurrentHealth() / DamageableComponent.MaxHealth;
            // Lower health picks a later material. With 4 materials, half health gives (4 - 2 +
            // 0.5) = 2.5, so index 2. Full health gives 4.5, so 4, clamped next to 3.
            int materialIndex = (int)(ShieldGridMaterials.Length - ShieldGridMaterials.Length * healthFraction + 0.5f);
            materialIndex = Mathf.Min(materialIndex, ShieldGridMaterials.Length - 1);
            ShieldRenderer.material = ShieldGridMaterials[materialIndex];
            ShieldRenderer.material.mainTextureOffset = mainTextureOffset;
            IsWhite = false;
        }
    }
}
