/*
 * Links a shield to the AccountantBoss: damage to or death of the shield makes the boss aware, and
 * the shield's death also triggers the boss's shock line.
 */
using UnityEngine;

public class AccountantShiled : MonoBehaviour {

    public AccountantBoss Boss;

	void Start () {
        Damageable d = gameObject.GetComponentInChildren<Damageable>();
        d.OnDamageHandler += AlertBoss;
        d.OnDeathHandler += AlertBoss;
        d.OnDeathHandler += BossShock;
	}

    public void AlertBoss()
    {
        if(Boss != null)
        {
            Boss.MakeAwareOfPlayer();
        }
    }

    public void BossShock()
    {
        // The shock line plays only while the boss is still alive.
        if(!Boss.IsDead())
        {
            Boss.ShieldBreakShock();
        }
    }
}
