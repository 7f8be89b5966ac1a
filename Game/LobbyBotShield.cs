/*
 * Shows shield damage by swapping the renderer's material: a hit shows a flash material, and once
 * 0.025 seconds have passed Update picks a damage-level material from remaining health, keeping
 * the texture offset across each swap. Hits also alert the parent bot, and death tells it to smash
 * the shield.
 */
using UnityEngine;

public class LobbyBotShield : MonoBehaviour {

    public Material[] DamageLevels;
    public Material DamageFlashMaterial;
    private Renderer ShieldRenderer;
    /// <summary>
    /// Starting above 0.025 stops Update from swapping materials before the first hit.
    /// </summary>
    private float TimeSinceDamage = 10f;
    private Damageable damageable;
    private LobbySecurityBot OwnerBot;
    // Use this for initialization
    void Start () {
        damageable = GetComponent<Damageable>();
        ShieldRenderer = GetComponent<Renderer>();
        damageable.OnDamageHandler += OnDamage;
        damageable.OnDeathHandler += OnDeath;
        OwnerBot = GetComponentInParent<LobbySecurityBot>();
	}

    void OnDamage()
    {
        TimeSinceDamage = 0;
        Vector2 cachedOffset = ShieldRenderer.material.mainTextureOffset;
        ShieldRenderer.material = DamageFlashMaterial;
        ShieldRenderer.material.mainTextureOffset = cachedOffset;
        OwnerBot.MakeAwareOfPlayer();
    }

    // Update is called once per frame
    void Update() {
        bool wasDamagedThisFrame = TimeSinceDamage < 0.025f;
        TimeSinceDamage += Time.deltaTime;
        // True only on the one frame the timer crosses 0.025, so the swap runs once per hit.
        if (wasDamagedThisFrame && TimeSinceDamage >= 0.025f)
        {
            // With 4 levels, 100 max health and 60 health: 60/25 gives 2, so index is 2; full
            // health gives 0, and zero health gives 4, clamped to 3.
            int index = DamageLevels.Length - (int)(damageable.GetCurrentHealth() / ((float)damageable.MaxHealth / DamageLevels.Length));
            Vector2 cachedOffset = ShieldRenderer.material.mainTextureOffset;
            ShieldRenderer.material = DamageLevels[Mathf.Clamp(index, 0, DamageLevels.Length - 1)];
            ShieldRenderer.material.mainTextureOffset = cachedOffset;
        }
    }

    void OnDeath()
    {
        OwnerBot.SmashShield();
    }
}
