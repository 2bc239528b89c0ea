using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class MovementTests : GameTest
{
    static InputAction.CallbackContext ctx(InputActionPhase phase, float value = 0)
    {
        return new InputAction.CallbackContext(phase, value);
    }

    static InputAction.CallbackContext hold(float value)
    {
        return ctx(InputActionPhase.Performed, value);
    }

    static readonly InputAction.CallbackContext press = ctx(InputActionPhase.Started), release = ctx(InputActionPhase.Canceled);

    /// <summary>Plays Intro_0 made into a level of the given type with screens 2 to 4, time control on.</summary>
    static PlayerMovement play(int type)
    {
        SceneManager.sceneLoaded += (s, m) =>
        {
            if (s.name != "Intro_0") return;
            levelData ld = find<levelData>("LevelData");
            ld.levelType = type;
            ld.lastScreen = 4;
            ld.lineOfSymmetry = 1;
        };
        PlayerMovement p = play();
        // The intro gives time control back on the next scene load.
        p.timeDisabled = false;
        return p;
    }

    static void stepUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++) EngineHost.Step();
        Assert.True(done());
    }

    static HandMovement hand => find<HandMovement>("Hand");

    [Fact]
    public void walking_pushes_up_to_max_speed_faces_the_way_and_frees_friction()
    {
        PlayerMovement p = play();
        Rigidbody2D rb = p.GetComponent<Rigidbody2D>();
        SpriteRenderer[] sprites = p.GetComponentsInChildren<SpriteRenderer>();
        p.setDir(hold(1));
        EngineHost.Step();
        // One step of the ground force, 4000 x 0.02, over 0.02 s.
        Assert.Equal(1.6f, rb.velocity.x, 3);
        Assert.Equal(0, rb.sharedMaterial.friction);
        Assert.All(sprites, s => Assert.False(s.flipX));
        // The ground check put the platforms back out of other raycasts.
        Assert.All(GameObject.FindGameObjectsWithTag("Platform"), g => Assert.Equal(2, g.layer));
        EngineHost.Step(10);
        Assert.Equal(7, rb.velocity.x, 3);
        p.setDir(hold(-1));
        EngineHost.Step();
        Assert.Equal(5.4f, rb.velocity.x, 3);
        Assert.All(sprites, s => Assert.True(s.flipX));
        // Standing idle on the ground restores the friction and keeps the speed.
        p.setDir(hold(0));
        EngineHost.Step();
        Assert.Equal(10, rb.sharedMaterial.friction);
        Assert.Equal(5.4f, rb.velocity.x, 3);
    }

    [Fact]
    public void jump_needs_ground_and_running_time_and_release_halves_the_rise()
    {
        PlayerMovement p = play();
        Rigidbody2D rb = p.GetComponent<Rigidbody2D>();
        Time.timeScale = 0;
        p.jump(press);
        Assert.Equal(0, rb.velocity.y);
        Time.timeScale = 1;
        p.jump(press);
        Assert.Equal(10, rb.velocity.y);
        Assert.True(p.GetComponent<AudioSource>().isPlaying);
        Assert.True(p.GetComponentInChildren<Animator>().GetBool("startJump"));
        p.jump(release);
        Assert.Equal(5, rb.velocity.y);

        // Walking off an edge leaves 0.1 s in which a jump still counts.
        EngineHost.Step();
        p.transform.position += new Vector3(0, 3, 0);
        EngineHost.Step(2);
        rb.velocity = Vector2.zero;
        p.jump(press);
        Assert.Equal(10, rb.velocity.y);
        // In the air no jump.
        EngineHost.Step(10);
        Assert.False(p.isGrounded());
        rb.velocity = Vector2.zero;
        p.jump(press);
        Assert.Equal(0, rb.velocity.y);

        // Landing after walking off an edge and falling leaves no pending delay to unground the player.
        Vector3 up = new Vector3(0, 3, 0);
        p.transform.position -= up;
        EngineHost.Step();
        p.transform.position += up;
        EngineHost.Step(10);
        p.transform.position -= up;
        EngineHost.Step(2);
        Assert.True(p.isGrounded());
    }

    [Fact]
    public void hard_landing_plays_the_land_sound_while_the_jump_sound_plays()
    {
        PlayerMovement p = play();
        Rigidbody2D rb = p.GetComponent<Rigidbody2D>();
        AudioSource land = p.GetComponents<AudioSource>()[1];
        Vector3 floor = new Vector3(-7.4f, 77.8f, 0);
        foreach (float fall in new[] { -5f, -10f })
        {
            p.jump(press);
            p.transform.position = floor + new Vector3(0, 3, 0);
            rb.velocity = new Vector2(3, fall);
            EngineHost.Step();
            // Both feet reach the floor, the body's ray first.
            p.transform.position = floor;
            EngineHost.Step();
            Assert.Equal(0, rb.velocity.x);
            Assert.True(p.GetComponentInChildren<Animator>().GetBool("land"));
            Assert.Equal(fall < -8, land.isPlaying);
        }
        // A dust puff at the feet and one at the player's copy a screen further.
        float[] puffs = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "LandPuff(Clone)")
            .Select(t => t.position.y).OrderBy(y => y).ToArray();
        Assert.Equal(new[] { 77.64f, 97.64f }, puffs, (a, b) => Math.Abs(a - b) < 1e-3);
    }

    [Fact]
    public void time_modifier_swaps_the_hand_speed_and_the_secret_key_swaps_sprites()
    {
        PlayerMovement p = play(0);
        Func<float> step = () => { EngineHost.Step(); return hand.moveAmount; };
        p.setTime(hold(1));
        Assert.Equal(0.1f, step(), 4);
        p.setTimeMod(press);
        Assert.Equal(0.2f, step(), 4);
        p.setTimeMod(release);
        Assert.Equal(0.1f, step(), 4);
        // With the faster hand preferred, the modifier slows it.
        PlayerPrefs.SetInt("FasterHand", 1);
        p.setTimeMod(release);
        Assert.Equal(0.2f, step(), 4);
        p.setTimeMod(press);
        Assert.Equal(0.1f, step(), 4);

        SpriteRenderer[] r = p.GetComponentsInChildren<SpriteRenderer>();
        Sprite normal = r[0].sprite, secret = (Sprite)Scenes.get(p, "secretSprite");
        p.secretKey(press);
        p.secretKey(release);
        Assert.All(r, s => Assert.Same(secret, s.sprite));
        p.secretKey(press);
        Assert.All(r, s => Assert.Same(normal, s.sprite));
    }

    [Fact]
    public void moving_time_sweeps_the_hand_into_the_next_screen_and_back()
    {
        PlayerMovement p = play(0);
        Transform h = hand.transform;
        // Screen 3's camera draws into the next screen's texture until the hand reaches it.
        Camera cam = GameObject.Find("Cam2").GetComponent<Camera>();
        float x = h.position.x, y = p.transform.position.y;
        p.setTime(hold(1));
        EngineHost.Step();
        Assert.Equal(x + 0.1f, h.position.x, 3);
        Assert.Same(Scenes.renders[1], cam.targetTexture);
        stepUntil(() => HandMovement.level == 3);
        Assert.Equal(x, h.position.x, 3);
        Assert.Equal(y + 20, p.transform.position.y, 3);
        Assert.Same(Scenes.renders[0], cam.targetTexture);
        p.setTime(hold(-1));
        EngineHost.Step();
        Assert.Equal(2, HandMovement.level);
        Assert.Equal(8.789f, h.position.x, 3);
        Assert.Equal(y, p.transform.position.y, 3);
        Assert.Same(Scenes.renders[1], cam.targetTexture);
    }

    [Fact]
    public void set_time_stops_the_hand_when_time_is_off_in_a_hub_and_on_release()
    {
        PlayerMovement p = play(0);
        levelData ld = find<levelData>("LevelData");
        Transform h = hand.transform;
        Func<bool> turns = () => { float x = h.position.x; EngineHost.Step(); return x != h.position.x; };
        // The hand turns, then a new input value comes with time off, in a hub, or a release.
        p.setTime(hold(1));
        Assert.True(turns());
        p.timeDisabled = true;
        p.setTime(hold(1));
        Assert.False(turns());
        p.timeDisabled = false;
        p.setTime(hold(1));
        Assert.True(turns());
        ld.isHub = true;
        p.setTime(hold(1));
        Assert.False(turns());
        ld.isHub = false;
        p.setTime(hold(1));
        Assert.True(turns());
        p.setTime(ctx(InputActionPhase.Canceled, 1));
        Assert.False(turns());
    }

    [Theory]
    [InlineData(0, -9.889f, 8.889f)]
    [InlineData(2, -5f, 5f)]
    [InlineData(3, -11.889f, 1f)]
    public void hand_wraps_at_the_edges_and_stops_at_the_level_limits(int type, float start, float end)
    {
        PlayerMovement p = play(type);
        Transform h = hand.transform;
        // Type 2 sweeps up; types 0 and 3 sweep right, 3 up to the line of symmetry.
        Func<float> at = () => type == 2 ? h.position.y : h.position.x;
        Action<int, float> expect = (level, pos) =>
        {
            Assert.Equal(level, HandMovement.level);
            Assert.Equal(77.92f + (level - 2) * 20, p.transform.position.y, 3);
            Assert.Equal(pos, at(), 3);
        };
        float rest = at();
        p.setTime(hold(-1));
        EngineHost.Step(10);
        expect(2, rest);
        p.setTimeMod(press);
        p.setTime(hold(1));
        stepUntil(() => at() > end - 0.3f);
        Assert.Equal(2, HandMovement.level);
        stepUntil(() => HandMovement.level == 3);
        expect(3, start);
        stepUntil(() => HandMovement.level == 4);
        EngineHost.Step(10);
        expect(4, start);
        p.setTime(hold(-1));
        EngineHost.Step();
        expect(3, end - 0.2f);
        // The second hand mirrors the first across the line: x' = 2 * 1 - x.
        if (type == 3) Assert.Equal(2 - h.position.x, h.GetChild(0).position.x, 3);
    }

    [Fact]
    public void dial_counts_whole_turns_and_clamps_at_both_ends()
    {
        PlayerMovement p = play(1);
        HandMovement hm = hand;
        Action<int, float> expect = (level, rot) =>
        {
            Assert.Equal(level, HandMovement.level);
            Assert.Equal(77.92f + (level - 2) * 20, p.transform.position.y, 3);
            Assert.Equal(rot, hm.realRot, 3);
            Assert.Equal(((rot + 180) % 360 + 360) % 360, hm.transform.eulerAngles.z, 3);
            Assert.Equal(180, hm.transform.GetChild(0).eulerAngles.z, 3);
        };
        p.setTime(hold(-1));
        EngineHost.Step(10);
        expect(2, 0);
        // Two degrees a frame; a full turn forward is one screen.
        p.setTimeMod(press);
        p.setTime(hold(1));
        EngineHost.Step(179);
        expect(2, -358);
        EngineHost.Step();
        expect(3, -360);
        EngineHost.Step(190);
        expect(4, -720);
        p.setTime(hold(-1));
        EngineHost.Step();
        expect(3, -718);
    }
}
