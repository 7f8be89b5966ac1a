using System.IO;
using UnityEngine;
using Valve.VR;
using Xunit;

public class MenuTests
{
    // The player's side: a bullet fired as GunController fires one, and the hands moved by tracking.
    static class Player
    {
        public static void Shoot(string target)
        {
            GameObject icon = GameObject.Find(target);
            GameObject prefab = Engine.CreatePrefab("Bullet");
            prefab.AddComponent<Rigidbody>().useGravity = false;
            prefab.AddComponent<BulletController>();
            GameObject bullet = Object.Instantiate(prefab);
            bullet.transform.position = icon.transform.position - Vector3.forward;
            bullet.transform.forward = Vector3.forward;
            bullet.GetComponent<Rigidbody>().velocity = Vector3.forward * 50f;
            Engine.Frames(6);
        }
    }

    [Fact]
    public void ShootingTheSetupIconsPicksTheSettingsAndYesSavesThemAndLeavesForHeadquarters()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Settings settings = run.Game.GameSettings;
            Assert.Equal(Settings.HeadMountedDisplay.Index, settings.HMD);
            Assert.NotNull(run.Game.LeftController.transform.Find("ModelIndex"));
            Assert.Null(run.Game.LeftController.transform.Find("ModelVive"));

            foreach (string icon in new[] { "ViveIconController", "LeftHandIconController", "FontfacingIconController", "TeleportIconController", "TurningIconLeft" })
            {
                Player.Shoot(icon);
            }
            Assert.Equal(Settings.HeadMountedDisplay.Vive, settings.HMD);
            Assert.Equal(Settings.Handedness.Left, settings.DominantHand);
            Assert.Equal(Settings.Tracking.Frontfacing, settings.TrackingSolution);
            Assert.Equal(Settings.MovementStyle.Teleport, settings.PreferredMovementStyle);
            Assert.Equal(Settings.SnapTurningMode.LeftHandRotates, settings.CurrentSnapTurningMode);
            Assert.Equal(GameObject.Find("ViveIconController").transform.position + new Vector3(0, 0, -0.01f), GameObject.Find("HMDMarker").transform.position);
            Assert.Equal("Vive", GameObject.Find("HMDText").GetComponent<ASCIIText>().DisplayText);
            // Left-handed and front-facing: the left hand turns, the right hand walks.
            Assert.True(run.Game.LeftController.transform.Find("Rotator").gameObject.activeSelf);
            Assert.False(run.Game.LeftController.transform.Find("Locomoter").gameObject.activeSelf);
            Assert.True(run.Game.RightController.transform.Find("Locomoter").gameObject.activeSelf);
            Assert.False(run.Game.RightController.transform.Find("Rotator").gameObject.activeSelf);

            Player.Shoot("DoneIcon");
            Assert.NotNull(GameObject.Find("NoIcon"));
            Player.Shoot("NoIcon");
            Assert.Null(GameObject.Find("YesIcon"));
            Player.Shoot("DoneIcon");
            Player.Shoot("YesIcon");
            Assert.NotNull(GameObject.Find("Headquarters"));
            Assert.Null(GameObject.Find("StartArea"));
            string config = File.ReadAllText(run.GameFile("config_2.cfg"));
            Assert.Contains("setup_complete True", config);
            Assert.Contains("HMD Vive", config);
            Assert.Contains("Handedness Left", config);

            // The next start shows the chosen headset's controllers only.
            Engine.Quit();
            run.Boot();
            Assert.NotNull(run.Game.LeftController.transform.Find("ModelVive"));
            Assert.Null(run.Game.LeftController.transform.Find("ModelIndex"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
