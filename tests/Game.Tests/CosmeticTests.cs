using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J40: the cosmetic helpers on blank objects built as their scenes hold them.
public class CosmeticTests
{
    static GameObject root;

    static T Add<T>(string name, Vector3 position, System.Action<T> setup = null) where T : Component
    {
        GameObject go = BaseScene.Child(root, name);
        go.transform.position = position;
        go.AddComponent<MeshRenderer>().material = new Material(name);
        T component = go.AddComponent<T>();
        setup?.Invoke(component);
        return component;
    }

    [Fact]
    public void CosmeticHelpersRunAndChangeWhatTheySetOutTo()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            root = new GameObject("Props");
            root.SetActive(false);
            Transform player = run.Game.MainCamera.transform;
            Bobbing bob = Add<Bobbing>("Bobbing", new Vector3(0, 1, 0));
            Throbbing throb = Add<Throbbing>("Throbbing", Vector3.zero);
            Spinner spin = Add<Spinner>("Spinner", Vector3.zero, s => s.spinSpeed = new Vector3(0, 90, 0));
            HelicopterBlades blades = Add<HelicopterBlades>("Blades", Vector3.zero, b => { b.SpinAxis = Vector3.up; b.BladesSpeedModulator.Speed = 360f; b.BladesSpeedModulator.Variation = 60f; });
            AnimatedTexture sheet = Add<AnimatedTexture>("AnimatedTexture", Vector3.zero, a => { a.Columns = 4; a.Rows = 2; a.DontRandomize = true; });
            SlidingTexture slide = Add<SlidingTexture>("SlidingTexture", Vector3.zero, s => s.SlideOffset = new Vector2(0.5f, 0));
            ShrinkOverTime shrink = Add<ShrinkOverTime>("Shrink", Vector3.zero, s => s.ShinkageFactorPerSecond = 0.5f);
            AlwaysFacePlayer face = Add<AlwaysFacePlayer>("Sign", new Vector3(4, 1, 4), f => f.VerticalBillboard = true);
            HalfFollowPlayer follow = Add<HalfFollowPlayer>("Skybox", new Vector3(-6, 3, -6));
            Cable cable = Add<Cable>("Cable", Vector3.zero, c =>
            {
                c.gameObject.AddComponent<MeshFilter>();
                c.StartPosition = BaseScene.Child(root, "CableStart").transform;
                c.EndPosition = BaseScene.Child(root, "CableEnd").transform;
                c.EndPosition.position = new Vector3(4, 2, 0);
            });
            ASCIIText text = BaseScene.Text(root, "Sign");
            text.DisplayText = "HELLO # WORLD";
            root.SetActive(true);
            player.position = new Vector3(2, 0, -2);

            List<float> heights = new List<float>();
            List<float> scales = new List<float>();
            HashSet<Vector2> frames = new HashSet<Vector2>();
            int frameChanges = 0;
            Material sheetMaterial = sheet.GetComponent<Renderer>().material;
            Vector2 last = Vector2.zero;
            for (int i = 0; i < 100; i++)
            {
                Engine.Frame();
                heights.Add(bob.transform.localPosition.y);
                scales.Add(throb.transform.localScale.x);
                frameChanges += sheetMaterial.mainTextureOffset.Equals(last) ? 0 : 1;
                last = sheetMaterial.mainTextureOffset;
                frames.Add(last);
            }

            Assert.True(heights.Max() - heights.Min() > 0.02f && heights.Min() >= 0.999f && heights.Max() <= 1.101f);
            Assert.True(scales.Max() - scales.Min() > 0.05f);
            Assert.NotEqual(Quaternion.identity, spin.transform.rotation);
            Assert.Equal(0f, spin.transform.eulerAngles.x, 2);
            Assert.NotEqual(Quaternion.identity, blades.transform.rotation);
            Assert.Equal(8, frames.Count);
            Assert.InRange(frameChanges, 10, 12);
            Assert.True(slide.GetComponent<Renderer>().materials[0].mainTextureOffset.x > 0.3f);
            Assert.True(shrink.transform.localScale.x < 0.6f);
            Vector3 toPlayer = new Vector3(player.position.x, 1, player.position.z) - face.transform.position;
            Assert.True(Vector3.Angle(face.transform.forward, toPlayer) < 1f);
            Assert.Equal(new Vector3(-2, 3, -4), follow.transform.position);
            Assert.True(cable.GetComponent<MeshFilter>().mesh.vertices.Length > 0);
            Assert.Equal(10 * 4, text.GetComponent<MeshFilter>().mesh.vertices.Length);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
