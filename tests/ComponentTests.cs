// The components that scenes put on objects, each run by frames in the example's scenes.
using IxdaBex;
using IxdaBex.Common;
using IxdaBex.Common.RasterText.Scripts;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact starts the game with Play.Start, builds objects through Make or Widget under the open
/// scenes, advances time with Host.RunFrame, RunFrames or RunSeconds, and then checks what the
/// components did to transforms, materials, bodies or texts.
/// </summary>
public class ComponentTests
{
    /// <summary>
    /// An Action that only counts its Trigger calls, so the number of times a TimedTrigger fires
    /// can be asserted.
    /// </summary>
    public class Counter : IxdaBex.Common.Action { public int n; public override void Trigger() => n++; }
    /// <summary>
    /// Put on a camera to see what holds while that camera renders: the shadow distance at that
    /// moment and how many renders went into a target texture.
    /// </summary>
    public class RenderProbe : MonoBehaviour
    {
        /// <summary>
        /// shadows starts at -1, so a later 0 shows that OnPreRender ran and saw shadows switched
        /// off.
        /// </summary>
        public float shadows = -1; public int captures;
        /// <summary>
        /// Reading QualitySettings here, rather than after the frame, catches the value a
        /// RenderSettings component holds only for its camera's render.
        /// </summary>
        void OnPreRender() { shadows = QualitySettings.shadowDistance; if (GetComponent<Camera>().targetTexture) captures++; }
    }
    /// <summary>
    /// List data for ScrolledList with two rows, 40 and 60 high, so the test can check row
    /// positions and the list's total height.
    /// </summary>
    public class TwoRows : ScrolledListData
    {
        public float[] heights = { 40, 60 };
        public override int Rows => heights.Length;
        public override RectTransform BuildRow(int row, RectTransform template)
        {
            // Each row is cloned beside the template under the same parent; the test later leaves
            // the template out when it reads the rows.
            var r = UnityEngine.Object.Instantiate(template, template.parent);
            r.sizeDelta = new Vector2(100, heights[row]);
            return r;
        }
    }

    // An object in the open scenes whose components are set before it wakes.
    static GameObject Make(string name, Transform parent, System.Action<GameObject> set, params System.Type[] types)
    {
        var go = new GameObject(name, types);
        // set runs while the object is inactive, so any component it adds or configures wakes at
        // SetActive(true) with its fields already in place.
        go.SetActive(false);
        // worldPositionStays is false, so the local position, rotation and scale are kept rather
        // than the world pose.
        if (parent) go.transform.SetParent(parent, false);
        set?.Invoke(go);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// A canvas root for widgets, so UI components made under it have a canvas above them.
    /// </summary>
    static GameObject Canvas() => new GameObject("TestCanvas", typeof(RectTransform), typeof(Canvas));

    /// <summary>
    /// Passes when actual lies within eps of expected on either side; the default eps is 0.01.
    /// </summary>
    static void Near(float expected, float actual, float eps = 0.01f) => Assert.InRange(actual, expected - eps, expected + eps);

    /// <summary>
    /// Maps an Euler angle in [0, 360) to one around zero, for example 337.5 to -22.5, so rotations
    /// either way compare with Near.
    /// </summary>
    static float Signed(float deg) => deg > 180 ? deg - 360 : deg;

    [Fact]
    public void ClawFollowsOpenPctByItsGeometry()
    {
        Play.Start();
        var claw = BallGamePlayer.inst.theClaw;
        claw.gameObject.SetActive(true);
        // openPct 0.5, 1 and 0 are expected to turn the arms 22.5, 45 and 0 degrees, that is
        // openPct times 45.
        foreach (var (pct, deg) in new[] { (0.5f, 22.5f), (1f, 45f), (0f, 0f) })
        {
            claw.openPct = pct;
            // One frame lets the claw apply the new openPct before its pose is read.
            Host.RunFrame();
            // Arm and rod pivots 1 apart: the bracket sits at 2 cos(angle) and the rod turns as the arm.
            Near(2 * Mathf.Cos(deg * Mathf.Deg2Rad), claw.topBracket.localPosition.y, 0.001f);
            foreach (var p in claw.arms)
            {
                // Each arm and its rod must both show the same z angle.
                Near(deg, Signed(p.arm.localRotation.eulerAngles.z), 0.05f);
                Near(deg, Signed(p.rod.localRotation.eulerAngles.z), 0.05f);
            }
        }
    }

    [Fact]
    public void MeshToolsBuildFlipAndCycleMeshes()
    {
        Play.Start();
        // A 2 by 1 by 1 box cut into four segments along x, which the vertex counts below depend
        // on.
        var box = Make("Box", null, g => { var m = g.AddComponent<MeshGenerator>(); m.size = new Vector3(2, 1, 1); m.segments = new Vector3(4, 1, 1); });
        // A tetrahedron of four vertices and four triangles, shared by reference with the filter.
        var shared = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.forward }, triangles = new[] { 0, 2, 1, 0, 1, 3, 0, 3, 2, 1, 2, 3 } };
        shared.RecalculateNormals();
        var sphere = new GameObject("Inside", typeof(MeshFilter));
        sphere.GetComponent<MeshFilter>().sharedMesh = shared;
        // Normals and triangles are copied before ReverseNormals wakes, so the test can show the
        // shared mesh kept them.
        var (n0, t0) = (shared.normals, shared.triangles);
        var collider = sphere.AddComponent<MeshCollider>();
        sphere.AddComponent<ReverseNormals>();
        var meshes = new[] { new Mesh(), new Mesh(), new Mesh() };
        // Three empty meshes are enough, as only which mesh the filter holds is checked.
        var anim = Make("Anim", null, g => g.AddComponent<MeshAnimator>().m_meshes = meshes, typeof(MeshFilter));
        // Four meshes a second gives each mesh 0.25 s.
        anim.GetComponent<MeshAnimator>().m_meshPerSec = 4;
        Host.RunFrame();

        // Six faces each way: 4 + 10 + 4 + 10 + 10 + 10 vertices and 18 quads, twice.
        var mesh = box.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(96, mesh.vertices.Length);
        Assert.Equal(72 * 3, mesh.triangles.Length);
        // Every UV coordinate, u or v alike, is one of 0, 0.5 and 1.
        Assert.Equal(new[] { 0f, 0.5f, 1f }, mesh.uv.SelectMany(u => new[] { u.x, u.y }).Distinct().OrderBy(f => f));
        Assert.Equal(Vector3.left, mesh.normals[0]);     // first left face faces out
        Assert.Equal(Vector3.right, mesh.normals[48]);   // its reverse twin faces in

        // ReverseNormals gives the filter its own copy: the shared mesh is unchanged, the copy's
        // normals are negated, each triangle's first two indices swap so the winding turns, and
        // the collider uses the copy.
        var own = sphere.GetComponent<MeshFilter>().sharedMesh;
        Assert.NotSame(shared, own);
        Assert.Equal(n0, shared.normals);
        Assert.Equal(n0.Select(n => -n), own.normals);
        Assert.Equal((t0[1], t0[0], t0[2]), (own.triangles[0], own.triangles[1], own.triangles[2]));
        Assert.Same(own, collider.sharedMesh);

        // Each 0.25 s moves the animator on one mesh: to 1, to 2, then around to 0.
        foreach (var i in new[] { 1, 2, 0 }) { Host.RunSeconds(0.25f); Assert.Same(meshes[i], anim.GetComponent<MeshFilter>().sharedMesh); }
    }

    [Fact]
    public void MovingThings()
    {
        Play.Start();
        // m_scale 0.1 is expected to swing the scale between 0.9 and 1.1.
        var scaler = Make("Scaler", null, g => g.AddComponent<Scaler>().m_scale = Vector3.one * 0.1f).transform;
        var wobbler = Make("Wobbler", null, null, typeof(Wobbler)).transform;
        // The leader drifts 2 units a second along x with gravity off.
        var leader = Make("Leader", null, g => { g.GetComponent<Rigidbody>().useGravity = false; g.GetComponent<Rigidbody>().velocity = new Vector3(2, 0, 0); }, typeof(Rigidbody));
        // Worked: starting at (0, 1, -3) from a leader at the origin, plus a lag of 0.5 × 2 = 1 on
        // x, the follower should end at leader + (1, 1, -3).
        var follower = Make("Follower", null, g => { g.transform.position = new Vector3(0, 1, -3); var f = g.AddComponent<Follower>(); f.m_player = leader; f.velocityLag = new Vector3(0.5f, 0, 0); });
        var cam = Camera.main.transform;
        // One object 10 units in front of the main camera and one 10 units behind it; only the one
        // in front is expected to turn toward the camera.
        var seen = Make("Seen", null, g => g.transform.position = cam.position + (cam.rotation * Vector3.forward) * 10, typeof(FaceCamera)).transform;
        var behind = Make("Behind", null, g => g.transform.position = cam.position - (cam.rotation * Vector3.forward) * 10, typeof(FaceCamera)).transform;
        // Each body is turned 90° about y and pushed along z, in world space or in its own; its
        // own z then points along world +x.
        Rigidbody Pushed(bool world, float force) => Make("Pushed", null, g =>
        {
            g.transform.rotation = Quaternion.Euler(0, 90, 0);
            g.GetComponent<Rigidbody>().useGravity = false;
            var c = g.AddComponent<IxdaBex.Common.ConstantForce>();
            (c.m_force, c.worldSpace) = (new Vector3(0, 0, force), world);
        }, typeof(Rigidbody)).GetComponent<Rigidbody>();
        var worldBody = Pushed(true, 2);
        var localBody = Pushed(false, 1);
        var counter = Make("Timed", null, g => { g.AddComponent<TimedTrigger>().m_action = g.AddComponent<Counter>(); g.GetComponent<TimedTrigger>().m_seconds = 0.5f; }).GetComponent<Counter>();

        var scales = new List<float>();
        var wobbles = new List<float>();
        // 132 frames are 2.2 s at the host's 60 frames a second, the time the velocity and trigger
        // checks below rely on.
        for (int i = 0; i < 132; i++) { Host.RunFrame(); scales.Add(scaler.localScale.x); wobbles.Add((float)Math.Round(Signed(wobbler.localRotation.eulerAngles.z), 3)); }
        Near(0.9f, scales.Min()); Near(1.1f, scales.Max());
        Assert.True(wobbles.Contains(5f) && wobbles.Contains(-5f));
        Near(0, (leader.transform.position + new Vector3(1, 1, -3) - follower.transform.position).magnitude, 1e-3f);
        Assert.True(Vector3.Dot((seen.rotation * Vector3.forward), (cam.position - seen.position).normalized) > 0.999f);
        Assert.Equal(Quaternion.identity, behind.rotation);
        // Worked: force 2 for 2.2 s gives a z velocity of 4.4; the local force of 1 gives 2.2
        // along world x.
        Near(2 * 2.2f, worldBody.velocity.z, 0.1f);
        Near(0, worldBody.velocity.x, 1e-4f);
        Near(2.2f, localBody.velocity.x, 0.1f);
        // A 0.5 s period fires at 0.5, 1.0, 1.5 and 2.0 s within 2.2 s, four times.
        Assert.Equal(4, counter.n);
        counter.gameObject.SetActive(false);
        counter.gameObject.SetActive(true);                             // fires again a period after it is back
        Host.RunSeconds(0.6f);
        Assert.Equal(5, counter.n);

        // Rotation per second, unscaled only when asked.
        var spun = Make("Spun", null, g => { var r = g.AddComponent<Rotator>(); r.m_rotatePerSec = new Vector3(0, 90, 0); r.ignoreTimeScale = true; }).transform;
        var held = Make("Held", null, g => g.AddComponent<Rotator>().m_rotatePerSec = new Vector3(0, 90, 0)).transform;
        // With time stopped for 0.5 s, only the rotator that ignores the time scale turns: 90 ×
        // 0.5 = 45 degrees.
        Time.timeScale = 0;
        Host.RunSeconds(0.5f);
        Time.timeScale = 1;
        Near(45, spun.localRotation.eulerAngles.y, 0.1f);
        Assert.Equal(Quaternion.identity, held.localRotation);
    }

    [Fact]
    public void MaterialsGlowCycleFlashAndDrift()
    {
        Play.Start();
        // A fixed seed makes the random glow and eye drift repeat from run to run.
        UnityEngine.Random.InitState(7);
        Color min = new Color(0.2f, 0, 0), max = Color.red, grey = new Color(0.5f, 0.5f, 0.5f);
        // Each glowing object gets its own material with emission at min, a MeshRenderer and a
        // Light, plus the given component types.
        MeshRenderer Glowing(string name, params System.Type[] types) => Make(name, null, g =>
        {
            var m = new Material(Shader.Find("Standard"));
            m.SetColor("_EmissionColor", min);
            g.GetComponent<MeshRenderer>().sharedMaterial = m;
        }, new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(Light) }.Concat(types).ToArray()).GetComponent<MeshRenderer>();
        var star = Glowing("DeathStar", typeof(DeathStarAnimation));
        star.GetComponent<DeathStarAnimation>().minIllumination = min;
        star.GetComponent<DeathStarAnimation>().maxIllumination = max;
        var lava = Glowing("Lava");
        var smoke = new GameObject("Smoke", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        smoke.transform.SetParent(lava.transform, false);
        var smokeMain = smoke.main;
        smokeMain.startColor = new ParticleSystem.MinMaxGradient(grey, Color.white);
        var la = lava.gameObject.AddComponent<LavaAnimation>();
        la.minIllumination = min; la.maxIllumination = max; la.hitSmokeMin = Color.green; la.hitSmokeMax = Color.blue;
        var earth = Glowing("Earth", typeof(EarthAnimation));
        var eye = Glowing("Eye");
        var ea = eye.gameObject.AddComponent<EyeballAnimation>();
        ea.minOffset = new Vector2(-0.2f, -0.1f); ea.maxOffset = new Vector2(0.2f, 0.1f);

        var glows = new HashSet<float>();
        for (int i = 0; i < 120; i++)
        {
            Host.RunFrame();
            var c = star.material.GetColor("_EmissionColor");
            var l = star.GetComponent<Light>().color;
            // The star's emission stays pure red between min's 0.2 and full, and its light is a
            // grey matching that red.
            Assert.True(c.g == 0 && c.b == 0 && c.r >= 0.2f - 1e-4f && c.r <= 1 + 1e-4f, c.ToString());
            Assert.True(l.r == l.g && l.g == l.b && Math.Abs(l.r - c.r) < 1e-3f, l.ToString());
            glows.Add((float)Math.Round(c.r, 2));
            var o = eye.material.mainTextureOffset;
            Assert.True(Math.Abs(o.x) <= 0.2f + 1e-4f && Math.Abs(o.y) <= 0.1f + 1e-4f, o.ToString());
        }
        // More than ten distinct glow levels, at two decimals, over 120 frames show the glow keeps
        // changing.
        Assert.True(glows.Count > 10);
        Assert.NotEqual(Vector2.zero, eye.material.mainTextureOffset);
        // After 120 frames, 2 s, the earth texture has scrolled 0.2 along x.
        Near(0.2f, earth.material.mainTextureOffset.x, 0.005f);

        // A force-4 hit: the star flashes to 75% of the way up, the lava to full, and its smoke turns.
        star.gameObject.SendMessage("BallCollision", 4f);
        lava.gameObject.SendMessage("BallCollision", 4f);
        Host.RunSeconds(0.5f);
        // Worked: 0.2 + 0.75 × (1 − 0.2) = 0.8 for the star's flash.
        Assert.Equal(new Color(0.8f, 0, 0), star.material.GetColor("_EmissionColor"));
        Assert.Equal(max, lava.material.GetColor("_EmissionColor"));
        // Right after the hit the smoke's start colours become the lava's hit colours; a second
        // later they are back to grey and white.
        Assert.Equal((Color.green, Color.blue), (smoke.main.startColor.colorMin, smoke.main.startColor.colorMax));
        Host.RunSeconds(1f);
        Assert.Equal((grey, Color.white), (smoke.main.startColor.colorMin, smoke.main.startColor.colorMax));
        Assert.NotEqual(new Color(0.8f, 0, 0), star.material.GetColor("_EmissionColor"));
    }

    /// <summary>
    /// A font with two glyphs, '1' 20 by 40 and '2' 30 by 40, and none for anything else.
    /// </summary>
    static RasterFont Font() => Host.MakeAsset<RasterFont>(f => f.CharacterMap = new List<CharMap> {
        new CharMap { character = '1', sprite = Sprite.Create(new Texture2D(20, 40, TextureFormat.ARGB32, false), new Rect(0, 0, 20, 40), Vector2.zero) },
        new CharMap { character = '2', sprite = Sprite.Create(new Texture2D(30, 40, TextureFormat.ARGB32, false), new Rect(0, 0, 30, 40), Vector2.zero) } });

    /// <summary>
    /// Makes a RectTransform object with the extra types under parent, takes the T already there or
    /// adds one, and lets set configure it before it wakes.
    /// </summary>
    static T Widget<T>(Transform parent, System.Action<T> set = null, params System.Type[] types) where T : Component =>
        Make(typeof(T).Name, parent, g => { var c = g.GetComponent<T>() ?? g.AddComponent<T>(); set?.Invoke(c); }, new[] { typeof(RectTransform) }.Concat(types).ToArray()).GetComponent<T>();

    [Fact]
    public void UiWidgets()
    {
        Play.Start();
        var canvas = Canvas().transform;
        // Its text set on the object, as a scene sets it: shown once the canvas lays the rectangle out.
        var raster = Widget<RasterText>(canvas, r => { r.font = Font(); r.align = TextAlignment.Right; r.text = "12"; r.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 50); });
        Host.RunFrame();
        // Glyphs 20 and 30 wide, 40 high, scaled by min(200 / 50, 50 / 40) and pushed right by 137.5.
        Assert.Equal(new[] { 137.5f, 162.5f }, raster.GetComponentsInChildren<Image>().Select(g => g.rectTransform.anchoredPosition.x));

        // The row template is a child of the list itself, which is why the row check filters it
        // out.
        var list = Widget<ScrolledList>(canvas, l => { l.template = Make("Row", l.transform, null, typeof(RectTransform)).GetComponent<RectTransform>(); l.data = l.gameObject.AddComponent<TwoRows>(); });
        // Fixed on 0.2 s and off 0.1 s, so 30 frames see both colours.
        var flickTemplate = Host.MakeAsset<ImagFlickerTemplate>(t => { t.minOnTime = t.maxOnTime = 0.2f; t.minOffTime = t.maxOffTime = 0.1f; });
        var flicker = Widget<ImagFlicker>(canvas, f => f.m_template = flickTemplate, typeof(Image));
        var click = Widget<ClickAnimation>(canvas, c => c.clickScale = Vector3.one * 0.9f);
        var swipe = Widget<SwipeInput>(canvas);
        int lefts = 0, rights = 0;
        swipe.onSwipeLeft.AddListener(() => lefts++);
        swipe.onSwipeRight.AddListener(() => rights++);
        var hint = Widget<SwipeHelper>(canvas).transform;
        // columnPct 0.25 of the 1080 screen width makes cells 270 wide, keeping their height of
        // 80.
        var grid = Widget<GridLayoutAdjuster>(canvas, g => { g.columnPct = 0.25f; g.GetComponent<GridLayoutGroup>().cellSize = new Vector2(10, 80); }, typeof(GridLayoutGroup));
        var fps = Widget<FpsCounter>(canvas, null, typeof(TextMeshProUGUI));
        // The test expects this setting written with a thousands separator, as "1,500".
        var remote = Widget<RemoteSettingsTextValue>(canvas, r => r.m_remoteSettingsKey = "ball-cost-coins-tier3", typeof(TextMeshProUGUI));
        var countdown = Widget<CountdownText>(canvas, null, typeof(TextMeshProUGUI), typeof(LocalisedText));

        var colours = new HashSet<Color>();
        var hintScales = new List<float>();
        // The hint removes itself after playing, so its scale is sampled only while the object
        // still exists.
        for (int i = 0; i < 30; i++) { Host.RunFrame(); colours.Add(flicker.GetComponent<Image>().color); if (hint) hintScales.Add(hint.localScale.x); }
        // Rows stack downward: the second starts at -40, under the first row's 40, and the list
        // grows to 40 + 60 = 100.
        Assert.Equal(new[] { 0f, -40f }, list.transform.Cast<Transform>().Where(t => t != list.template).Select(t => t.localPosition.y));
        Assert.Equal(100f, list.GetComponent<RectTransform>().sizeDelta.y);
        Assert.Equal(new HashSet<Color> { Color.white, flickTemplate.m_dimColor }, colours);
        Near(0.6f, hintScales.Min(), 0.02f);
        Assert.Equal(new Vector2(1080 * 0.25f, 80), grid.GetComponent<GridLayoutGroup>().cellSize);
        Near(60f, float.Parse(fps.GetComponent<TMP_Text>().text), 0.5f);
        Assert.Equal("1,500", remote.GetComponent<TMP_Text>().text);
        // The countdown text follows the game state's event directly, with no frame needed.
        BallGameState.instance.OnCountdownChanged.Invoke("3");
        Assert.Equal("3", countdown.GetComponent<TMP_Text>().text);

        // A press scales the button to clickScale and a release restores one.
        click.OnPointerDown(new PointerEventData());
        var pressed = click.transform.localScale;
        click.OnPointerUp(new PointerEventData());
        Assert.Equal((Vector3.one * 0.9f, Vector3.one), (pressed, click.transform.localScale));

        // Down at x 500, a drag to 350 is 150 to the left and counts one left swipe; dragging back
        // to 500 counts one right swipe.
        Host.SetMouse(new Vector2(500, 500), true);
        swipe.OnPointerDown(new PointerEventData());
        Host.SetMouse(new Vector2(350, 500), true);
        swipe.OnDrag(new PointerEventData());
        Host.SetMouse(new Vector2(500, 500), true);
        swipe.OnDrag(new PointerEventData());
        Assert.Equal((1, 1), (lefts, rights));

        Host.RunSeconds(0.5f);
        Assert.False(hint);   // the hint played once and removed itself

        // A disabler reaches every child, inactive ones too, at its Start and when set.
        var panel = Make("Panel", canvas, null, typeof(RectTransform));
        var mat = new Material(Shader.Find("Text"));
        // The text starts with its own material, so the test can see it swapped for UiManager's
        // disabled material and then restored.
        var text = Widget<UiTextDisabler>(panel.transform, t => t.GetComponent<TMP_Text>().fontSharedMaterial = mat, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        var child = Widget<ImagFlicker>(panel.transform, f => f.m_template = flickTemplate, typeof(Image));
        var rot = Widget<Rotator>(panel.transform);
        // The rotator is inactive, showing that the disabler reaches inactive children as well.
        rot.gameObject.SetActive(false);
        panel.AddComponent<UiDisabler>();
        Host.RunFrame();
        Assert.Same(UiManager.get().disabledTextMaterial, text.fontSharedMaterial);
        Assert.Equal(flickTemplate.m_offColor, child.GetComponent<Image>().color);
        Assert.False(rot.enabled);
        // Setting Enabled to true undoes each change: the text gets mat back, the flicker and the
        // rotator turn on, and the image is white again.
        panel.GetComponent<UiDisabler>().Enabled = true;
        Assert.Same(mat, text.fontSharedMaterial);
        Assert.True(child.Enabled && rot.enabled);
        Assert.Equal(Color.white, child.GetComponent<Image>().color);
    }

    [Fact]
    public void QualityAndRenderHelpers()
    {
        Play.Start();
        // The start-of-game snapshot: the demo behind the title took one at the screen's size.
        var shot = BallGameUI.LastSceneScreenshot;
        Assert.True(shot && shot.width == 1080 && shot.height == 1920);
        // Screen reads into the snapshot so far, to compare with after the next game starts.
        int reads = Host.ScreenReads.Count(r => r.texture == shot);
        Assert.True(reads >= 1);

        // Level 3 is Good among the engine's quality levels, so the Good enabler stays on and the
        // Beautiful one turns off.
        QualitySettings.SetQualityLevel(3);
        var shown = Make("Good", null, g => g.AddComponent<QualityEnabler>().minLevel = QualityLevel.Good);
        var hidden = Make("Beautiful", null, g => g.AddComponent<QualityEnabler>().minLevel = QualityLevel.Beautiful);
        Material a = new Material(Shader.Find("A")), b = new Material(Shader.Find("B")), c = new Material(Shader.Find("C"));
        // The material chosen is the one of the highest level not above the current one; at Good
        // that is b, already set at wake.
        var multi = Make("Multi", null, g => g.AddComponent<MultiShader>().levels = new[] {
            new MultiShader.Level { minLevel = QualityLevel.Fastest, material = a }, new MultiShader.Level { minLevel = QualityLevel.Good, material = b },
            new MultiShader.Level { minLevel = QualityLevel.Fantastic, material = c } }, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        Assert.Same(b, multi.sharedMaterial);
        // Shadows are off only while this camera renders: the probe sees 0, and afterwards the
        // distance is back to 150.
        var camera = Make("ShadowCam", null, g => g.AddComponent<RenderSettings>().disableShadows = true, typeof(Camera));
        var probe = camera.AddComponent<RenderProbe>();
        var cube = new Cubemap(16, TextureFormat.RGB24, false);
        // The controller renders the probe's cubemap through a camera: 63 sets all six face bits,
        // and 57 leaves out bits 1 and 2, so the second render redoes four faces.
        var rp = Make("Probe", null, g => g.AddComponent<ReflectionProbeController>().GetComponent<ReflectionProbe>().customBakedTexture = cube);
        // The screenshot camera renders once into a screen-sized texture and then drops it as
        // target.
        var snap = Make("SnapCam", null, g => g.AddComponent<ScreenshotCamera>(), typeof(Camera)).GetComponent<Camera>();
        var captures = snap.gameObject.AddComponent<RenderProbe>();
        var rt = snap.GetComponent<ScreenshotCamera>().Texture;
        Assert.Same(rt, snap.targetTexture);
        Assert.Equal((1080, 1920), (rt.width, rt.height));
        // These components set Application.targetFrameRate and Screen.sleepTimeout from their
        // fields.
        Make("Fps", null, g => g.AddComponent<TargetFps>().targetFrameRate = 45);
        Make("NoSleep", null, null, typeof(NoSleep));
        Host.RunFrames(2);

        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
        Assert.Equal(0f, probe.shadows);
        Assert.Equal(150f, QualitySettings.shadowDistance);
        var renders = Host.CubemapRenders.Where(r => r.camera == rp.GetComponent<Camera>()).ToList();
        Assert.Equal(new[] { 63, 57 }, renders.Select(r => r.faceMask));
        Assert.All(renders, r => Assert.Same(cube, r.cubemap));
        Assert.False(rp.GetComponent<Camera>().enabled);
        Assert.Null(snap.targetTexture);
        Assert.Equal(1, captures.captures);
        Assert.Equal(45, Application.targetFrameRate);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

        // The next game: another screenshot per camera and another snapshot.
        Singleton.get<BallGameUI>().openMainMenu();
        Host.RunSeconds(2f);
        // The new game made the screenshot camera capture once more, and the snapshot texture was
        // refilled rather than replaced.
        Assert.Equal(2, captures.captures);
        Assert.True(Host.ScreenReads.Count(r => r.texture == shot) > reads);
        Assert.Same(shot, BallGameUI.LastSceneScreenshot);
    }

    [Fact]
    public void PressOnAFlickerLightsItsSubtreeAndReachesTheButtonAbove()
    {
        Play.Start();
        // Only the mouse-down colour is set, so green can only come from a press.
        var template = Host.MakeAsset<ImagFlickerTemplate>(t => t.m_mouseDownColor = Color.green);
        var button = Widget<ClickAnimation>(Canvas().transform, c => c.clickScale = Vector3.one * 0.5f);
        var outer = Widget<ImagFlicker>(button.transform, f => f.m_template = template, typeof(Image));
        var inner = Widget<ImagFlicker>(outer.transform, f => f.m_template = template, typeof(Image));
        Host.RunFrame();
        // Pressing the outer flicker lights its whole subtree and passes the press up to the
        // ClickAnimation on the button above.
        outer.OnPointerDown(new PointerEventData());
        Assert.Equal(new[] { Color.green, Color.green }, new[] { outer, inner }.Select(f => f.GetComponent<Image>().color));
        Assert.Equal(Vector3.one * 0.5f, button.transform.localScale);
        outer.OnPointerUp(new PointerEventData());
        Assert.Equal(Vector3.one, button.transform.localScale);
        Assert.Equal(Color.white, inner.GetComponent<Image>().color);
        // Turned off, the whole subtree goes dark and presses are ignored.
        outer.turnOff();
        Assert.False(inner.Enabled);
        outer.OnPointerDown(new PointerEventData());
        Assert.Equal(template.m_offColor, inner.GetComponent<Image>().color);
        Assert.Equal(Vector3.one, button.transform.localScale);
    }

    [Fact]
    public void RasterTextSkipsMissingGlyphsCentresAndHidesLeftovers()
    {
        Play.Start();
        var raster = Widget<RasterText>(Canvas().transform, r => { r.font = Font(); r.align = TextAlignment.Center; r.characterSpacing = 2; });
        // The size is set after the widget woke; setText then lays out at once, with no frame run.
        raster.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 50);
        raster.setText("1x2");
        var glyphs = raster.GetComponentsInChildren<Image>().ToArray();
        // No glyph for x: two images 25 and 37.5 wide, each taking twice its width (125), centred by 37.5.
        Assert.Equal(new[] { 37.5f, 87.5f }, glyphs.Select(g => g.rectTransform.anchoredPosition.x));
        // One glyph needs one image: the second is hidden and the first sized 30 × 1.25 by 40 ×
        // 1.25.
        raster.setText("2");
        Assert.Equal(new[] { true, false }, glyphs.Select(g => g.gameObject.activeSelf));
        Assert.Equal(new Vector2(37.5f, 50), glyphs[0].rectTransform.sizeDelta);
        raster.setText("1x");                                          // the second image shows no stale 2
        Assert.Equal(new[] { true, false }, glyphs.Select(g => g.gameObject.activeSelf));
    }

    [Fact]
    public void FollowerKeepsFixedAxesAndLeavesWithItsLeader()
    {
        Play.Start();
        var leader = Make("Leader", null, g => { g.GetComponent<Rigidbody>().useGravity = false; g.GetComponent<Rigidbody>().velocity = new Vector3(0, 3, 0); }, typeof(Rigidbody));
        // fixedY keeps the follower at y 2 while the leader rises 3 units a second.
        var follower = Make("Follower", null, g => { g.transform.position = new Vector3(1, 2, 3); var f = g.AddComponent<Follower>(); f.m_player = leader; f.fixedY = true; });
        Host.RunSeconds(1f);
        Assert.Equal(2f, follower.transform.position.y);
        // Once its leader is destroyed the follower is expected to remove itself within two
        // frames.
        UnityEngine.Object.Destroy(leader);
        Host.RunFrames(2);
        Assert.False(follower);
    }
}
