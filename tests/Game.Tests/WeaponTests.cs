using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valve.VR;
using Xunit;

// The player's hands on the host's rig, driven through the VR stand-in's device input.
class Hands
{
    public const SteamVR_Input_Sources Right = SteamVR_Input_Sources.RightHand;
    public const SteamVR_Input_Sources Left = SteamVR_Input_Sources.LeftHand;
    readonly HashSet<BulletController> seen = new HashSet<BulletController>();

    public GameObject RightHand { get { return BaseScene.Controller.RightController; } }
    public GameObject LeftHand { get { return BaseScene.Controller.LeftController; } }

    public static void Press(SteamVR_Action_Boolean action, SteamVR_Input_Sources hand)
    {
        action.SetState(hand, true);
        Engine.Frame();
        action.SetState(hand, false);
        Engine.Frame();
    }

    // Puts a copy of the gun's prefab in the right hand and grabs it.
    public GunController Hold(string name)
    {
        GameObject gun = Object.Instantiate(BaseScene.Weapons[name]);
        gun.transform.position = RightHand.transform.position;
        Press(SteamVR_Actions.default_Grab, Right);
        Engine.Frames(30);
        return gun.GetComponent<GunController>();
    }

    // The bullets that came out since the last call.
    public List<BulletController> Shots()
    {
        List<BulletController> shots = Object.FindObjectsOfType<BulletController>().Where(b => seen.Add(b)).ToList();
        return shots;
    }

    public static Vector3 Muzzle;

    public List<BulletController> Pull(int frames = 1)
    {
        Shots();
        Muzzle = RightHand.GetComponent<Grabber>().GrabbedObject.GetComponent<GunController>().BulletSpawnPoint.position;
        SteamVR_Actions.default_Fire.SetState(Right, true);
        Engine.Frames(frames);
        SteamVR_Actions.default_Fire.SetState(Right, false);
        List<BulletController> shots = Shots();
        Engine.Frame();
        return shots;
    }

    // Lets go of the gun in the right hand (a double tap where the settings ask for one) and puts it away.
    public void Drop()
    {
        GameObject gun = RightHand.GetComponent<Grabber>().GrabbedObject;
        Press(SteamVR_Actions.default_ReleaseWeapon, Right);
        Press(SteamVR_Actions.default_ReleaseWeapon, Right);
        Assert.True(RightHand.GetComponent<Grabber>().GrabbedObject == null, string.Join("\n", Engine.Exceptions));
        Object.Destroy(gun);
        Engine.Frame();
    }

    public void Action()
    {
        Press(SteamVR_Actions.default_WeaponAction, Right);
    }

    // Takes ammo from the inventory into the left hand and brings it to the gun's snap point.
    public bool Reload(GunController gun)
    {
        SteamVR_Actions.default_SpawnAmmo.SetState(Left, true);
        Engine.Frames(2);
        bool loaded = false;
        for (int i = 0; i < 20 && !loaded; i++)
        {
            LeftHand.transform.position = gun.MagazineSnapLocation.position;
            LeftHand.transform.rotation = gun.MagazineSnapLocation.rotation;
            Engine.Frame();
            loaded = !BaseScene.Controller.LeftController.GetComponent<Grabber>().HasAmmoInHand;
        }
        SteamVR_Actions.default_SpawnAmmo.SetState(Left, false);
        LeftHand.transform.position = new Vector3(-0.5f, 0f, 0f);
        Engine.Frames(2);
        return loaded;
    }

    public int Pulses
    {
        get { return SteamVR_Actions.default_Haptic.Pulses(Right).Count; }
    }
}

public class WeaponTests
{
    static string V(Vector3 v) { return "(" + v.x + "," + v.y + "," + v.z + ")"; }

    // Each bullet flies from the muzzle (where it was before the recoil) at the gun's speed, within its spread.
    static void AssertFired(GunController gun, List<BulletController> shots, int count, bool oneFrame = true)
    {
        Assert.Equal(count, shots.Count);
        foreach (BulletController shot in shots)
        {
            Vector3 velocity = shot.GetComponent<Rigidbody>().velocity;
            Assert.Equal(gun.BulletSpeed, velocity.magnitude, 2);
            if (!oneFrame)
            {
                continue;
            }
            Assert.True(Vector3.Angle(velocity, gun.BulletSpawnPoint.forward) < 20f + gun.RockBack);
            Vector3 fromMuzzle = shot.transform.position - Hands.Muzzle;
            Assert.True(Vector3.Cross(fromMuzzle, velocity.normalized).magnitude < 0.05f, V(fromMuzzle) + V(velocity));
        }
    }

    [Fact]
    public void MagazineAndCellGunsFireEmptyAndReload()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Hands hands = new Hands();
            InventoryManager inventory = run.Game.player.Inventory;

            // Plasma pistol: heat from the player's battery, the slide opens when it overheats and closes when cool.
            GunController plasma = hands.Hold("PlasmaPistolWeaponDrop");
            int pulses = hands.Pulses;
            AssertFired(plasma, hands.Pull(), 1);
            Assert.Equal(pulses + 1, hands.Pulses);
            WeaponBattery battery = run.Game.player.Battery;
            Assert.True(battery.Heat > 0f);
            for (int i = 0; i < 10 && !battery.IsOverHeated; i++)
            {
                AssertFired(plasma, hands.Pull(), 1);
            }
            Assert.True(battery.IsOverHeated);
            Assert.Empty(hands.Pull());
            Engine.Frames(300);
            Assert.False(battery.IsOverHeated);
            AssertFired(plasma, hands.Pull(), 1);
            hands.Drop();

            // Blast pistol: three spreads of pellets, then it vents open and closes full again.
            GunController blast = hands.Hold("BlastPistolWeaponDrop");
            for (int i = 0; i < 3; i++)
            {
                AssertFired(blast, hands.Pull(), 6);
            }
            Assert.Empty(hands.Pull());
            Engine.Frames(180);
            AssertFired(blast, hands.Pull(), 6);
            hands.Drop();

            // Laser pistol: three charges that come back with time.
            GunController laser = hands.Hold("LaserPistolWeaponDrop");
            for (int i = 0; i < 3; i++)
            {
                AssertFired(laser, hands.Pull(), 1);
            }
            Assert.Empty(hands.Pull());
            Engine.Frames(500);
            AssertFired(laser, hands.Pull(), 1);
            hands.Drop();

            // Minigun: fires while the trigger is held, spitting pooled cases.
            GunController minigun = hands.Hold("Minigun");
            List<BulletController> burst = hands.Pull(90);
            Assert.InRange(burst.Count, 25, 40);
            AssertFired(minigun, burst, burst.Count, false);
            hands.Drop();

            // SMG: 28 shots from 14 cells; a clip from the red ammo goes in, the action button breaks its frame off.
            GunController smg = hands.Hold("SMGWeaponDrop");
            Assert.Equal(28, hands.Pull(200).Count);
            Assert.Empty(hands.Pull(20));
            int red = inventory.GetNumAmmo(AmmoType.Red);
            Assert.True(hands.Reload(smg));
            Assert.Equal(red - 1, inventory.GetNumAmmo(AmmoType.Red));
            Assert.Empty(hands.Pull());
            hands.Action();
            Assert.Null(smg.CurrentMagazine);
            AssertFired(smg, hands.Pull(), 1);
            hands.Drop();

            // Assault rifle: 30 rounds; drop the magazine, load one, close the bolt, fire.
            GunController rifle = hands.Hold("AssaultRifleWeaponDrop");
            Assert.Equal(30, hands.Pull(300).Count);
            Assert.Empty(hands.Pull());
            hands.Action();
            Assert.Null(rifle.CurrentMagazine);
            Assert.True(hands.Reload(rifle));
            Assert.Empty(hands.Pull());
            hands.Action();
            AssertFired(rifle, hands.Pull(), 1);
            hands.Drop();

            // Bouncer: five spreads; unload the spent clip, load an orange one, close it, fire.
            GunController bouncer = hands.Hold("BouncerWeaponDrop");
            for (int i = 0; i < 5; i++)
            {
                AssertFired(bouncer, hands.Pull(), 5);
            }
            Assert.Empty(hands.Pull());
            hands.Action();
            int orange = inventory.GetNumAmmo(AmmoType.Orange);
            Assert.True(hands.Reload(bouncer));
            Assert.Equal(orange - 1, inventory.GetNumAmmo(AmmoType.Orange));
            hands.Action();
            AssertFired(bouncer, hands.Pull(), 5);
            hands.Drop();

            // Dart gun: eight darts; a new strip loads, its safeties ping off on the action button.
            GunController dartGun = hands.Hold("DartWeaponDrop");
            Assert.Equal(8, hands.Pull(120).Count);
            Assert.Empty(hands.Pull());
            Assert.True(hands.Reload(dartGun));
            Assert.Equal(8, dartGun.GetCurrentlyLoadedAmmoCount());
            Assert.Empty(hands.Pull());
            hands.Action();
            AssertFired(dartGun, hands.Pull(), 1);

            Assert.Empty(Engine.Exceptions);
        }
    }
}
