using System.Linq;
using UnityEngine;
using Valve.VR;
using Xunit;

// The effect helpers and the rig's parts on the objects of the scenes the game loads (the base scene, the
// headquarters and the_end), each changing what it sets out to.
public class CosmeticTests
{
    static Transform Find(string name)
    {
        return Object.FindObjectsOfType<Transform>().First(t => t.name == name);
    }

    [Fact]
    public void EffectHelpersAndRigPartsRunOnTheLoadedScenesObjects()
    {
        using (GameRun run = new GameRun())
        {
            // Past the setup room into the headquarters, as a second start does.
            run.Boot();
            run.Game.GameSettings.SetupComplete = true;
            Engine.Quit();
            GameController game = run.Boot();
            Assert.NotNull(GameObject.Find("Headquarters"));
            Transform eye = game.MainCamera.transform;
            Transform head = game.player.transform;
            Transform body = game.movecap.transform;

            // The hands: their magazine spawners, and the hand models at the settings' controller offset.
            Assert.Equal(2, game.VRSpace.GetComponentsInChildren<MagazineSpawner>().Length);
            Transform handModel = game.RightController.GetComponentInChildren<Grabber>().HandModel.transform;
            Assert.Equal(game.GameSettings.ControllerOffset, handModel.localPosition);

            // The player looks 90 degrees right from a step aside: the belt sits at 0.6 of the way from the body's
            // feet to the head and turns with it, the shadow stays 1.6 under the head, the HUD turns half way.
            eye.localPosition = new Vector3(0.5f, 1.6f, 0.3f);
            eye.rotation = Quaternion.Euler(0f, 90f, 0f);
            Engine.Frames(5);
            Transform belt = body.Find("Belt");
            Assert.Equal(Mathf.Lerp(body.position.y, head.position.y, 0.6f), belt.position.y, 3);
            Assert.Equal(90f, belt.eulerAngles.y, 1);
            Assert.True((Find("Shadow").position - (head.position + new Vector3(0f, -1.6f, 0f))).magnitude < 0.001f);
            Assert.Equal((eye.eulerAngles.y + body.eulerAngles.y) / 2f, eye.Find("HUD").eulerAngles.y, 1);

            // The HUD timer shows the run's time when the settings ask for it.
            ASCIIText timer = eye.Find("HUD/Timer").GetComponent<ASCIIText>();
            Assert.False(timer.GetComponent<Renderer>().enabled);
            game.GameSettings.ShowSpeedrunTimer = true;
            game.RunTime = 61.5f;
            Engine.Frame();
            Assert.True(timer.GetComponent<Renderer>().enabled);
            Assert.Equal("Time: 00:01:01:50", timer.DisplayText);

            // At one health the warning shows large before the eye, then shrinks down and fades after three seconds.
            Damageable health = game.player.DamageableComponent;
            health.ChangeHealth(1 - health.GetCurrentHealth());
            Engine.Frames(2);
            Transform warning = game.LowHpIndicator.transform;
            Assert.True(warning.gameObject.activeSelf);
            Assert.Equal(-0.228f, warning.localPosition.y, 3);
            Engine.Frames(400);
            Assert.Equal(-0.475f, warning.localPosition.y, 3);
            Assert.Equal(0.1123802f, warning.localScale.x, 4);
            Assert.Equal(0.5f, warning.GetComponent<Renderer>().material.GetFloat("_Transparency"), 3);

            // A power-up's model spins and bobs; a drop's back turns to the player and its glow throbs.
            GameObject powerUp = Object.Instantiate(game.FreeReloadPowerup);
            powerUp.transform.position = new Vector3(5f, 1f, 5f);
            GameObject drop = Object.Instantiate(game.Drops[0].DropObject);
            drop.transform.position = new Vector3(-5f, 1f, 5f);
            drop.transform.parent = GlobalGameInfo.Instance.Map.DropContainer.transform;
            game.MakeIntoDrop(drop);
            Transform back = drop.GetComponentInChildren<AlwaysFacePlayer>().transform;
            Transform glow = back.Find("Glow");
            Transform model = powerUp.transform.Find("Model");
            float low = 1f, high = 0f, small = 2f, large = 0f;
            for (int i = 0; i < 100; i++)
            {
                Engine.Frame();
                low = Mathf.Min(low, model.localPosition.y);
                high = Mathf.Max(high, model.localPosition.y);
                small = Mathf.Min(small, glow.localScale.x);
                large = Mathf.Max(large, glow.localScale.x);
            }
            Assert.True(high - low > 0.02f && low >= 0f && high <= 0.101f);
            Assert.NotEqual(0f, model.localEulerAngles.y);
            Assert.True(large - small > 0.05f);
            Assert.True(Vector3.Angle(back.forward, head.position - back.position) < 3f); // the drop spins on after it

            // The pooled effects: the crit marker rises and goes, a hit goes once its sparks and sound end, a
            // spent case clatters on the floor.
            ObjectPooler pool = game.GameObjectPooler;
            GameObject crit = pool.GetPooledObject(ObjectPooler.PooledObjectID.Crit);
            GameObject hit = pool.GetPooledObject(ObjectPooler.PooledObjectID.SMGBulletHit);
            GameObject spent = pool.GetPooledObject(ObjectPooler.PooledObjectID.MinigunEmptyCase);
            crit.transform.position = Vector3.one;
            spent.transform.position = new Vector3(1f, 0.5f, 1f);
            Engine.Frame();
            Assert.True(hit.activeSelf);
            Assert.False(spent.GetComponent<AudioSource>().isPlaying);
            Engine.Frames(30);
            Assert.True(crit.activeSelf && crit.transform.position.y > 1.1f);
            Assert.True(spent.GetComponent<AudioSource>().isPlaying);
            Engine.Frames(60);
            Assert.False(crit.activeSelf);
            Assert.False(hit.activeSelf);

            // A teleport's flash is gone after two frames.
            GameObject flash = Object.Instantiate(Object.FindObjectsOfType<ElevatorButton>()[0].TeleportEffect);
            Engine.Frames(3);
            Assert.True(flash == null);

            // The headquarters' props: the cable's mesh, the scrolling screen and its character tile, the sign
            // turned to the player, the backdrop half way to the player, the sky's colour, the fan's frames, the
            // crate at a quarter turn, a poster of the pictures, the lamp upright.
            Assert.Equal(5 * 4, Find("Cable").GetComponent<MeshFilter>().mesh.vertices.Length);
            Assert.True(Find("Screen").GetComponent<Renderer>().materials[0].mainTextureOffset.y > 0.5f);
            Assert.Equal(new Vector2(1f / 16f, -0.25f), Find("Character").GetComponent<Renderer>().material.mainTextureOffset);
            Transform sign = Find("Sign");
            Assert.True(Vector3.Angle(sign.forward, new Vector3(head.position.x, sign.position.y, head.position.z) - sign.position) < 1f);
            Transform backdrop = Find("Backdrop");
            Assert.Equal((head.position.x + 0f) / 2f, backdrop.position.x, 3);
            Assert.Equal((head.position.z + 30f) / 2f, backdrop.position.z, 3);
            Assert.Equal(new Color(0.1f, 0.1f, 0.2f, 1f), game.MainCamera.backgroundColor);
            MeshAnimator fan = Find("Fan").GetComponent<MeshAnimator>();
            Mesh frame = fan.GetComponent<MeshFilter>().mesh;
            Engine.Frames(10);
            Assert.Contains(fan.GetComponent<MeshFilter>().mesh, fan.Meshes);
            Assert.NotSame(frame, fan.GetComponent<MeshFilter>().mesh);
            Assert.Equal(0f, Find("Crate").eulerAngles.y % 90f, 2);
            Assert.Matches("^Poster[AB]", Find("Poster").GetComponent<Renderer>().material.name);
            Assert.Equal(Quaternion.identity, Find("Lamp").rotation);

            // The supply capsule goes once the hand (come to it a frame before) takes its clip out.
            Transform capsule = Find("DropCapsule");
            Transform hand = game.RightController.transform;
            hand.position = capsule.position;
            Engine.Frame();
            Kit.Hold(SteamVR_Actions.default_Grab, SteamVR_Input_Sources.RightHand, true);
            Grabber grabber = hand.GetComponentInChildren<Grabber>();
            Assert.Same(grabber.transform, grabber.GrabbedObject.transform.parent);
            Engine.Frames(2);
            Assert.True(capsule == null);
            Kit.Hold(SteamVR_Actions.default_Grab, SteamVR_Input_Sources.RightHand, false);

            // In the_end the comic's holder stays under the player and turns the comic towards the view; the level
            // change moves the hand models to a new controller offset.
            game.GameSettings.ControllerOffset = new Vector3(0f, -0.02f, 0.05f);
            LevelTests.Enter("the_end");
            Assert.Equal(game.GameSettings.ControllerOffset, handModel.localPosition);
            Transform comic = Object.FindObjectsOfType<ComicRotator>().Single().transform;
            eye.rotation = Quaternion.Euler(0f, 90f, 0f);
            Engine.Frames(200);
            Assert.Equal(new Vector3(eye.position.x, 0f, eye.position.z), comic.position);
            Assert.InRange(Vector3.Angle(comic.forward, Vector3.right), 20f, 25f); // from 90, easing towards 20 off the view
            Assert.Empty(Engine.Exceptions);
        }
    }
}
