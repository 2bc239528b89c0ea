using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>The divided screen: the hand's cut on the two planes, the level cameras' routing and the cut platforms.</summary>
public class ScreenTests : GameTest
{
    static MeshControl plane(string tag) => find<MeshControl>(tag);

    static Mesh mesh(Component c) => c.GetComponent<MeshFilter>().mesh;

    static PolygonCollider2D floor(string level) => GameObject.Find(level).GetComponentInChildren<collisionControl>().GetComponent<PolygonCollider2D>();

    // Places the hand in a level of the given type and moves it by amount, as the time input does.
    static void cut(int type, float x, float y, float amount = 0, float rotate = 0, float line = 0)
    {
        levelData ld = find<levelData>("LevelData");
        ld.levelType = type;
        ld.lineOfSymmetry = line;
        HandMovement hand = find<HandMovement>("Hand");
        hand.transform.position = new Vector3(x, y, -7);
        hand.moveAmount = amount;
        hand.rotateAmount = rotate;
        hand.realRot = 0;
        hand.moveTime();
    }

    static void near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.001f, expected + " != " + actual);

    static float area(Mesh m)
    {
        Vector3[] v = m.vertices;
        int[] t = m.triangles;
        float a = 0;
        for (int i = 0; i < t.Length; i += 3)
        {
            Vector3 p = v[t[i + 1]] - v[t[i]], q = v[t[i + 2]] - v[t[i]];
            a += Mathf.Abs(p.x * q.y - p.y * q.x) / 2;
        }
        return a;
    }

    [Fact]
    public void hand_divides_the_screen_between_two_levels()
    {
        boot();
        Screen.SetResolution(1440, 1080, false);
        MeshControl m1 = plane("1"), m2 = plane("2");
        m1.updateMeshAspect();
        m2.updateMeshAspect();
        Assert.Equal(20f / 3, m2.screenWidth, 0.001);

        cut(0, 1, -10, 0.5f);
        Vector3[] v = mesh(m1).vertices;
        near(new Vector3(1.5f, 5, 0), v[4]);
        near(new Vector3(1.5f, -5, 0), v[5]);
        near(new Vector3(20f / 3, 5, 0), v[2]);
        Assert.Equal((1.5f + 20f / 3) / (40f / 3), mesh(m1).uv[4].x, 0.001);
        Assert.Equal(new[] { 5, 4, 2, 2, 1, 5 }, mesh(m1).triangles);
        Assert.Equal(new[] { 0, 3, 4, 4, 5, 0 }, mesh(m2).triangles);
        // The collider keeps the cut at the hand and reaches far past the screen's other edge.
        PolygonCollider2D c1 = m1.GetComponent<PolygonCollider2D>(), c2 = m2.GetComponent<PolygonCollider2D>();
        Assert.True(c1.OverlapPoint(new Vector2(1.6f, 9)) && c1.OverlapPoint(new Vector2(150, 0)) && !c1.OverlapPoint(new Vector2(1.4f, 0)));
        Assert.True(c2.OverlapPoint(new Vector2(1.4f, -9)) && c2.OverlapPoint(new Vector2(-150, 0)) && !c2.OverlapPoint(new Vector2(1.6f, 0)));

        // Peek previews: thirds for a three-level puzzle, halves and no third quad for two levels.
        levelData ld = find<levelData>("LevelData");
        ld.lastScreen = 4;
        m2.updateMeshAspect();
        Assert.Equal(-20f / 9, mesh(m2.levelPreview1).vertices[1].x, 0.001);
        Assert.Equal(4, mesh(m2.levelPreview3).vertices.Length);
        ld.lastScreen = 3;
        m2.updateMeshAspect();
        near(new Vector3(0, 2.5f, 0), mesh(m2.levelPreview1).vertices[2]);
        near(new Vector3(20f / 3, -2.5f, 0), mesh(m2.levelPreview2).vertices[1]);
        Assert.Empty(mesh(m2.levelPreview3).vertices);
        Assert.Empty(mesh(m2.levelPreview3).triangles);

        // Only plane 2 sets the previews' materials.
        m1.setPreviewMat(2, 1);
        Assert.Null(m2.levelPreview3.sharedMaterial);
        m2.setPreviewMat(2, 1);
        Assert.Same(Scenes.renders[1], m2.levelPreview3.sharedMaterial.mainTexture);
    }

    [Theory]
    [InlineData(0, 2, -10, 0, 0, 108.89f, 1.8f, 0, 2.2f, 0)]
    [InlineData(1, 0, 0, -135, 0, 56.94f, 0.5f, 0.87f, 0.87f, 0.5f)]
    [InlineData(2, 0, 1, 0, 0, 106.67f, 0, 0.8f, 0, 1.2f)]
    [InlineData(3, -2, -10, 0, 0.5f, 127.78f, 3.2f, 0, 2.8f, 0)]
    public void each_level_type_splits_the_screen_at_the_hand(int type, float x, float y, float rotate, float line,
        float nextArea, float nextX, float nextY, float curX, float curY)
    {
        boot();
        cut(type, x, y, 0, rotate, line);
        MeshControl m1 = plane("1"), m2 = plane("2");
        // Plane 2 shows the next level, plane 1 the rest of the screen.
        Assert.Equal(nextArea, area(mesh(m2)), 0.01);
        Assert.Equal(4 * 5 * m1.screenWidth, area(mesh(m1)) + area(mesh(m2)), 0.01);
        PolygonCollider2D c1 = m1.GetComponent<PolygonCollider2D>(), c2 = m2.GetComponent<PolygonCollider2D>();
        Vector2 next = new Vector2(nextX, nextY), cur = new Vector2(curX, curY);
        Assert.True(c2.OverlapPoint(next) && !c1.OverlapPoint(next));
        Assert.True(c1.OverlapPoint(cur) && !c2.OverlapPoint(cur));
    }

    [Fact]
    public void peek_shows_the_previews_and_hides_the_player()
    {
        boot();
        PlayerMovement p = player;
        MeshControl m2 = plane("2");
        Transform sprite = GameObject.Find("Sprite1").transform;
        p.controlDisabled = false;
        EngineHost.Step();
        m2.showMesh(new InputAction.CallbackContext(InputActionPhase.Started, 1));
        Assert.True(m2.previewObject.activeSelf);
        Assert.Equal(100, sprite.localPosition.x);
        m2.showMesh(new InputAction.CallbackContext(InputActionPhase.Canceled, 0));
        Assert.False(m2.previewObject.activeSelf);
        Assert.Equal(0, sprite.localPosition.x);

        // With time control off the player may not peek.
        p.timeDisabled = true;
        EngineHost.Step();
        m2.showMesh(new InputAction.CallbackContext(InputActionPhase.Started, 1));
        Assert.False(m2.previewObject.activeSelf);
        Assert.Equal(0, sprite.localPosition.x);
    }

    [Fact]
    public void cameras_draw_each_level_into_its_texture()
    {
        boot();
        SpriteRenderer mirror = new GameObject("Reflection").AddComponent<SpriteRenderer>();
        Scenes.set(mirror.gameObject.AddComponent<reflectionManager>(), "RT", true);
        Camera cam2 = GameObject.Find("Cam1").GetComponent<Camera>(), cam3 = GameObject.Find("Cam2").GetComponent<Camera>();
        MeshControl m2 = plane("2");
        RenderTexture[] rt = Scenes.renders;
        EngineHost.Step();
        Assert.Same(rt[0], cam2.targetTexture);
        Assert.Same(rt[1], cam3.targetTexture);
        Assert.Same(rt[0], m2.levelPreview1.sharedMaterial.mainTexture);
        Assert.Same(rt[1], m2.levelPreview2.sharedMaterial.mainTexture);
        Assert.Same(rt[0], mirror.material.GetTexture("_Reflection"));

        // The hand crosses the right edge: level 3 is current and level 2 is drawn as the other one.
        cut(0, plane("1").screenWidth - 0.1f, -10, 0.5f);
        Assert.Equal(3, HandMovement.level);
        EngineHost.Step();
        Assert.Same(rt[1], cam2.targetTexture);
        Assert.Same(rt[0], cam3.targetTexture);
        Assert.Same(rt[1], m2.levelPreview1.sharedMaterial.mainTexture);
        Assert.Same(rt[0], m2.levelPreview2.sharedMaterial.mainTexture);
        Assert.Same(rt[1], mirror.material.GetTexture("_Reflection"));

        Screen.SetResolution(1280, 1024, false);
        foreach (cameraController c in Object.FindObjectsOfType<cameraController>())
            c.updateRenderTextures(1280, 1024);
        Assert.All(rt, t => Assert.True(t.width == 1280 && t.height == 1024 && t.IsCreated()));
        Assert.Equal(1.25f, cam2.aspect, 0.001);
    }

    [Fact]
    public void third_screen_camera_routing()
    {
        boot();
        GameObject g = new GameObject("Cam3");
        g.tag = "Cameras";
        g.transform.SetParent(new GameObject("Cameras").transform);
        g.transform.parent.SetParent(new GameObject("4").transform);
        Camera cam = g.AddComponent<Camera>();
        g.AddComponent<UniversalAdditionalCameraData>();
        cameraController cc = g.AddComponent<cameraController>();
        RenderTexture[] rt = Scenes.renders;
        cc.Render1 = rt[0];
        cc.Render2 = rt[1];
        cc.Render3 = rt[2];
        Scenes.set(cc, "isThree", true);
        Renderer preview = plane("2").levelPreview3;
        EngineHost.Step();
        // Two levels ahead of the hand: the third texture and preview.
        Assert.Same(rt[2], cam.targetTexture);
        Assert.Same(rt[2], preview.sharedMaterial.mainTexture);
        HandMovement.level = 6;
        cc.updateCameras();
        Assert.Same(rt[1], cam.targetTexture);
        Assert.Same(rt[1], preview.sharedMaterial.mainTexture);
        // Any other level: the third texture, or off in a puzzle that has a screen named "1".
        HandMovement.level = 8;
        cc.updateCameras();
        Assert.True(cam.enabled && cam.targetTexture == rt[2]);
        new GameObject("1");
        cc.updateCameras();
        Assert.False(cam.enabled);
    }

    // collisionControl casts its rays in world space but works in the level's own frame.
    static void levelsAtOrigin()
    {
        GameObject.Find("2").transform.position = Vector3.zero;
        GameObject.Find("3").transform.position = Vector3.zero;
    }

    // The platform's collider is the whole rectangle: its bounds, and the middle of each side inside.
    static void kept(Collider2D c, float minX, float minY, float maxX, float maxY)
    {
        near(new Vector3(minX, minY, 0), c.bounds.min);
        near(new Vector3(maxX, maxY, 0), c.bounds.max);
        float x = (minX + maxX) / 2, y = (minY + maxY) / 2, d = 0.05f;
        Assert.True(c.OverlapPoint(new Vector2(x, minY + d)) && c.OverlapPoint(new Vector2(x, maxY - d)));
        Assert.True(c.OverlapPoint(new Vector2(minX + d, y)) && c.OverlapPoint(new Vector2(maxX - d, y)));
    }

    [Fact]
    public void platforms_are_cut_at_the_hand_and_off_where_not_shown()
    {
        boot();
        levelsAtOrigin();
        PolygonCollider2D f2 = floor("2"), f3 = floor("3"), c1 = plane("1").GetComponent<PolygonCollider2D>(), c2 = plane("2").GetComponent<PolygonCollider2D>();
        cut(0, 1, -10, 0.5f);
        f2.SendMessage("OnTriggerStay2D", c1);
        f3.SendMessage("OnTriggerStay2D", c2);
        // Level 2 keeps the part right of the cut, level 3 the part left of it.
        kept(f2, 1.5f, -4.38f, 12, -2.38f);
        kept(f3, -12, -4.38f, 1.5f, -2.38f);

        // The hand moves on and level 3's part grows: the cut is found again at the new place.
        cut(0, 1.5f, -10, 2);
        f3.SendMessage("OnTriggerStay2D", c2);
        kept(f3, -12, -4.38f, 3.5f, -2.38f);

        // At level 3, level 2 is not shown and level 3 leaving plane 1 is not shown either.
        cut(0, plane("1").screenWidth - 0.1f, -10, 0.5f);
        f2.SendMessage("OnTriggerStay2D", c1);
        f3.SendMessage("OnTriggerExit2D", c1);
        Assert.False(f2.enabled || f3.enabled);
        f3.SendMessage("OnTriggerStay2D", c1);
        Assert.True(f3.enabled);
    }

    [Theory]
    [InlineData(2, -3, 0, "2", "1", -12, -3, 12, -2.38f)]
    [InlineData(2, -3, 0, "3", "2", -12, -4.38f, 12, -3)]
    [InlineData(3, -2, 0.5f, "2", "1", -2, -4.38f, 3, -2.38f)]
    public void platforms_keep_the_shown_side_of_the_cut(int type, float hand, float line, string level, string tag,
        float minX, float minY, float maxX, float maxY)
    {
        boot();
        levelsAtOrigin();
        if (type == 2) cut(type, 0, hand, 0, 0, line);
        else cut(type, hand, -10, 0, 0, line);
        PolygonCollider2D f = floor(level);
        f.SendMessage("OnTriggerStay2D", plane(tag).GetComponent<PolygonCollider2D>());
        kept(f, minX, minY, maxX, maxY);
    }
}
