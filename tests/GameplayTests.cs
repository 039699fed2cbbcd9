/*
 * Plays the Game scene through the harness and checks gameplay. It covers boot-time settings,
 * level layout, starting a game, touch steering and bots. It also covers obstacles and agents
 * passing through holes, the collision sound, the camera, skins, the drop animation, automatic
 * quality and the FPS label. Frames advance by a fixed count with Steps, or with PlayerLoop.Run
 * where a duration matters, and touches are faked with Input.SetTouch. Private state is read and
 * set through reflection with the Any flags. Isolate and FreshQuality put the scene into a known
 * state before the checks that depend on it.
 */
using System.Linq;
using System.Reflection;
using EZCameraShake;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameplayTests
{
    /// <summary>
    /// Covers private and static members, so Field and the SetValue calls below reach non-public
    /// state such as QualityController.instance and touchPivot.
    /// </summary>
    const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
    static LevelGenerator L => Harness.Level;
    static AgentController P => Harness.Player;
    /// <summary>
    /// Runs n frames; zero or a negative n runs none.
    /// </summary>
    static void Steps(int n) { for (; n > 0; n--) PlayerLoop.Step(); }
    /// <summary>
    /// Looks the field up on T rather than on o's runtime type, so the field must be declared on T
    /// itself.
    /// </summary>
    static object Field<T>(object o, string name) => typeof(T).GetField(name, Any).GetValue(o);
    static Transform Trigger => L.holes[0].GetComponentInChildren<HoleTrigger>().transform;

    // Starts the game with only the first obstacle (and the first hole, lifting the player above it) left in play.
    static Vector3 Isolate(bool hole = true)
    {
        Harness.Click("btn_start");
        var at = Trigger.position;
        if (hole)
        {
            // The parent is moved rather than the player, so the player's own local position stays
            // as it is. Three frames let physics take in the new position before the rest of the
            // level is switched off.
            P.transform.parent.position = at + Vector3.up * 5;
            Steps(3);
        }
        // The && binds tighter than the ||. Without a hole, only objects[0] stays active among the
        // level's children.
        foreach (Transform t in L.transform) t.gameObject.SetActive(t.gameObject == L.objects[0] || hole && t.gameObject == L.holes[0]);
        // Every test treats the first agent controller as the player and the rest as bots, so only
        // the player stays active.
        foreach (var b in L.agentControllers.Skip(1)) b.gameObject.SetActive(false);
        return at;
    }

    // A fresh QualityController: no surviving instance from an earlier load.
    static void FreshQuality()
    {
        // Clears the static instance and destroys every existing object, inactive ones included,
        // so the next load creates a new controller.
        typeof(QualityController).GetField("instance", Any).SetValue(null, null);
        foreach (var q in Object.FindObjectsOfType<QualityController>(true)) Object.Destroy(q.gameObject);
    }

    [Fact]
    public void BootSetsTimeRemoteValuesSectionOrderCameraUiAndQuality()
    {
        Harness.Load("Game");
        FreshQuality();
        // Each value set here differs from what boot is expected to set. The reload below must
        // overwrite each of them, and the assertions show it does.
        Time.timeScale = 0.2f;
        AdManager.defaultAdInterval = AdManager.remoteInitialNoAd = 0;
        Application.targetFrameRate = -1;
        QualitySettings.SetQualityLevel(0);
        PlayerPrefs.SetInt("highscore", 7);
        SaveLoadManager.setVibrationStatus(false);
        SaveLoadManager.setSoundStatus(true);
        SaveLoadManager.setSectionOrder("x");
        // Loading the scene again runs the boot code over the altered state.
        SceneManager.LoadScene("Game");
        PlayerLoop.Step();
        var gm = GameManager.instance;
        Assert.Same(Harness.Find<GameManager>("GameManager"), gm);
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        Assert.Equal((0.3f, 4f), (gm.testManager.playerSpeed, gm.testManager.rotationLimit));
        Assert.Equal((45f, 1), (AdManager.defaultAdInterval, AdManager.remoteInitialNoAd));
        Assert.Equal(2, gm.uiManager.noThanksDelay);
        // The stored order "x" is replaced by the full default list of sections.
        Assert.Equal("010,014,019,021,022,024,027,036,055,059", SaveLoadManager.getSectionOrder());
        Assert.Equal(50, gm.cameraController.transform.rotation.eulerAngles.x, 3);
        Assert.Equal(LocalizationManager.LevelCompleted, gm.uiManager.txts.txt_levelCompleted.text);
        // Vibration was saved off and sound on, so the sliders read 0 and 1.
        Assert.Equal((0f, 1f), (gm.uiManager.slds.sld_vibration.value, gm.uiManager.slds.sld_sound.value));
        // The score is taken from the saved highscore of 7.
        Assert.Equal(7, gm.score);
        // With a new QualityController the game caps at 60 fps, uses quality level 2 and has the
        // high-end flag saved as 0.
        Assert.Equal((60, 2, 0), (Application.targetFrameRate, QualitySettings.GetQualityLevel(), SaveLoadManager.getHighEndDevice()));
    }

    [Fact]
    public void LevelIsPackedSpreadAndPopulatedWithAgentsOnTheFloor()
    {
        Harness.Load("Game");
        Assert.Equal((90, 10, 9), (L.objects.Count, L.holes.Count, L.agentControllers.Count));
        foreach (var a in L.agentControllers)
        {
            // The ray starts 0.1 above each agent and points down, so it must hit a Floor-tagged
            // collider directly underneath.
            Assert.True(Physics.Raycast(new Ray(a.transform.position + Vector3.up * 0.1f, Vector3.down), out var hit));
            Assert.Equal("Floor", hit.collider.tag);
        }
        // Nine distinct positions for nine agents means no two agents share a spawn point.
        Assert.Equal(9, L.agentControllers.Select(a => a.transform.position).Distinct().Count());
        var heights = L.blocks.Select(b => b.height).ToList();
        // The blocks are laid out tallest first.
        Assert.Equal(heights.OrderByDescending(h => h), heights);
        var packed = L.platformConfig.PackSections(new[] { "010", "014", "019", "021", "022", "022", "022", "059", "027", "036", "024", "055" }, out _);
        // The stage size is the length of the packed extent rounded up, plus 14. For example, an
        // extent of length 30.2 gives 31 + 14 = 45.
        Assert.Equal(Mathf.CeilToInt(packed.magnitude) + 14, L.mainStage.size);
        Assert.Equal(new Vector3(L.mainStage.size, 0.2f, L.mainStage.size), L.mainStage.platform.transform.localScale);
    }

    [Fact]
    public void StartGameResetsAgentsFadesTheMenuAndBorderExitRestarts()
    {
        Harness.Load("Game");
        // The level's children are switched off so that no obstacle or hole interferes with the
        // reset checks.
        foreach (Transform t in L.transform) t.gameObject.SetActive(false);
        GameManager.instance.testManager.initialAgentSize = 0.7f;
        // Every agent gets an off position, scale, level and fill, so the start button must reset
        // each of these.
        foreach (var a in L.agentControllers)
        {
            a.transform.localPosition = Vector3.one;
            a.transform.localScale = Vector3.one * 2;
            a.playerLevel = 2;
            a.objectFillImage.fillAmount = 0.5f;
        }
        var menu = Harness.Find<Image>("pnl_menu");
        Assert.Equal(1, menu.color.a);
        Harness.Click("btn_start");
        foreach (var a in L.agentControllers)
        {
            // The start puts each agent at its parent's origin with a uniform scale equal to
            // initialAgentSize, level 0 and an empty fill bar.
            Assert.Equal((Vector3.zero, Vector3.one * 0.7f), (a.transform.localPosition, a.transform.localScale));
            Assert.Equal((0, 0f), (a.playerLevel, a.objectFillImage.fillAmount));
        }
        Assert.True(GameManager.isRunning);
        PlayerLoop.Run(1);
        // The menu panel has faded from alpha 1 to 0 within this span.
        Assert.Equal(0, menu.color.a);
        // x equal to the stage size lies beyond the stage edge. Three frames later the player is
        // back at the origin with the start scale, which shows that the restart ran.
        P.transform.position = new Vector3(L.mainStage.size, 0, 0);
        P.transform.localScale = Vector3.one;
        Steps(3);
        Assert.Equal((Vector3.zero, Vector3.one * 0.7f), (P.transform.localPosition, P.transform.localScale));
    }

    [Fact]
    public void DraggingRightTurnsAndPushesThePlayerOnlyWhenRunningAndNotInHole()
    {
        Harness.Load("Game");
        var rb = P.GetComponent<Rigidbody>();
        // Touches at (540, 960) for three frames, moves the touch to (x, y) and holds it for 0.5,
        // then releases it and steps one more frame. By default the drag goes 200 px to the right.
        void Drag(float x = 740, float y = 960)
        {
            Input.SetTouch(true, new Vector3(540, 960));
            Steps(3);
            Input.SetTouch(true, new Vector3(x, y));
            PlayerLoop.Run(0.5f);
            Input.SetTouch(false, Vector3.zero);
            Steps(1);
        }
        Drag();
        // Before the start, dragging neither turns nor pushes the player.
        Assert.Equal((Vector3.zero, Quaternion.identity), (rb.velocity, rb.rotation));
        Harness.Click("btn_start");
        foreach (Transform t in L.transform) t.gameObject.SetActive(false);
        foreach (var b in L.agentControllers.Skip(1)) b.gameObject.SetActive(false);
        var start = P.transform.position;
        Drag();
        // A heading of 90 points along +x, which matches the velocity check below: mostly along
        // +x, with x above 1 and more than twice the sideways z.
        Assert.InRange(rb.rotation.eulerAngles.y, 60, 91);
        Assert.True(rb.velocity.x > 1 && rb.velocity.x > 2 * Mathf.Abs(rb.velocity.z));
        Assert.True(P.transform.position.x - start.x > 0.5f);
        // Dragging straight up, a heading 10 degrees left of north rolls as fast as one 10 degrees right of it.
        float Speed(float heading)
        {
            // Resets the private touchPivot before each run, so both headings start from the same
            // pivot state.
            typeof(TouchController).GetField("touchPivot", Any).SetValue(P.touchController, 0.5f * Vector2.one);
            rb.position = start;
            rb.rotation = Quaternion.Euler(0, heading, 0);
            rb.velocity = Vector3.zero;
            // Drags 340 px straight up from the same starting touch point.
            Drag(540, 1300);
            return rb.velocity.magnitude;
        }
        // A ratio within ±10% means the push does not favour one side of north.
        Assert.InRange(Speed(-10) / Speed(10), 0.9f, 1.1f);
        // While the player is in a hole, dragging must neither push nor turn it.
        P.touchController.inHole = true;
        rb.velocity = Vector3.zero;
        var turned = rb.rotation;
        Drag();
        Assert.Equal((Vector3.zero, turned), (rb.velocity, rb.rotation));
    }

    [Fact]
    public void BotsRollTowardRandomTargetsInsideTheStageAfterTheStart()
    {
        Harness.Load("Game");
        var bots = L.agentControllers.Skip(1).ToList();
        // Drops y, so only horizontal movement counts and settling onto the floor does not.
        Vector3 Flat(AgentController b) => Vector3.Scale(b.transform.position, new Vector3(1, 0, 1));
        var start = bots.Select(Flat).ToList();
        PlayerLoop.Run(0.5f);
        // Bots stay in place horizontally until the game starts.
        Assert.Equal(start, bots.Select(Flat));
        Harness.Click("btn_start");
        PlayerLoop.Run(1);
        for (int i = 0; i < bots.Count; i++)
        {
            // The target must lie within half the stage size of the origin, that is, inside the
            // stage.
            var target = (Vector3)Field<AIController>(bots[i].aiController, "target");
            Assert.True(Vector3.Distance(start[i], Flat(bots[i])) > 0.5f);
            Assert.InRange(target.magnitude, 0, L.mainStage.size / 2f);
        }
    }

    [Fact]
    public void SwallowedObstaclesFillTheBarAndSizeUpToTheLastLevel()
    {
        // Admin is needed for btn_levelDown.
        Harness.Load("Game", admin: true);
        var hole = Isolate();
        var o = L.objects[0];
        var orb = o.GetComponent<Rigidbody>();
        var rb = P.GetComponent<Rigidbody>();
        void Drop(float mass)
        {
            orb.mass = mass;
            orb.velocity = Vector3.right;
            // Placed 0.7 to the right of the player and moving right, then moved into the hole and
            // 2 below it, so each call takes the obstacle through the whole hole.
            o.transform.position = P.transform.position + Vector3.right * 0.7f;
            Steps(3);
            Assert.Equal("0", o.name);
            o.transform.position = hole;
            Steps(3);
            o.transform.position = hole + Vector3.down * 2;
            Steps(3);
        }
        // The camera distance is the length of the private cameraLocation offset.
        float CamDistance() => ((Vector3)Field<CameraController>(GameManager.instance.cameraController, "cameraLocation")).magnitude;
        Drop(2);
        // A drop of mass 2 against the 3 needed for the first level fills 2/3 of the bar. The
        // second drop makes 4, which passes 3: the player reaches level 1, and the fill restarts
        // at 0.2.
        Assert.Equal((0, 2 / 3f), (P.playerLevel, P.objectFillImage.fillAmount));
        Drop(2);
        Assert.Equal((1, 0.2f), (P.playerLevel, P.objectFillImage.fillAmount));
        // Mass grows with the square of the scale and camera distance with its square root. Going
        // from 0.5 to 0.6 gives a mass of 10 × (0.6 / 0.5)² = 14.4 and a distance of 20 × √0.6 ≈
        // 15.49.
        Assert.Equal(0.6f, P.transform.localScale.x, 4);
        Assert.Equal(14.4f, rb.mass, 3);
        Assert.Equal(20 * Mathf.Sqrt(0.6f), CamDistance(), 3);
        Harness.Click("btn_levelDown");
        Assert.Equal(0, P.playerLevel);
        Assert.Equal(0.5f, P.transform.localScale.x, 4);
        Assert.Equal(10, rb.mass, 3);
        Assert.Equal(20 * Mathf.Sqrt(0.5f), CamDistance(), 3);
        // One very heavy obstacle lifts the player straight to the last level, 4, with a full bar
        // and no logged exception.
        var log = Harness.Output(() => Drop(100));
        Assert.DoesNotContain("Exception", log);
        Assert.Equal((4, 1f, 9), (P.playerLevel, P.objectFillImage.fillAmount, o.layer));
        // At the last level, more drops change neither the level nor the fill.
        Drop(1);
        Assert.Equal((4, 1f), (P.playerLevel, P.objectFillImage.fillAmount));
    }

    [Fact]
    public void HolesChangeObstacleLayersAndCatchRespawnOrFreeSmallAgents()
    {
        Harness.Load("Game");
        var hole = Isolate();
        // Half the trigger's size plus a 0.4 margin on each axis, used below to place the player
        // at the hole's rim, bottom and top.
        var half = Trigger.localScale / 2 + Vector3.one * 0.4f;
        var o = L.objects[0];
        o.transform.position = hole;
        Steps(3);
        // The obstacle's layer is 11 while it is inside the hole and 9 once it is moved 2 above
        // it.
        Assert.Equal(11, o.layer);
        o.transform.position = hole + Vector3.up * 2;
        Steps(3);
        Assert.Equal(9, o.layer);
        var tc = P.touchController;
        void Enter()
        {
            // Near the rim the player is still on layer 10 and not in the hole. Only at the centre
            // does inHole turn true.
            P.transform.position = hole + Vector3.right * (half.x - 0.3f);
            Steps(3);
            Assert.Equal((10, false), (P.gameObject.layer, tc.inHole));
            P.transform.position = hole;
            Steps(3);
            Assert.True(tc.inHole);
        }
        Enter();
        // Leaving through the bottom switches the player to layer 8. It falls below y = -1 and is
        // then put back at its parent's origin with inHole cleared.
        P.transform.position = hole + Vector3.down * half.y;
        Steps(3);
        Assert.Equal(8, P.gameObject.layer);
        PlayerLoop.Run(0.7f);
        Assert.True(P.transform.position.y < -1);
        PlayerLoop.Run(0.5f);
        Assert.Equal((Vector3.zero, false), (P.transform.localPosition, tc.inHole));
        Enter();
        // Leaving through the top clears inHole, and the player is not reset afterwards.
        P.transform.position = hole + Vector3.up * half.y;
        Steps(3);
        Assert.False(tc.inHole);
        PlayerLoop.Run(1.2f);
        Assert.NotEqual(Vector3.zero, P.transform.localPosition);
    }

    [Fact]
    public void HittingAnObstacleAfterTheStartPlaysTheCollisionSoundByImpactButTheFloorDoesNot()
    {
        Harness.Load("Game");
        // No hole is kept and the player is not lifted, so the only obstacle is objects[0].
        Isolate(false);
        var o = L.objects[0];
        var sound = GameManager.instance.soundManager.collision;
        var rb = P.GetComponent<Rigidbody>();
        o.transform.position = P.transform.position + Vector3.right * 3;
        // Lifting the player and setting it down again causes a floor contact, which must not play
        // the collision sound.
        P.transform.position += Vector3.up;
        Steps(3);
        P.transform.position += Vector3.down;
        Steps(3);
        Assert.False(sound.isPlaying);
        // With no drag, a speed of 6 carries the player into the obstacle 3 units away within 0.5,
        // and the impact sets the volume to 0.3.
        rb.drag = 0;
        rb.velocity = Vector3.right * 6;
        PlayerLoop.Run(0.5f);
        Assert.True(sound.isPlaying);
        Assert.Equal(0.3f, sound.volume, 4);
    }

    [Fact]
    public void CameraFollowsAtItsAngleAndDistanceAndTheMarketSwingsItAround()
    {
        Harness.Load("Game");
        var cam = GameManager.instance.cameraController.transform;
        PlayerLoop.Run(3);
        // A 50° tilt at a distance of 20 × √0.5 ≈ 14.14 puts the camera about 10.83 above and 9.09
        // behind the player on z.
        var offset = new Vector3(0, Mathf.Sin(50 * Mathf.Deg2Rad), -Mathf.Cos(50 * Mathf.Deg2Rad)) * 20 * Mathf.Sqrt(0.5f);
        Assert.True(Vector3.Distance(P.transform.position + offset, cam.position) < 0.1f);
        Harness.Click("btn_market");
        PlayerLoop.Run(5);
        // The market view settles at (9, 20, 12) from the player, within 1 unit, and faces the
        // player to within 1°.
        Assert.True(Vector3.Distance(P.transform.position + new Vector3(9, 20, 12), cam.position) <= 1);
        Assert.True(Vector3.Angle(cam.forward, P.transform.position - cam.position) < 1);
    }

    [Fact]
    public void MarketArrowsCycleThePlayerSkinAndBotsAreDressedWithTheirOwnMaterial()
    {
        Harness.Load("Game");
        var types = GameManager.instance.agentDresser.agentTypes;
        void Dressed(AgentController a)
        {
            var t = types[a.chosenAgentTypeNo];
            // A dressed agent has its type's shell mesh on both the mesh filter and the collider,
            // its type's texture, and the extra shell only when the type defines one.
            Assert.Equal((t.shellMesh, t.shellMesh, t.texture), (a.shellMesh.mesh, a.shellCollider.sharedMesh, a.material.mainTexture));
            Assert.Equal(t.shellExtraMesh != null, a.shellExtra.activeSelf);
            if (t.shellExtraMesh != null) Assert.Same(t.shellExtraMesh, a.shellExtra.GetComponent<MeshCollider>().sharedMesh);
        }
        Harness.Click("btn_market");
        // Right from type 0 selects 1, left returns to 0, and left again wraps around to 2.
        foreach (var (button, type) in new[] { ("btn_right", 1), ("btn_left", 0), ("btn_left", 2) })
        {
            Harness.Click(button);
            Assert.Equal(type, P.chosenAgentTypeNo);
            Dressed(P);
        }
        var bots = L.agentControllers.Skip(1).ToList();
        foreach (var b in bots)
        {
            Dressed(b);
            // Each bot's renderer uses that bot's own material, and the distinct count below shows
            // that no two bots share one.
            Assert.Same(b.material, b.shellMesh.GetComponent<MeshRenderer>().material);
        }
        Assert.Equal(bots.Count, bots.Select(b => b.material).Distinct().Count());
    }

    [Fact]
    public void DropAnimationShakesTheCameraAndShrinksTheAgentToNothing()
    {
        Harness.Load("Game");
        var shaker = CameraShaker.Instance.transform;
        P.StartCoroutine(P.dropAnimation());
        float moved = 0;
        // The frame step sits in the loop's increment. Over 30 frames this records the largest
        // offset of the shaker from its rest position.
        for (int i = 0; i < 30; i++, PlayerLoop.Step()) moved = Mathf.Max(moved, shaker.localPosition.magnitude);
        Assert.True(moved > 0.02f);
        // After 30 frames the agent has only partly shrunk; after 6 more it is below 0.03.
        Assert.InRange(P.transform.localScale.x, 0.5f, 0.99f);
        PlayerLoop.Run(6);
        Assert.True(P.transform.localScale.x < 0.03f);
    }

    [Fact]
    public void ThreeSmoothGamesRaiseQualityAndSaveTheHighEndFlag()
    {
        // Runs before the load, so a new QualityController starts from quality level 2.
        FreshQuality();
        Harness.Load("Game");
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        // Three short games, each running for 0.5 and then stopped for 0.2, count as three smooth
        // games. They raise quality to 3 and save the high-end flag as 1.
        for (int i = 0; i < 3; i++)
        {
            GameManager.isRunning = true;
            PlayerLoop.Run(0.5f);
            GameManager.isRunning = false;
            PlayerLoop.Run(0.2f);
        }
        Assert.Equal((3, 1), (QualitySettings.GetQualityLevel(), SaveLoadManager.getHighEndDevice()));
    }

    [Fact]
    public void FpsIndicatorShowsSmoothedFrameTimeAndRate()
    {
        Harness.Load("Game");
        PlayerLoop.Run(2);
        // At 60 fps a frame takes 1000 / 60 ≈ 16.7 ms.
        Assert.Contains("16.7 ms (60 fps)", GUI.labels);
    }
}
