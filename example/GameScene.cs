// The Game scene as its scene file would hold it: the level, the agents, the camera, the UI and the admin's level editor.
using System;
using System.Collections.Generic;
using System.Linq;
using EZCameraShake;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static partial class Scenes
{
    /// <summary>
    /// Builds the Game scene's whole hierarchy when Scenes.Register's "Game" entry runs. The local
    /// helpers capture locals such as agentTypes, bm, pressedSprite and normalSprite. A helper can
    /// only be called once the locals it uses have been assigned, so the order of the blocks below
    /// matters.
    /// </summary>
    static void Game()
    {
        // Passing false to SetParent keeps the new object's local position, rotation and scale as
        // created, instead of adjusting them to keep its world transform. A null parent leaves the
        // object at the scene root.
        GameObject Make(string name, Transform parent, params Type[] types)
        {
            var g = new GameObject(name, types);
            g.transform.SetParent(parent, false);
            return g;
        }
        // Adds a RectTransform and T to a new object and returns the T component, so UI pieces get
        // a rect even under non-UI parents.
        T Ui<T>(string name, Transform parent) where T : Component =>
            Make(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
        // A null argument picks the listener with no parameter. Any other value, including a boxed
        // int 0 such as Choice("dist0") passes, picks the overload that stores that argument for
        // the call.
        void Wire(UnityEventBase e, Object target, string method, object argument = null)
        {
            if (argument == null) e.AddPersistentListener(target, method);
            else e.AddPersistentListener(target, method, argument);
        }
        // A Text component on its own object; without a text, the label starts empty.
        Text Label(string name, Transform parent, string text = "")
        {
            var t = Ui<Text>(name, parent);
            t.text = text;
            return t;
        }
        // The label under the button shows the button's own object name. With no target, no click
        // listener is added, as for btn_noAds, btn_continue and btn_noThanks below.
        Button MakeButton(string name, Transform parent, Object target = null, string method = null, object argument = null)
        {
            var b = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            Label("Text", b.transform, name);
            if (target != null) Wire(b.onClick, target, method, argument);
            return b;
        }
        // An InputField with its placeholder; onEndEdit, where given, calls the handler with the input itself.
        InputField MakeInput(string name, Transform parent, Object target = null, string method = null, string text = "")
        {
            var i = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(InputField)).GetComponent<InputField>();
            // The placeholder is a Label child showing "...", which stays separate from the text
            // the field holds.
            i.placeholder = Label("Placeholder", i.transform, "...");
            i.text = text;
            if (target != null) Wire(i.onEndEdit, target, method, i);
            return i;
        }
        Slider MakeSlider(string name, Transform parent, float value)
        {
            var s = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Slider)).GetComponent<Slider>();
            s.value = value;
            return s;
        }
        // Each art helper only creates a named object, and those names reach Program.Show. For
        // example, an empty star button prints "sprite=StarEmpty".
        Mesh MeshArt(string name) => new Mesh { name = name };
        // A 1×1 texture; SpriteArt cuts the whole of it, with its pivot at the bottom-left corner.
        Texture2D TextureArt(string name) => new Texture2D(1, 1) { name = name };
        Sprite SpriteArt(string name)
        {
            var s = Sprite.Create(TextureArt(name), new Rect(0, 0, 1, 1), Vector2.zero);
            s.name = name;
            return s;
        }
        // Every colour material uses the built-in Standard shader and differs only in name and
        // colour.
        Material Mat(string name, Color color) => new Material(Shader.Find("Standard")) { name = name, color = color };

        // The level editor's BuildManager comes first: its Start makes the serverCSVs that LevelGenerator.Start reads.
        var admin = Make("AdminParent", null, typeof(RectTransform)).transform;
        // BuildManager's fields are filled near the end of this method, once the level, light,
        // border and admin UI they point to exist.
        var bm = Make("BuildManager", admin).AddComponent<BuildManager>();

        // Assets: prefabs stay under an inactive object, as they are not in the scene in Unity.
        var prefabs = Make("Prefabs", null).transform;
        // New children are created under a parent that is already inactive, so they are inactive
        // in the hierarchy from the start.
        prefabs.gameObject.SetActive(false);
        // Choice uses these two sprites to show whether an option is pressed or not.
        Sprite normalSprite = SpriteArt("ButtonNormal"), pressedSprite = SpriteArt("ButtonPressed");
        Sprite filledStar = SpriteArt("StarFilled"), emptyStar = SpriteArt("StarEmpty");
        // MakeAgent dresses every agent with type 0. Only type 1 has an extra shell mesh, which is
        // why each agent's ShellExtra starts inactive.
        var agentTypes = new[]
        {
            new AgentType { shellMesh = MeshArt("Shell0"), texture = TextureArt("Skin0"), requirement = "" },
            new AgentType { shellMesh = MeshArt("Shell1"), shellExtraMesh = MeshArt("ShellExtra1"), texture = TextureArt("Skin1"), requirement = "" },
            new AgentType { shellMesh = MeshArt("Shell2"), texture = TextureArt("Skin2"), requirement = "" },
        };
        // Index 0 (red) colours the obstacle prefab; the whole array goes to
        // PlatformConfig.materials.
        var colours = new[] { Mat("Color0", Color.red), Mat("Color1", Color.yellow), Mat("Color2", Color.blue), Mat("Color3", Color.green) };
        Material floorMaterial = Mat("Floor", Color.white), wallMaterial = Mat("Wall", Color.white);

        // The obstacle is a physics body on layer 9, which Register names "Obstacle". The Obstacle
        // script's rb points to this same Rigidbody.
        var obstacle = Make("Obstacle", prefabs, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(Obstacle));
        obstacle.tag = "Obstacle";
        obstacle.layer = 9;
        obstacle.GetComponent<Rigidbody>().drag = 1;
        obstacle.GetComponent<Obstacle>().rb = obstacle.GetComponent<Rigidbody>();
        obstacle.GetComponent<MeshFilter>().mesh = MeshArt("Cube");
        obstacle.GetComponent<MeshRenderer>().material = colours[0];

        // The hole is a thin 1×0.2×1 box. It is kinematic, so physics forces and collisions do not
        // move it.
        var hole = Make("Hole", prefabs, typeof(BoxCollider), typeof(Rigidbody), typeof(Hole));
        hole.tag = "Hole";
        hole.GetComponent<BoxCollider>().size = new Vector3(1, 0.2f, 1);
        hole.GetComponent<Rigidbody>().isKinematic = true;
        var holeScript = hole.GetComponent<Hole>();
        holeScript.leftHalfCircle = Make("LeftHalfCircle", hole.transform, typeof(MeshFilter), typeof(MeshRenderer)).transform;
        holeScript.rightHalfCircle = Make("RightHalfCircle", hole.transform, typeof(MeshFilter), typeof(MeshRenderer)).transform;
        // The two half circles sit 0.5 either side of the hole's centre, so together they span its
        // 1-unit width.
        holeScript.leftHalfCircle.localPosition = Vector3.left * 0.5f;
        holeScript.rightHalfCircle.localPosition = Vector3.right * 0.5f;
        // The chained assignment gives both half circles the mesh made by a single MeshArt call.
        holeScript.leftHalfCircle.GetComponent<MeshFilter>().mesh = holeScript.rightHalfCircle.GetComponent<MeshFilter>().mesh = MeshArt("HalfCircle");
        var layerChanger = Make("LayerChanger", hole.transform, typeof(BoxCollider), typeof(HoleTrigger));
        // As a trigger, the LayerChanger reports overlaps to HoleTrigger without blocking anything
        // that passes through it.
        layerChanger.GetComponent<BoxCollider>().isTrigger = true;
        holeScript.layerChanger = layerChanger.transform;

        // The CSV preview prefab is an Image with an empty Text child. BuildManager receives it as
        // csvPreviewPrefab.
        var csvPreview = Make("CsvPreview", prefabs, typeof(RectTransform), typeof(Image));
        Label("Text", csvPreview.transform);

        // An agent: rigidbody, sphere collider, shells with their colliders, the level-up fill bar; all on the Player layer.
        AgentController MakeAgent(string name, Transform container, string tag, Material material)
        {
            var g = Make(name, container, typeof(Rigidbody), typeof(SphereCollider), typeof(AgentController));
            g.tag = tag;
            // A scale of 0.5 matches TestManager.initialAgentSize, which is set to 0.5 below.
            g.transform.localScale = Vector3.one * 0.5f;
            var body = g.GetComponent<Rigidbody>();
            body.drag = 1;
            body.mass = 10;
            var agent = g.GetComponent<AgentController>();
            var shell = Make("Shell", g.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            var extra = Make("ShellExtra", g.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            agent.shellMesh = shell.GetComponent<MeshFilter>();
            agent.shellCollider = shell.GetComponent<MeshCollider>();
            agent.shellExtra = extra;
            // The visible shell and its collider both take type 0's shell mesh, so the shape drawn
            // and the shape that collides start out the same.
            agent.shellMesh.mesh = agent.shellCollider.sharedMesh = agentTypes[0].shellMesh;
            extra.SetActive(false);
            agent.material = material;
            // This sets the texture on the material the caller passed in. That is why each agent
            // is given its own new Material rather than a shared one.
            material.mainTexture = agentTypes[0].texture;
            shell.GetComponent<MeshRenderer>().material = extra.GetComponent<MeshRenderer>().material = material;
            agent.objectFillImage = Ui<Image>("FillBar", g.transform);
            agent.objectFillImage.fillAmount = 0;
            // Passing true includes inactive children, so ShellExtra and the fill bar are also put
            // on layer 8, which Register names "Player".
            foreach (var t in g.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = 8;
            return agent;
        }

        // The same shader is handed to GameManager.agentShader, so agents can be given new
        // materials of the same kind.
        var agentShader = Shader.Find("Agent");
        var bot = MakeAgent("Bot", Make("BotContainer", prefabs).transform, "Bot", new Material(agentShader) { name = "Bot" });
        bot.aiController = bot.gameObject.AddComponent<AIController>();
        bot.aiController.rb = bot.GetComponent<Rigidbody>();

        // The world: level, player, platform and border.
        var world = Make("World", null).transform;
        var level = Make("Level", world).AddComponent<LevelGenerator>();
        var player = MakeAgent("Player", Make("PlayerContainer", world).transform, "Player", new Material(agentShader) { name = "Player" });
        player.touchController = player.gameObject.AddComponent<TouchController>();
        player.touchController.rb = player.GetComponent<Rigidbody>();

        var platform = Make("Platform", world, typeof(BoxCollider), typeof(MeshRenderer));
        platform.tag = "Floor";
        // The platform is 0.2 high and centred at y -0.1, so its top face lies at y 0 (-0.1 +
        // 0.1).
        platform.transform.localPosition = new Vector3(0, -0.1f, 0);
        platform.transform.localScale = new Vector3(60, 0.2f, 60);
        platform.GetComponent<MeshRenderer>().material = floorMaterial;

        // The border spans the platform, which scales it, from 4 below the floor to 12 above (its Y scale is the height).
        var border = Make("Border", platform.transform, typeof(BoxCollider), typeof(BorderTrigger));
        // Local values are scaled by the platform. The centre lies at -0.1 + 20.5 × 0.2 = 4, and
        // the height is 16 × 0.2 × 5 = 16, which gives a span from -4 to 12. The width is 1 × 60 ×
        // 1 = 60 on each horizontal axis.
        border.transform.localPosition = new Vector3(0, 20.5f, 0);
        border.transform.localScale = new Vector3(1, 16, 1);
        border.GetComponent<BoxCollider>().size = new Vector3(1, 5, 1);
        border.GetComponent<BoxCollider>().isTrigger = true;

        // There are fifteen entries: the obstacle at indices 0 to 13 and the hole at index 14.
        level.objectPrefabs = Enumerable.Repeat(obstacle, 14).Append(hole).ToArray();
        // The player is the first agent, which is what Program.Status relies on when it reads
        // agentControllers[0].
        level.agentControllers = new List<AgentController> { player };
        // Size 60 matches the platform's X and Z scale.
        level.mainStage = new LevelGenerator.PlatformWrapper { platform = platform, size = 60 };
        level.botPrefab = bot.transform.parent.gameObject;
        // Both lists start empty; Program.Status prints their counts as objects= and holes=.
        level.objects = new List<GameObject>();
        level.holes = new List<GameObject>();

        var configObject = Make("PlatformConfig", null);
        var config = configObject.AddComponent<PlatformConfig>();
        // Packer and Packer2 sit on the same object, but only Packer is linked into the config.
        config.packer = configObject.AddComponent<Packer>();
        configObject.AddComponent<Packer2>();
        config.sectionList = (TextAsset)Resources.Load("sectionList", typeof(TextAsset));
        config.materials = colours;
        config.floorMaterial = floorMaterial;
        config.wallMaterial = wallMaterial;
        // Each style pairs a sky colour, a wall colour and a texture. There are three, matching
        // the three style buttons in the level editor.
        config.platformStyles = new[]
        {
            new PlatformConfig.PlatformStyle { sky = new Color(0.53f, 0.81f, 0.92f), wall = new Color(0.9f, 0.9f, 0.9f), texture = TextureArt("Style0") },
            new PlatformConfig.PlatformStyle { sky = new Color(0.98f, 0.76f, 0.55f), wall = new Color(0.6f, 0.4f, 0.3f), texture = TextureArt("Style1") },
            new PlatformConfig.PlatformStyle { sky = new Color(0.15f, 0.15f, 0.3f), wall = new Color(0.3f, 0.3f, 0.5f), texture = TextureArt("Style2") },
        };
        level.platformConfig = config;

        // Managers.
        var gm = Make("GameManager", null).AddComponent<GameManager>();
        gm.levelGenerator = level;
        gm.agentShader = agentShader;
        // Four level-up steps, each with the mass needed and the expansion. The admin menu reads
        // this list for its level-up count and for one row per step, so its length sets that part
        // of the layout.
        gm.levelUpConfig = new List<GameManager.LevelUpConfig>
        {
            new GameManager.LevelUpConfig { mass = 3, expansion = 20 },
            new GameManager.LevelUpConfig { mass = 5, expansion = 20 },
            new GameManager.LevelUpConfig { mass = 8, expansion = 25 },
            new GameManager.LevelUpConfig { mass = 12, expansion = 25 },
        };

        var cameraRig = Make("CameraRig", null).AddComponent<CameraController>();
        // The rig starts 15 up and 13 back from the origin, and follows the player.
        cameraRig.transform.localPosition = new Vector3(0, 15, -13);
        cameraRig.cameraDistance = 20;
        cameraRig.target = player.transform;
        var mainCamera = Make("Main Camera", cameraRig.transform, typeof(Camera), typeof(CameraShaker));
        // The MainCamera tag is what Unity's Camera.main looks up. CameraShaker, from
        // EZCameraShake, sits on the same object as the camera.
        mainCamera.tag = "MainCamera";
        cameraRig.mainCam = mainCamera.GetComponent<Camera>();
        gm.cameraController = cameraRig;

        var dirLight = Make("Directional Light", null).transform;
        // BuildManager keeps this light as dirLight, for the admin menu's light X and light Y
        // inputs.
        dirLight.localRotation = Quaternion.Euler(50, 135, 0);

        gm.testManager = Make("TestManager", null).AddComponent<TestManager>();
        gm.testManager.playerSpeed = 0.3f;
        gm.testManager.rotationLimit = 4;
        gm.testManager.initialAgentSize = 0.5f;

        // Sound starts off, as the saved setting does by default: the sources are muted.
        var sound = gm.soundManager = Make("SoundManager", null).AddComponent<SoundManager>();
        sound.collision = Make("collision", sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        sound.others = Make("others", sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        // 44100 samples in one channel at 44100 Hz make each clip one second long. Only the
        // collision source gets a clip here; the other clips stay on SoundManager's fields.
        sound.collision.clip = AudioClip.Create("collision", 44100, 1, 44100, false);
        sound.collision.mute = sound.others.mute = true;
        sound.win = AudioClip.Create("win", 44100, 1, 44100, false);
        sound.death = AudioClip.Create("death", 44100, 1, 44100, false);
        sound.colorSwap = AudioClip.Create("colorSwap", 44100, 1, 44100, false);

        gm.agentDresser = Make("AgentDresser", null).AddComponent<AgentDresser>();
        // This is the same array MakeAgent used type 0 from, so switching types draws from the
        // same meshes and textures.
        gm.agentDresser.agentTypes = agentTypes;

        // These three objects are only created; nothing here keeps a reference to them.
        Make("QualityController", null, typeof(QualityController));
        Make("FPSIndicator", null, typeof(FPSIndicator));
        Make("AdManager", null, typeof(AdManager));

        var rate = gm.rateManager = Make("RateManager", null).AddComponent<RateManager>();
        rate.filledStar = filledStar;
        rate.emptyStar = emptyStar;

        // UI: each panel is an Image with its controls as children; hidden panels have their graphics faded out.
        var canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        // UIManager's groups are new objects filled in as the panels are built below. inps has no
        // local name because only inp_review is added to it.
        var ui = gm.uiManager = Make("UIManager", null).AddComponent<UIManager>();
        var txts = ui.txts = new UIManager.Texts();
        var btns = ui.btns = new UIManager.Buttons();
        var imgs = ui.imgs = new UIManager.Images();
        var slds = ui.slds = new UIManager.Sliders();
        var panels = ui.panels = new UIManager.Panels();
        ui.inps = new UIManager.InputFields();
        Transform Panel(string name) => Make(name, canvas, typeof(RectTransform), typeof(Image)).transform;
        // Hide turns off every Graphic, including those on inactive children, and sets their alpha
        // to 0 while keeping the RGB. It also disables each slider and makes it non-interactable.
        // Program.Click refuses a target whose Graphic is disabled, so a hidden panel's buttons
        // cannot be clicked until they are enabled again.
        void Hide(Transform panel)
        {
            foreach (var g in panel.GetComponentsInChildren<Graphic>(true))
            {
                g.enabled = false;
                g.color = new Color(g.color.r, g.color.g, g.color.b, 0);
            }
            foreach (var s in panel.GetComponentsInChildren<Slider>(true)) s.enabled = s.interactable = false;
        }

        var menu = Panel("pnl_menu");
        panels.pnl_menu = menu.gameObject;
        // StartGame is also wired to btn_restart, so starting and restarting go through the same
        // method.
        MakeButton("btn_start", menu, gm, "StartGame");
        MakeButton("btn_settings", menu, ui, "openSettingsPanel");
        MakeButton("btn_market", menu, ui, "openMarketPanel");
        MakeButton("btn_rateUs", menu, rate, "Rate");
        txts.txt_score = Label("txt_score", menu, "0");

        var settings = Panel("pnl_settings");
        panels.pnl_settings = settings.gameObject;
        var soundButton = MakeButton("btn_sound", settings, ui, "toggleSoundWithButton");
        // The sound-waves image starts inactive, in line with the sound starting muted.
        imgs.img_soundWaves = Ui<Image>("img_soundWaves", soundButton.transform);
        imgs.img_soundWaves.gameObject.SetActive(false);
        // The sound slider starts at 0 and the vibration slider at 1.
        slds.sld_sound = MakeSlider("sld_sound", settings, 0);
        slds.sld_vibration = MakeSlider("sld_vibration", settings, 1);
        imgs.img_vibrationLine = Ui<Image>("img_vibrationLine", settings);
        MakeButton("btn_closeSettings", settings, ui, "closeSettingsPanel");
        btns.btn_noAds = MakeButton("btn_noAds", settings);
        btns.btn_restorePurchase = MakeButton("btn_restorePurchase", settings);
        btns.btn_buildMode = MakeButton("btn_buildMode", settings);

        var market = Panel("pnl_market");
        panels.pnl_market = market.gameObject;
        // The argument -1 or 1 is passed to TempSwitchAgentType, so the same method steps left or
        // right through the types.
        MakeButton("btn_left", market, player, "TempSwitchAgentType", -1);
        MakeButton("btn_right", market, player, "TempSwitchAgentType", 1);
        MakeButton("btn_closeMarket", market, ui, "closeMarketPanel");

        var restart = Panel("pnl_restart");
        panels.pnl_restart = restart.gameObject;
        txts.txt_allTimeBest0 = Label("txt_allTimeBest0", restart);
        txts.txt_allTimeBest1 = Label("txt_allTimeBest1", restart);
        txts.txt_tapToRestart = Label("txt_tapToRestart", restart);
        txts.txt_restartStage = Label("txt_restartStage", restart);
        txts.txt_levelCompleted = Label("txt_levelCompleted", restart);
        MakeButton("btn_restart", restart, gm, "StartGame");
        MakeButton("btn_menu", restart, ui, "openMenu");

        var rating = Panel("pnl_rate");
        panels.pnl_rate = rating.gameObject;
        rate.starHolder = Make("Stars", rating, typeof(RectTransform)).transform;
        // Five star buttons start with the empty sprite. Each passes itself to OnClickStarButton,
        // so the handler receives the star that was clicked.
        for (int i = 0; i < 5; i++)
        {
            var star = Make("btn_star" + i, rate.starHolder, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            star.image.sprite = emptyStar;
            Wire(star.onClick, rate, "OnClickStarButton", star);
        }
        btns.btn_rate = MakeButton("btn_rate", rating, rate, "OnClickRateButton");
        btns.btn_submit = MakeButton("btn_submit", rating, rate, "OnClickSubmitButton");
        // Rate and Submit start non-interactable, so Program.Show prints "interactable=False" for
        // them until something enables them.
        btns.btn_rate.interactable = btns.btn_submit.interactable = false;
        // The review field calls RateManager on end of edit and on each change, and both calls
        // pass the InputField itself.
        var review = ui.inps.inp_review = MakeInput("inp_review", rating, rate, "OnInputEndReview");
        Wire(review.onValueChanged, rate, "OnInputChangeReview", review);
        txts.txt_rate = Label("txt_rate", rating);
        txts.txt_review = Label("txt_review", rating);
        MakeButton("btn_closeRate", rating, rate, "CloseAndroidPopup");

        var continuing = Panel("pnl_continue");
        panels.pnl_continue = continuing.gameObject;
        txts.txt_continueStage = Label("txt_continueStage", continuing);
        txts.txt_continueQ = Label("txt_continueQ", continuing);
        imgs.img_continueCountDownBar = Ui<Image>("img_continueCountDownBar", continuing);
        btns.btn_continue = MakeButton("btn_continue", continuing);
        btns.btn_noThanks = MakeButton("btn_noThanks", continuing);

        var inGame = Panel("pnl_inGame");
        panels.pnl_inGame = inGame.gameObject;
        // The level bar starts labelled from "1" to "2"; the flash image starts disabled.
        txts.txt_lvlStart = Label("txt_lvlStart", inGame, "1");
        txts.txt_lvlEnd = Label("txt_lvlEnd", inGame, "2");
        txts.txt_timer = Label("txt_timer", inGame);
        txts.txt_csvCode = Label("txt_csvCode", inGame);
        imgs.img_bar = Ui<Image>("img_bar", inGame);
        imgs.img_flash = Ui<Image>("img_flash", inGame);
        imgs.img_flash.enabled = false;
        MakeButton("btn_openRestart", inGame, ui, "openRestartPanel");

        // The menu and in-game panels are left out of this list, so they are the only two that
        // stay shown at start.
        foreach (var panel in new[] { settings, market, restart, rating, continuing }) Hide(panel);

        var worldTexts = Make("World Texts", null).transform;
        // World texts are TextMesh objects under a root object, not children of the Canvas.
        TextMesh WorldText(string name, string text)
        {
            var t = Make(name, worldTexts, typeof(TextMesh)).GetComponent<TextMesh>();
            t.text = text;
            return t;
        }
        txts.txt_welcome = WorldText("txt_welcome", "");
        txts.line25 = WorldText("line25", "25%");
        txts.line50 = WorldText("line50", "50%");
        txts.line75 = WorldText("line75", "75%");
        txts.bestLine = WorldText("bestLine", "BEST");
        txts.successRate = WorldText("successRate", "");
        txts.swipeText = WorldText("swipeText", "swipe to start");

        // The level editor, all of it under AdminParent, which BuildManager.Start removes for non-admins.
        bm.sectionServer = "http://127.0.0.1:8765/";
        bm.levelGenerator = level;
        bm.dirLight = dirLight;
        bm.border = border.transform;
        // Eight bots and an enlargement of 2; the txt_enlargement label below starts at "2" to
        // match.
        bm.botCount = 8;
        bm.enlargement = 2;
        bm.previewColors = new[] { Color.red, Color.yellow, Color.green, Color.cyan, Color.magenta };
        bm.csvPreviewPrefab = csvPreview;
        bm.appVersionText = Label("txt_appVersion", admin);
        MakeButton("btn_platformEditor", admin, bm, "OnClickPlatformEditorButton");
        MakeButton("btn_adminMenu", admin, bm, "OnClickAdminMenuButton");
        // A CustomButton of a one-of-many choice; the chosen one starts pressed: pressed sprite shown, sprites swapped, label down.
        CustomButton Choice(string name, Transform parent, bool chosen, string method, int argument)
        {
            var g = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(CustomButton));
            ((RectTransform)g.transform).sizeDelta = new Vector2(160, 80);
            var b = g.GetComponent<CustomButton>();
            var label = Label("Text", g.transform, name);
            // The chosen button shows the pressed sprite and stores the normal one as its
            // pressedSprite; the others do the reverse. A chosen button is also non-interactable,
            // and its label sits 10 lower.
            g.GetComponent<Image>().sprite = chosen ? pressedSprite : normalSprite;
            b.pressedSprite = chosen ? normalSprite : pressedSprite;
            b.interactable = !chosen;
            if (chosen) label.transform.localPosition = Vector3.down * 10;
            // The int argument is boxed, so even option 0 uses Wire's one-argument overload and
            // reaches the handler as its index.
            Wire(b.onClick, bm, method, argument);
            return b;
        }

        var editor = bm.platformEditorPopup = Make("PlatformEditor", admin, typeof(RectTransform), typeof(Image));
        var csvRows = Make("CsvRows", editor.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        csvRows.sizeDelta = new Vector2(295, 250);
        // The CSV rows area is 295×250, placed 903 to the left of the editor's centre. Its first
        // section input, named "1", sits at (95, -70) inside it.
        csvRows.anchoredPosition = new Vector2(-903, 0);
        var csvInput = MakeInput("1", csvRows, bm, "OnInputChangeSectionNo");
        csvInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(95, -70);
        // The repetition field is wired with no argument, unlike the fields MakeInput wires, which
        // pass their own InputField.
        Wire(MakeInput("rep", csvInput.transform).onEndEdit, bm, "OnInputChangeSectionRepetition");
        // The list starts with just the first section input.
        bm.csvInputs = new List<InputField> { csvInput };
        bm.generatedConfigInput = MakeInput("inp_config", editor.transform);
        MakeButton("btn_generate", editor.transform, bm, "OnClickGenerateButton");
        // Five distribution buttons, with dist1 chosen at the start.
        bm.distButtons = Enumerable.Range(0, 5).Select(i => Choice("dist" + i, editor.transform, i == 1, "OnSelectDistributionMethod", i)).ToArray();
        bm.seedInputObject = Make("Seed", editor.transform, typeof(RectTransform));
        bm.randSeedInput = MakeInput("inp_seed", bm.seedInputObject.transform, bm, "OnInputChangeRandSeed");
        // The seed field is built but starts inactive.
        bm.seedInputObject.SetActive(false);
        MakeButton("btn_arrowLeft", editor.transform, bm, "OnClickArrowButton", -1);
        MakeButton("btn_arrowRight", editor.transform, bm, "OnClickArrowButton", 1);
        bm.enlargementText = Label("txt_enlargement", editor.transform, "2");
        MakeInput("inp_bots", editor.transform, bm, "OnInputChangeNoOfBots");
        bm.previewParentRect = Make("Preview", editor.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        // Three style buttons, one per platformStyles entry, with style0 chosen.
        bm.platformStyleButtons = Enumerable.Range(0, 3).Select(i => Choice("style" + i, editor.transform, i == 0, "OnSelectPlatformStyle", i)).ToArray();

        var adminMenu = bm.adminMenuPopup = Make("AdminMenu", admin, typeof(RectTransform), typeof(Image));
        var a = adminMenu.transform;
        // Each admin input calls its BuildManager handler on end of edit and passes the InputField
        // itself.
        bm.cameraDistInput = MakeInput("inp_cameraDist", a, bm, "OnInputChangeCameraDistance");
        bm.cameraAngleInput = MakeInput("inp_cameraAngle", a, bm, "OnInputChangeCameraAngle");
        bm.ligthXInput = MakeInput("inp_lightX", a, bm, "OnInputChangeLightRotationX");
        bm.ligthYInput = MakeInput("inp_lightY", a, bm, "OnInputChangeLightRotationY");
        bm.borderHeightInput = MakeInput("inp_borderHeight", a, bm, "OnInputChangeBorderHeight");
        bm.initSpeedInput = MakeInput("inp_speed", a, bm, "OnInputChangePlayerSpeed");
        bm.initSizeInput = MakeInput("inp_size", a, bm, "OnInputChangeInitialAgentSize");
        bm.rotationLimitInput = MakeInput("inp_rotationLimit", a, bm, "OnInputChangeRotationalLimit");
        // Starts with the level-up count, "4" for the four steps above.
        bm.noOfLevelUpsInput = MakeInput("inp_levelUps", a, bm, "OnInputChangeNoOfAgentLevels", gm.levelUpConfig.Count.ToString());
        var levelRows = Make("LevelRows", a, typeof(RectTransform)).GetComponent<RectTransform>();
        // Width is 180 per step, so four steps give 720.
        levelRows.sizeDelta = new Vector2(180 * gm.levelUpConfig.Count, 250);
        bm.agentSizeTexts = new List<Text>();
        for (int i = 0; i < gm.levelUpConfig.Count; i++)
        {
            // Row i is labelled from level i+1 to i+2 and centred at 90 + 180·i. Row 0 is "1 ▶ 2"
            // at x 90 with mass "3" and expansion "20"; row 3 is "4 ▶ 5" at x 630.
            var row = Label(i.ToString(), levelRows, (i + 1) + " ▶ " + (i + 2));
            row.GetComponent<RectTransform>().anchoredPosition = new Vector2(90 + i * 180, -35);
            // Every row's mass and expansion inputs call the same two handlers, each passing its
            // own InputField.
            MakeInput("mass", row.transform, bm, "OnInputChangeMassNeeded", gm.levelUpConfig[i].mass.ToString());
            MakeInput("expansion", row.transform, bm, "OnInputChangeExpansion", gm.levelUpConfig[i].expansion.ToString());
            bm.agentSizeTexts.Add(row);
        }
        MakeButton("btn_levelUp", a, bm, "OnClickLevelUpButton");
        MakeButton("btn_levelDown", a, bm, "OnClickLevelDownButton");
        MakeButton("btn_reset", a, bm, "OnClickResetButton");
        MakeButton("btn_save", a, bm, "OnClickSaveConfigButton");
        MakeButton("btn_apply", a, bm, "OnClickApplySavedConfigButton");
        MakeButton("btn_testInterstitial", a, bm, "TestInterstitial");
        MakeButton("btn_testRewarded", a, bm, "TestRewarded");
    }
}
