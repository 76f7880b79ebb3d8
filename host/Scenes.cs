/*
 * Builds three scenes in code for EngineLoop: Register maps each scene name to a builder that runs
 * when that scene loads. The builders create GameObjects through small helpers, add the game's
 * components and fill their fields with other objects, named sprites and text assets loaded from
 * Resources. GameScene and LevelEditorScene share the unit, floor and marker templates from
 * UnitPrefabs, and GameScene and SkinsScene share the unlock panel. Each scene ends with one
 * EventSystem object. Objects built inactive are templates or hidden panels whose references are
 * held in component fields.
 */
using System.Linq;
using Belravio.Audio;
using LocalText;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes as Unity loads them from its scene files: the objects, their
/// components and the serialized fields that the scripts read. Prefabs are inactive template
/// objects. Art is blank: a sprite or clip has only a name. Nothing here plays the game.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Only the builders are registered here; a scene is built when it loads. The names must match
    /// those passed to LoadScene, such as "GameScene" in Program.Start.
    /// </summary>
    public static void Register()
    {
        EngineLoop.RegisterScene("GameScene", BuildGameScene);
        EngineLoop.RegisterScene("SkinsScene", BuildSkinsScene);
        EngineLoop.RegisterScene("LevelEditorScene", BuildLevelEditorScene);
    }

    // ---- helpers ----

    static Sprite Art(string name)
    {
        // Each call makes a new Sprite, so two Art("skin_active") calls give two distinct objects
        // with the same name. Show prints only that name.
        return new Sprite { name = name };
    }

    /// <summary>
    /// SetParent with false keeps the new object's local transform as created. A null parent makes
    /// a root object. Passing active false hides the whole subtree from activeInHierarchy.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Same as Obj, but the object gets a RectTransform from the start, which FullScreen's cast
    /// needs, so only Ui objects can go through FullScreen.
    /// </summary>
    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Stretches the anchors over the whole parent rectangle. The offsets are left as they are.
    /// </summary>
    static GameObject FullScreen(GameObject go)
    {
        RectTransform rect = (RectTransform)go.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = new Vector2(1, 1);
        return go;
    }

    /// <summary>
    /// The default text is empty, and Show skips empty labels until a script fills them.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        Text label = Ui(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A null sprite name leaves the Image without a sprite, which Show's button look also skips.
    /// </summary>
    static Image Picture(string name, Transform parent, string sprite, bool active = true)
    {
        Image image = Ui(name, parent, active).AddComponent<Image>();
        image.sprite = sprite == null ? null : Art(sprite);
        return image;
    }

    /// <summary>
    /// Every button gets an Image, a Button and a PlayUIButtonSound, in that order. A listener is
    /// added only when onClick is given, so most buttons here are wired only through the component
    /// fields they are stored in.
    /// </summary>
    static Button MakeButton(string name, Transform parent, string sprite = null, UnityEngine.Events.UnityAction onClick = null)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>().sprite = sprite == null ? null : Art(sprite);
        Button button = go.AddComponent<Button>();
        go.AddComponent<PlayUIButtonSound>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>
    /// playOnAwake stays true unless false is passed, as for the confetti pairs. The active flag is
    /// separate and goes to Obj.
    /// </summary>
    static ParticleSystem Particles(string name, Transform parent, bool active = true, bool playOnAwake = true)
    {
        ParticleSystem particles = Obj(name, parent, active).AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = particles.main;
        main.playOnAwake = playOnAwake;
        return particles;
    }

    /// <summary>
    /// Loads every TextAsset in the Resources folder in the order returned. An empty or missing
    /// folder gives an empty array.
    /// </summary>
    static TextAsset[] TextAssets(string folder)
    {
        return Resources.LoadAll(folder, typeof(TextAsset)).Cast<TextAsset>().ToArray();
    }

    /// <summary>
    /// The camera sits at z -10 in front of the 2D scene. The MainCamera tag lets Camera.main find
    /// it, which Show uses for the world section.
    /// </summary>
    static Camera MainCamera(float x, float y)
    {
        GameObject go = Obj("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(x, y, -10f);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographicSize = Constants.BASE_CAMERA_SIZE;
        return camera;
    }

    static void EventSystemObject()
    {
        Obj("EventSystem").AddComponent<EventSystem>();
    }

    // ---- shared parts ----

    /// <summary>
    /// The unit, floor and marker templates that PoolManager and FloorController instantiate.
    /// The unit templates are active objects tagged Unit out of view: the background skin's
    /// colour is set on them at start and their copies take it. In the level editor the units
    /// also carry UnitPrefabController for clicks.
    /// </summary>
    static PoolManager UnitPrefabs(bool editor)
    {
        // Each unit template gets a SpriteRenderer with no sprite. In the editor,
        // UnitPrefabController is added before the unit's own script.
        System.Func<string, GameObject> unit = name =>
        {
            GameObject go = Obj(name);
            go.transform.position = new Vector3(-10000f, -10000f, 0f);
            go.tag = "Unit";
            go.AddComponent<SpriteRenderer>();
            if (editor)
            {
                go.AddComponent<UnitPrefabController>();
            }
            return go;
        };

        // Walls and breakables each take five named sprites: left, right, base, base left and base
        // right.
        UnitWall wall = unit("UnitWall").AddComponent<UnitWall>();
        wall.LeftWallSprite = Art("wall_left");
        wall.RightWallSprite = Art("wall_right");
        wall.BaseSprite = Art("base");
        wall.BaseLeftSprite = Art("base_left");
        wall.BaseRightSprite = Art("base_right");

        UnitBreakable breakable = unit("UnitBreakable").AddComponent<UnitBreakable>();
        breakable.LeftBreakableSprite = Art("breakable_left");
        breakable.RightBreakableSprite = Art("breakable_right");
        breakable.BaseBreakableSprite = Art("breakable_base");
        breakable.BaseBreakableLeftSprite = Art("breakable_base_left");
        breakable.BaseBreakableRightSprite = Art("breakable_base_right");

        // The gondola keeps an Animation with one named clip. Its two arrows are separate inactive
        // root objects, referenced only through its fields, not its children.
        GameObject gondolaObject = unit("UnitGondola");
        Animation gondolaAnimation = gondolaObject.AddComponent<Animation>();
        gondolaAnimation.AddClip(new AnimationClip("GondolaAnimation", 0.5f, "FinishedAnimation"), "GondolaAnimation");
        UnitGondola gondola = gondolaObject.AddComponent<UnitGondola>();
        GameObject leftArrow = Obj("GondolaArrowLeft", null, false);
        leftArrow.AddComponent<SpriteRenderer>().sprite = Art("arrow_left");
        GameObject rightArrow = Obj("GondolaArrowRight", null, false);
        rightArrow.AddComponent<SpriteRenderer>().sprite = Art("arrow_right");
        gondola.LeftArrow = leftArrow;
        gondola.RightArrow = rightArrow;

        // The complex wall is built with Obj, not through the unit template: it is inactive,
        // untagged and has no SpriteRenderer or editor controller. It references the wall and
        // breakable template objects.
        UnitComplexWall complex = Obj("UnitComplexWall", null, false).AddComponent<UnitComplexWall>();
        complex.WallPrefab = wall.gameObject;
        complex.BreakableWallPrefab = breakable.gameObject;

        // The same powerup template object is referenced by both FloorPrefab and the pool.
        GameObject powerupObject = Obj("PowerupJump", null, false);
        powerupObject.AddComponent<SpriteRenderer>().sprite = Art("powerup_jump");
        PowerupJump powerup = powerupObject.AddComponent<PowerupJump>();

        // The FloorNumber and Logo children are active, but stay hidden while their inactive
        // parent is.
        GameObject safetyObject = Obj("SafetyZoneMarker", null, false);
        safetyObject.tag = "SafetyZoneMarker";
        SafetyZoneMarkerController safety = safetyObject.AddComponent<SafetyZoneMarkerController>();
        safety.textMesh = Obj("FloorNumber", safetyObject.transform).AddComponent<TextMesh>();
        safety.LogoImage = Obj("Logo", safetyObject.transform);
        safety.LogoImage.AddComponent<SpriteRenderer>().sprite = Art("logo");

        // The average marker's text is preset to "AVERAGE" and gets a line renderer on each side.
        GameObject averageObject = Obj("AverageMarker", null, false);
        averageObject.tag = "AverageMarker";
        AverageMarkerController average = averageObject.AddComponent<AverageMarkerController>();
        average.textMesh = Obj("AverageText", averageObject.transform).AddComponent<TextMesh>();
        average.textMesh.text = "AVERAGE";
        average.LeftLine = Obj("LeftLine", averageObject.transform).AddComponent<LineRenderer>();
        average.RightLine = Obj("RightLine", averageObject.transform).AddComponent<LineRenderer>();

        // The perpetual confetti plays on awake, so copies start emitting once enabled. Show
        // reports it as "effect HighscoreConfettiPerpetual/Confetti playing" when in view.
        GameObject perpetualObject = Obj("HighscoreConfettiPerpetual", null, false);
        perpetualObject.tag = "HighscorePerpetual";
        HighscoreConfettiPerpetualController perpetual = perpetualObject.AddComponent<HighscoreConfettiPerpetualController>();
        perpetual.ParticleSystems = new[] { Particles("Confetti", perpetualObject.transform) };
        perpetual.SPEED = 400f;

        // Both explosion systems are built with playOnAwake false, so they emit only when started.
        GameObject explosionObject = Obj("HighscoreConfettiExplosion", null, false);
        explosionObject.tag = "HighscoreExplosion";
        HighscoreConfettiExplosionController explosion = explosionObject.AddComponent<HighscoreConfettiExplosionController>();
        explosion.ParticleSystems = new[] { Particles("ConfettiLeft", explosionObject.transform, playOnAwake: false), Particles("ConfettiRight", explosionObject.transform, playOnAwake: false) };

        // The floor template holds the powerup and the three marker templates, so floors reach
        // them through it rather than through the pool.
        FloorController floor = Obj("FloorPrefab", null, false).AddComponent<FloorController>();
        floor.PowerupJumpPrefab = powerupObject;
        floor.SafetyZoneMarker = safetyObject;
        floor.AverageScorePrefab = averageObject;
        floor.HighscoreConfettiPerpetual = perpetualObject;
        floor.HighscoreConfettiExplosion = explosionObject;

        // The pool object is an active root that holds the six templates. The caller gets it back.
        PoolManager pool = Obj("PoolManager").AddComponent<PoolManager>();
        pool.UnitWallPrefab = wall;
        pool.UnitBreakablePrefab = breakable;
        pool.UnitGondolaPrefab = gondola;
        pool.UnitComplexPrefab = complex;
        pool.FloorControllerPrefab = floor;
        pool.PowerupJumpPrefab = powerup;
        return pool;
    }

    /// <summary>
    /// The congratulations and unlock-condition panel, hidden until shown.
    /// </summary>
    static void UnlockCanvas()
    {
        // The panel root is inactive, so the blocker, confetti and contents all stay hidden until
        // the canvas is activated. The controller and the confetti controller sit on the same root
        // object.
        GameObject canvas = Ui("UnlockCanvas", null, false);
        FullScreen(Ui("UnlockBlocker", canvas.transform)).AddComponent<Image>();
        UnlockCanvasController unlock = canvas.AddComponent<UnlockCanvasController>();
        UnlockCanvasConfettiController confetti = canvas.AddComponent<UnlockCanvasConfettiController>();
        confetti.ParticleSystems = new[] { Particles("UnlockConfettiLeft", canvas.transform, playOnAwake: false), Particles("UnlockConfettiRight", canvas.transform, playOnAwake: false) };
        unlock.Contents = Ui("Contents", canvas.transform);
        unlock.BackgroundImage = Picture("UnlockBackground", unlock.Contents.transform, "panel");
        unlock.BallImage = Picture("UnlockImage", unlock.Contents.transform, null);
        unlock.TitleText = Label("UnlockTitle", unlock.Contents.transform);
        unlock.TitleSubText = Label("UnlockSubtitle", unlock.Contents.transform);
        unlock.UnlockConditionText = Label("UnlockCondition", unlock.Contents.transform);
        // The OK button gets no listener here. It is reached only through the controller's
        // OkButton field.
        unlock.OkButton = MakeButton("OkButton", unlock.Contents.transform, "button_ok");
    }

    // ---- GameScene ----

    public static void BuildGameScene()
    {
        // The ball and background lists come from Resources under the same names that SkinsScene
        // loads.
        UnlockManager unlockManager = Obj("UnlockManager").AddComponent<UnlockManager>();
        unlockManager.BallList = Resources.Load<UnlockableBallList>("BallList");
        unlockManager.BackgroundList = Resources.Load<UnlockableBackgroundList>("BackgroundList");

        Obj("TouchManager").AddComponent<TouchManager>();
        Obj("RemoteSettingsManager").AddComponent<RemoteSettingsManager>();

        // The collision particle object is an inactive template. The same object goes to
        // ParticleSystemManager, and its ParticleSystem goes to DataManager.
        GameObject collisionObject = Obj("CollisionParticles", null, false);
        ParticleSystem collisionParticles = collisionObject.AddComponent<ParticleSystem>();
        // A short burst: the object removes itself once it ends.
        ParticleSystem.MainModule burst = collisionParticles.main;
        // MainModule is a struct whose setters write through to the particle system, so changing
        // this local copy configures it.
        burst.loop = false;
        burst.duration = 0.5f;
        collisionObject.AddComponent<ParticleSystemAutoDestroy>();
        Obj("ParticleSystemManager").AddComponent<ParticleSystemManager>().ParticleSystemCollision = collisionObject;

        DataManager dataManager = Obj("DataManager").AddComponent<DataManager>();
        dataManager.ParticleSystemCollision = collisionParticles;
        // An empty array, not null, so code looping over it has nothing to do.
        dataManager.ColorChangingText = new TextMesh[0];

        PoolManager pool = UnitPrefabs(false);
        FloorManager floorManager = Obj("FloorManager").AddComponent<FloorManager>();

        // The ball
        GameObject ballObject = Obj("Ball");
        // These are the movement values the player script reads. Its units are defined by that
        // script.
        PlayerController player = ballObject.AddComponent<PlayerController>();
        player.GRAVITY = -2000f;
        player.HorizontalSpeed = 600f;
        player.JumpSpeed = 1500f;
        player.RotationSpeed = 540f;
        GameObject ballSprite = Obj("BallSprite", ballObject.transform);
        player.SpriteTransform = ballSprite.transform;
        player.BallSprite = ballSprite.AddComponent<SpriteRenderer>();
        // The three particle objects are inactive children of the ball, so they move with it once
        // turned on.
        player.ParticleSystemObject = Particles("PowerupParticles", ballObject.transform, false).gameObject;
        player.ParticleSystemShrinking = Particles("ShrinkingParticles", ballObject.transform, false).gameObject;
        player.ParticleSystemBoost = Particles("BoostParticles", ballObject.transform, false).gameObject;
        // The shadow template is an inactive root object, not a child of the ball, and its sprite
        // child has a SpriteRenderer with no sprite.
        GameObject shadowObject = Obj("ShadowImage", null, false);
        ShadowImageController shadow = shadowObject.AddComponent<ShadowImageController>();
        shadow.SpriteTransform = Obj("ShadowSprite", shadowObject.transform).transform;
        shadow.SpriteTransform.gameObject.AddComponent<SpriteRenderer>();
        player.ShadowImagePrefab = shadowObject;

        // The camera, which also carries the search light effect
        Camera camera = MainCamera(MyScreen.WIDTH / 2f, MyScreen.HEIGHT / 2f);
        // The camera is centred on MyScreen's width and height halves and is given the player it
        // follows.
        CameraController cameraController = camera.gameObject.AddComponent<CameraController>();
        cameraController.playerController = player;
        camera.gameObject.AddComponent<SearchLightEffect>();
        camera.gameObject.AddComponent<SearchLightController>();

        GameObject controllerObject = Obj("GameController");
        // LevelData, GameController and DebugManager all sit on the one GameController object.
        LevelData levelData = controllerObject.AddComponent<LevelData>();
        levelData.LevelTextAssets = TextAssets("Levels");
        GameController game = controllerObject.AddComponent<GameController>();
        game.floorManager = floorManager;
        game.cameraController = cameraController;
        game.playerController = player;
        game.HighscoreSe = SE.cracker;

        // Game canvas: the top menu and the in-game menu
        GameObject gameCanvas = Ui("GameCanvas", null);
        // Four on/off sprite pairs for the sound effect, music, ads and vibration toggles.
        GameCanvasController canvas = gameCanvas.AddComponent<GameCanvasController>();
        canvas.SeOn = Art("se_on");
        canvas.SeOff = Art("se_off");
        canvas.BgmOn = Art("bgm_on");
        canvas.BgmOff = Art("bgm_off");
        canvas.AdsOn = Art("ads_on");
        canvas.AdsOff = Art("ads_off");
        canvas.VibrationOn = Art("vibration_on");
        canvas.VibrationOff = Art("vibration_off");

        canvas.TopMenuObjects = Ui("TopMenu", gameCanvas.transform);
        Transform top = canvas.TopMenuObjects.transform;
        Label("HighscoreLabel", top, "BEST");
        canvas.HighscoreText = Label("HighscoreText", top, "0");
        canvas.ButtonSkins = MakeButton("ButtonSkins", top, "skins");
        // The NEW label is a child of the skins button, so hiding the button hides it too.
        canvas.NewSkinsObject = Label("NewSkins", canvas.ButtonSkins.transform, "NEW").gameObject;

        canvas.ButtonBoostStart = MakeButton("ButtonBoostStart", top, "boost_start");
        // The boost controller lives on the boost button itself. Its MainImage is that button's
        // own Image, and its countdown label starts inactive.
        BoostStartController boost = canvas.ButtonBoostStart.gameObject.AddComponent<BoostStartController>();
        boost.MainImage = canvas.ButtonBoostStart.GetComponent<Image>();
        boost.BoostStartBase = Art("boost_start");
        boost.BoostStartTimer = Art("boost_start_timer");
        boost.BoostStartButton = canvas.ButtonBoostStart;
        boost.CountdownText = Label("BoostCountdown", canvas.ButtonBoostStart.transform, "", false);

        canvas.SettingsButton = MakeButton("SettingsButton", top, "settings");
        // The settings sub menu carries its own Animation clip and the SettingsButtonController.
        // Its toggle buttons have no sprite of their own, except restore.
        GameObject subMenu = Ui("SettingsSubMenu", top);
        subMenu.AddComponent<Animation>().AddClip(new AnimationClip("settingsSubMenuAnim", 0.3f), "settingsSubMenuAnim");
        canvas.settingsButtonController = subMenu.AddComponent<SettingsButtonController>();
        canvas.ButtonBGM = MakeButton("ButtonBGM", subMenu.transform);
        canvas.ButtonSE = MakeButton("ButtonSE", subMenu.transform);
        canvas.ButtonNoAds = MakeButton("ButtonNoAds", subMenu.transform);
        canvas.ButtonRestorePurchases = MakeButton("ButtonRestorePurchases", subMenu.transform, "restore");
        canvas.ButtonVibration = MakeButton("ButtonVibration", subMenu.transform);

        // The debug mode button shows in the top menu. The previous, next and level text objects
        // start inactive.
        DebugManager debug = controllerObject.AddComponent<DebugManager>();
        debug.DebugModeButton = MakeButton("DebugModeButton", top, "debug");
        debug.PreviousButton = MakeButton("DebugPreviousButton", gameCanvas.transform, "previous");
        debug.PreviousButton.gameObject.SetActive(false);
        debug.NextButton = MakeButton("DebugNextButton", gameCanvas.transform, "next");
        debug.NextButton.gameObject.SetActive(false);
        debug.LevelText = Label("DebugLevelText", gameCanvas.transform, "", false);
        debug.DebugTextAssets = TextAssets("DebugLevels");

        canvas.GameMenuObjects = Ui("GameMenu", gameCanvas.transform);
        // The only listener wired in this scene: the pause button calls game.PauseGameClicked.
        MakeButton("PauseButton", canvas.GameMenuObjects.transform, "pause", game.PauseGameClicked);

        // Current score, with the animation that plays on a new highscore
        GameObject scoreCanvas = Ui("CurrentScoreCanvas", null);
        // The score label carries the HighscoreAnimation clip, which Show lists while its state is
        // enabled.
        Text score = Label("CurrentScoreText", scoreCanvas.transform, "0");
        score.gameObject.AddComponent<Animation>().AddClip(new AnimationClip("HighscoreAnimation", 0.5f), "HighscoreAnimation");
        score.gameObject.AddComponent<CurrentScoreTextController>();
        game.CurrentScoreText = score;

        // New highscore banner; it hides itself on Awake
        GameObject highscoreCanvas = Ui("NewHighscoreCanvas", null);
        // The banner's background and text are children of the NewHighscore object.
        NewHighscoreController newHighscore = Ui("NewHighscore", highscoreCanvas.transform).AddComponent<NewHighscoreController>();
        newHighscore.BackgroundImage = Picture("NewHighscoreBackground", newHighscore.transform, "banner");
        newHighscore.HighscoreText = Label("NewHighscoreText", newHighscore.transform, "NEW HIGH SCORE");

        // Game over panel
        GameObject overCanvas = Ui("GameOverCanvas", null, false);
        // The game over canvas starts inactive. Its raycast blocker is a full-screen Button, and
        // the Image is added to the same object after the Button.
        GameOverCanvasController over = overCanvas.AddComponent<GameOverCanvasController>();
        over.RaycastBlocker = FullScreen(Ui("RaycastBlocker", overCanvas.transform)).AddComponent<Button>();
        over.RaycastBlocker.gameObject.AddComponent<Image>();
        over.ScoreText = Label("GameOverScore", overCanvas.transform);
        Label("GameOverBestLabel", overCanvas.transform, "BEST");
        over.HighscoreText = Label("GameOverBest", overCanvas.transform);
        over.StaticHighscoreObject = Label("GameOverNewBest", overCanvas.transform).gameObject;
        over.TapToRestartText = Label("TapToRestart", overCanvas.transform);
        over.ContinueButtonGroup = Ui("ContinueGroup", overCanvas.transform);
        // The continue button, its text and both countdown images are grouped under ContinueGroup,
        // so the group can be shown or hidden as one.
        over.ContinueButton = MakeButton("ContinueButton", over.ContinueButtonGroup.transform, "continue");
        over.ContinueText = Label("ContinueText", over.ContinueButtonGroup.transform);
        over.CountdownImageBackground = Picture("CountdownBackground", over.ContinueButtonGroup.transform, null);
        over.CountdownImage = Picture("Countdown", over.ContinueButtonGroup.transform, "countdown_ring");
        over.BackgroundSprite = Art("countdown_background");
        game.gameOverCanvas = over;

        // Pause panel
        GameObject pauseCanvas = Ui("PauseCanvas", null, false);
        // The pause panel starts inactive behind a full-screen blocking Image.
        FullScreen(Ui("PauseBlocker", pauseCanvas.transform)).AddComponent<Image>();
        PauseController pause = pauseCanvas.AddComponent<PauseController>();
        pause.TitleText = Label("PauseTitle", pauseCanvas.transform);
        pause.ResumeButton = MakeButton("ResumeButton", pauseCanvas.transform, "resume");
        game.pauseController = pause;

        // The same unlock panel is built in SkinsScene.
        UnlockCanvas();
        EventSystemObject();
    }

    // ---- SkinsScene ----

    public static void BuildSkinsScene()
    {
        // SkinsScene's camera has no controller, only the MainCamera tag and size.
        MainCamera(MyScreen.WIDTH / 2f, MyScreen.HEIGHT / 2f);
        Obj("TouchManager").AddComponent<TouchManager>();

        GameObject canvasObject = Ui("SkinsCanvas", null);
        SkinsCanvasController skins = canvasObject.AddComponent<SkinsCanvasController>();
        Transform root = canvasObject.transform;
        skins.TitleText = Label("SkinsTitle", root);
        skins.BackButton = MakeButton("BackButton", root, "back");
        skins.RestoreButton = MakeButton("RestoreButton", root, "restore");
        skins.BallTabButton = MakeButton("BallTab", root, "tab");
        skins.BallTabText = Label("BallTabText", skins.BallTabButton.transform);
        skins.BackgroundTabButton = MakeButton("BackgroundTab", root, "tab");
        // The background tab's image alpha is 0, so Show prints it as "button BackgroundTab
        // [tab(dim)]", while the ball tab prints without "(dim)".
        skins.BackgroundTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        skins.BackgroundTabText = Label("BackgroundTabText", skins.BackgroundTabButton.transform);

        GameObject scrollView = Ui("ScrollView", root);
        skins.MyScrollRect = scrollView.AddComponent<ScrollRect>();
        skins.BallScrollviewContent = (RectTransform)Ui("BallContent", scrollView.transform).transform;
        // Ball content starts active and background content inactive, so the ball tab's list is
        // the one shown first.
        skins.BackgroundScrollviewContent = (RectTransform)Ui("BackgroundContent", scrollView.transform, false).transform;

        // The tile templates are inactive children of their own content roots and carry the
        // BallSkin and BackgroundSkin tags.
        Button ballTile = MakeButton("BallSkin", skins.BallScrollviewContent, "tile");
        ballTile.gameObject.SetActive(false);
        ballTile.gameObject.tag = "BallSkin";
        BallSkinController ballSkin = ballTile.gameObject.AddComponent<BallSkinController>();
        ballSkin.BallImage = Picture("BallImage", ballTile.transform, null);
        ballSkin.SelectedImage = Picture("Selected", ballTile.transform, null);
        ballSkin.ActiveSprite = Art("skin_active");
        ballSkin.UnlockedSprite = Art("skin_unlocked");
        skins.BallSkinPrefab = ballTile.gameObject;

        Button backgroundTile = MakeButton("BackgroundSkin", skins.BackgroundScrollviewContent, "tile");
        backgroundTile.gameObject.SetActive(false);
        backgroundTile.gameObject.tag = "BackgroundSkin";
        BackgroundSkinController backgroundSkin = backgroundTile.gameObject.AddComponent<BackgroundSkinController>();
        // Background tiles get two preview images and a selection image. Ball tiles start with
        // empty ball and selection images.
        backgroundSkin.BackgroundImage = Picture("BackgroundImage", backgroundTile.transform, "background_swatch");
        backgroundSkin.SpriteImage = Picture("SpriteImage", backgroundTile.transform, "wall_swatch");
        backgroundSkin.SelectedImage = Picture("Selected", backgroundTile.transform, null);
        backgroundSkin.ActiveSprite = Art("skin_active");
        backgroundSkin.UnlockedSprite = Art("skin_unlocked");
        skins.BackgroundSkinPrefab = backgroundTile.gameObject;

        // Same Resources names as GameScene's UnlockManager.
        skins.BallList = Resources.Load<UnlockableBallList>("BallList");
        skins.BackgroundList = Resources.Load<UnlockableBackgroundList>("BackgroundList");

        UnlockCanvas();
        EventSystemObject();
    }

    // ---- LevelEditorScene ----

    public static void BuildLevelEditorScene()
    {
        Camera camera = MainCamera(MyScreen.WIDTH / 2f, MyScreen.HEIGHT / 2f);
        // The editor camera gets LevelEditorCameraController, whose ResetCamera is wired to a
        // button below.
        LevelEditorCameraController cameraController = camera.gameObject.AddComponent<LevelEditorCameraController>();

        GameObject editorObject = Obj("LevelEditor");
        // ThemeManager holds two sets of left, base, right and empty sprites.
        ThemeManager theme = editorObject.AddComponent<ThemeManager>();
        theme.Left1 = Art("editor_wall_left");
        theme.Bottom1 = Art("editor_base");
        theme.Right1 = Art("editor_wall_right");
        theme.Empty1 = Art("editor_empty");
        theme.Left2 = Art("editor_wall_left_2");
        theme.Bottom2 = Art("editor_base_2");
        theme.Right2 = Art("editor_wall_right_2");
        theme.Empty2 = Art("editor_empty_2");

        // Passing true adds UnitPrefabController to the wall, breakable and gondola templates.
        PoolManager pool = UnitPrefabs(true);
        FloorManager floorManager = Obj("FloorManager").AddComponent<FloorManager>();

        LevelEditorController editor = editorObject.AddComponent<LevelEditorController>();
        LoadLevelController load = Obj("LoadLevelController").AddComponent<LoadLevelController>();
        editor.floorManager = floorManager;
        editor.loadLevelController = load;
        // Both controllers share one premade level array.
        editor.PremadeLevels = TextAssets("PremadeLevels");
        load.PremadeLevels = editor.PremadeLevels;

        GameObject canvas = Ui("EditorCanvas", null);
        load.MainButtons = Ui("MainButtons", canvas.transform);
        // Each main button calls a method on the load, editor, camera or theme controller.
        MakeButton("LoadTextButton", load.MainButtons.transform, "load_text", load.ShowLoadLevelOverlay);
        MakeButton("LoadPremadeButton", load.MainButtons.transform, "load_premade", load.ShowLoadPremadeOverlay);
        MakeButton("CopyButton", load.MainButtons.transform, "copy", editor.CopyToClipboardButtonClicked);
        MakeButton("ResetCameraButton", load.MainButtons.transform, "reset_camera", cameraController.ResetCamera);
        MakeButton("NextThemeButton", load.MainButtons.transform, "theme", theme.NextTheme);

        // The text overlay starts inactive. Its input field, named LevelInputField, is what
        // Program's "type" command sets.
        load.LoadTextOverlayObject = Ui("LoadTextOverlay", canvas.transform, false);
        load.LevelInputField = Ui("LevelInputField", load.LoadTextOverlayObject.transform).AddComponent<InputField>();
        MakeButton("LoadButton", load.LoadTextOverlayObject.transform, "load", load.LoadTextButtonClicked);
        MakeButton("CancelLoadButton", load.LoadTextOverlayObject.transform, "cancel", load.CancelButtonClicked);

        load.LoadPremadeOverlayObject = Ui("LoadPremadeOverlay", canvas.transform, false);
        // The premade button template sits inside its inactive overlay with a label child. The
        // editor keeps it as LoadPremadeButtonPrefab.
        editor.LoadPremadeButtonPrefab = MakeButton("PremadeLevelButton", load.LoadPremadeOverlayObject.transform, "premade");
        Label("PremadeLevelButtonText", editor.LoadPremadeButtonPrefab.transform, "Premade levels");
        MakeButton("CancelPremadeButton", load.LoadPremadeOverlayObject.transform, "cancel", load.CancelButtonClicked);

        // Each select button passes a fixed index to NewUnitClicked: 0 left wall, 1 base, 2 right
        // wall, 3 empty. UnitSelectButtons keeps the same order.
        GameObject select = Ui("SelectUnit", canvas.transform, false);
        editor.selectUnitController = select.AddComponent<SelectUnitController>();
        editor.UnitSelectButtons = new[]
        {
            MakeButton("SelectLeftWallButton", select.transform, null, () => editor.NewUnitClicked(0)),
            MakeButton("SelectBaseButton", select.transform, null, () => editor.NewUnitClicked(1)),
            MakeButton("SelectRightWallButton", select.transform, null, () => editor.NewUnitClicked(2)),
            MakeButton("SelectEmptyButton", select.transform, null, () => editor.NewUnitClicked(3)),
        };
        // The cancel button calls CancelUnitSelection on the editor.
        MakeButton("CancelSelectButton", select.transform, "cancel", editor.CancelUnitSelection);

        EventSystemObject();
    }
}
