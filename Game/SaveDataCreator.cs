/*
 * Fills the shared save file with a fully progressed state the first time this component updates.
 * It records a completion, unlocks spicy and challenge modes, unlocks each listed mutator and
 * weapon, and adds deaths and kills. It then sets burgers eaten and mutator progress. Every write
 * goes through the GameSaveFile held by the GlobalGameInfo singleton's GameControllerInstance, so
 * that controller must exist by the first Update. HasRun belongs to the instance, so each new
 * instance repeats every step, and the add-style calls stack on top of whatever is already stored.
 */
using UnityEngine;

public class SaveDataCreator : MonoBehaviour {
    
    /// <summary>
    /// Guards the single run; it starts false on each new instance, so the work happens once per
    /// instance, not once per game.
    /// </summary>
    private bool HasRun = false;

    private void Update() {
        // Every frame after the first returns here, so afterwards the component costs only this
        // check.
        if(HasRun)
        {
            return;
        }
        // Set before any save call, so if a later call throws, the remaining steps are not retried
        // on the next frame.
        HasRun = true;

        // Increments rather than sets, so each run raises the completion count by one.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddToCompletionCount();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetSpicyUnlocked();
        // Unlike the other unlocks, challenge mode is set by assigning a property rather than by
        // calling a method.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ChallengeModeUnlocked = true;

        // Seven mutator unlocks; the same seven mutators have their progress set to 3 at the end
        // of Update.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.MutatorUnlockFlags.ChaosCompound);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.MutatorUnlockFlags.CompoundBow);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.MutatorUnlockFlags.DamageAmplifier);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.MutatorUnlockFlags.ExtraArms);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.MutatorUnlockFlags.GunMagnet);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.MutatorUnlockFlags.OldSchooler);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.MutatorUnlockFlags.PeoplePopulator);
        
        // Weapon unlocks use the SetUnlocked overload that takes WeaponUnlockFlags instead of
        // MutatorUnlockFlags.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.AssaultRifle);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.BlastPistol);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.Bouncer);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.DoubleShotgun);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.GrenadePistol);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.LaserPistol);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.LaserRifle);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.PlasmaPistol);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.Railgun);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.Revolver);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.RocketLauncher);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.SMG);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.SonicPulseGenerator);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.StickyLauncher);

        // AddToDeathCount takes no amount, so ten deaths need ten calls; d serves only as a
        // counter.
        for(int d = 0; d < 10; ++d)
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddToDeathCount();
        }

        // Burgers are set rather than added, so the stored value is 99 after every run, whatever
        // it was before.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetBurgersEaten(99);

        // Each of the 99 passes adds one kill for each of the 20 enemy codes and the 15 weapon
        // flags below. Every one of them therefore gains 99 kills, which is 3465 AddKill calls in
        // total, and each call repeats the singleton lookup.
        for(int d = 0; d < 99; ++d)
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.Accountant);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.BlueDrone);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.BlueElite);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.BlueGuard);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.BlueSecurity);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.BlueStalker);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.BoosterBruce);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.GoldLeader);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.GreenDrone);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.Hazmat);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.Helicopter);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.KANi);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.OrangeStalker);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.PurpleDrone);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.PurpleElite);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.PurpleGuard);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.Rat);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.RedElite);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.RedGuard);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.SpiderTank);

            // AddKill is overloaded: these calls count kills per weapon, while the calls above
            // count them per enemy type.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.AssaultRifle);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.BlastPistol);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.Bouncer);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.DartGun);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.DoubleShotgun);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.GrenadePistol);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.LaserPistol);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.LaserRifle);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.PlasmaPistol);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.Railgun);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.Revolver);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.RocketLauncher);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.SMG);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.SonicPulseGenerator);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.StickyLauncher);
        }

        // Progress is set to a fixed 3 rather than increased, so repeated runs leave it at 3.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMutatorProgress(SaveFile.MutatorUnlockFlags.ChaosCompound, 3);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMutatorProgress(SaveFile.MutatorUnlockFlags.CompoundBow, 3);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMutatorProgress(SaveFile.MutatorUnlockFlags.DamageAmplifier, 3);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMutatorProgress(SaveFile.MutatorUnlockFlags.ExtraArms, 3);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMutatorProgress(SaveFile.MutatorUnlockFlags.GunMagnet, 3);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMutatorProgress(SaveFile.MutatorUnlockFlags.OldSchooler, 3);
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMutatorProgress(SaveFile.MutatorUnlockFlags.PeoplePopulator, 3);
    }
}
