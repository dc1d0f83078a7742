// The scenes as the host builds them: scene 0 is the splash (the video, then scene 1); scene 1
// is the game scene with every manager the scripts expect and the three gameplay controllers,
// each inactive until GameModeManager starts it. The Klondike scene has the same UI and
// managers, with a ClassicSolitaireLayout and ClassicSolitaireLogic as the Classic controller.
using System;
using System.Collections.Generic;
using System.Linq;
using CardGameFramework;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using static Build;

/// <summary>
/// Builds each scene's object tree from code, one public method per scene, wiring the fields that
/// the game's scripts read at runtime.
/// </summary>
public static class Scenes
{
    public static void BuildSplash()
    {
        GameObject camera = MainCamera();
        AudioListener listener = Add<AudioListener>(camera);
        // The video end loads scene 1, and the loading behaviour gets the camera's listener.
        GameObject splash = Obj("Splash", null, typeof(MediaPlayerCtrl), typeof(LoadSceneOnVideoEnd), typeof(LoadingSceneBehaviour));
        splash.GetComponent<LoadSceneOnVideoEnd>().mediaControl = splash.GetComponent<MediaPlayerCtrl>();
        splash.GetComponent<LoadSceneOnVideoEnd>().sceneIndex = 1;
        splash.GetComponent<LoadingSceneBehaviour>().audioListener = listener;
    }

    static GameObject MainCamera()
    {
        // The "MainCamera" tag is what lets Camera.main, which Printer uses for screen positions
        // and shake checks, find this camera.
        GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(CameraBehaviour));
        camera.tag = "MainCamera";
        // The layouts put the table just in front of the far clip plane; this distance fits
        // their card spacing to the screen.
        camera.GetComponent<Camera>().farClipPlane = 3.3f;
        camera.GetComponent<CameraBehaviour>().shakeDuration = 0.3f;
        // Shakes last 0.3 seconds with offsets drawn from −0.3 to 0.3.
        camera.GetComponent<CameraBehaviour>().ShakeRange = new Vector2(-0.3f, 0.3f);
        return camera;
    }

    public static void BuildGame() { BuildScene(false); }
    public static void BuildKlondike() { BuildScene(true); }

    static void BuildScene(bool klondike)
    {
        // The camera and managers come before GameModeManager and its controllers, and the
        // canvases follow them. The Klondike scene swaps out only the Classic controller: Strategy
        // and Tutorial stay pyramid controllers in both scenes.
        MainCamera();
        Managers(klondike);
        GameObject modes = Obj("GameModeManager", null, typeof(GameModeManager));
        GameModeManager manager = modes.GetComponent<GameModeManager>();
        manager.ClassicGameplayController = klondike ? KlondikeController() : PyramidController("Classic", typeof(ClassicPyramidLayout), typeof(PyramidLogic));
        manager.StrategyGameplayController = PyramidController("Strategy", typeof(StrategyPyramidLayout), typeof(StrategyPyramidLogic));
        manager.TutorialGameplayController = PyramidController("Tutorial", typeof(ClassicPyramidLayout), typeof(PyramidTutorialLogic));
        Canvases();
        if (!klondike) DeveloperTools();
    }

    static void Managers(bool klondike)
    {
        NPSettings.Billing.Products = new[] { new BillingProduct { Name = "Remove Ads", ProductIdentifier = "com.zalvovia.pyramid.removeads" } };
        // The first two achievements need 10 steps each, and the last two need 50.
        NPBinding.GameServices.AchievementSteps[GameServicesManager.Classic_Master] = NPBinding.GameServices.AchievementSteps[GameServicesManager.Grand_Schemer] = 10;
        NPBinding.GameServices.AchievementSteps[GameServicesManager.Pyramid_Master] = NPBinding.GameServices.AchievementSteps[GameServicesManager.Grand_Master] = 50;
        Obj("ServerDataController", null, typeof(ServerDataController));
        GameObject sound = Obj("SoundController", null, typeof(SoundController), typeof(AudioSource), typeof(AudioSource));
        SoundController sc = sound.GetComponent<SoundController>();
        AudioSource[] sources = sound.GetComponents<AudioSource>();
        // GetComponents returns the two AudioSources in the order they were added, so the first
        // becomes audioSource and the second becomes mainSource.
        sc.audioSource = sources[0];
        sc.mainSource = sources[1];
        // Each public AudioClip field gets a clip named after the field. Each AudioClip[] field
        // gets three clips with the suffixes 1–3, so a field "flip" would get flip1, flip2 and
        // flip3.
        foreach (System.Reflection.FieldInfo f in typeof(SoundController).GetFields())
        {
            if (f.FieldType == typeof(AudioClip)) f.SetValue(sc, Clip(f.Name));
            if (f.FieldType == typeof(AudioClip[])) f.SetValue(sc, Enumerable.Range(1, 3).Select(i => Clip(f.Name + i)).ToArray());
        }
        Obj("GameSettings", null, typeof(GameSettings));
        Obj("OrientationController", null, typeof(OrientationController));
        // PlayerStateController exists only in the pyramid scene.
        if (!klondike) Obj("PlayerStateController", null, typeof(PlayerStateController));
        Obj("StatTrackingManager", null, typeof(StatTrackingManager));
        Obj("AdController", null, typeof(AdController));
        Obj("IAPController", null, typeof(IAPController));
        Obj("GameServicesManager", null, typeof(GameServicesManager));
        Obj("LocalNotificationController", null, typeof(LocalNotificationController));
        Obj("UnityAnalyticsController", null, typeof(UnityAnalyticsController));
        Obj("Storm8CrossPromoController", null, typeof(Storm8CrossPromoController));
        Obj("TiltDeviceController", null, typeof(TiltDeviceController));

        CardGameParticles particles = Obj("CardGameParticles", null, typeof(CardGameParticles)).GetComponent<CardGameParticles>();
        // The suit order matches the "SHDC" order that Printer uses for card codes, so index 0 in
        // every particle and material array means spades.
        string[] suits = { "Spade", "Heart", "Diamond", "Club" };
        particles.particleForCard1 = suits.Select(s => Particle(s + "Particle", particles.transform)).ToArray();
        particles.particleForCard2 = suits.Select(s => Particle(s + "Particle2", particles.transform)).ToArray();
        particles.particleOnPile = Particle("PileParticle", particles.transform);
        particles.dragParticleMat = suits.Select(s => Material(s + "Trail")).ToArray();
        particles.ToPileTrailParticleMat = suits.Select(s => Material(s + "GoldTrail")).ToArray();
        particles.TriggerDragParticleDistance = new Vector2(0.01f, 0.02f);
        // Only the trail particle is built while BuildingPrefabs is set, and the flag is cleared
        // straight after so later objects are built normally.
        Engine.BuildingPrefabs = true;
        particles.TrailParticle = Particle("TrailParticle", null);
        Engine.BuildingPrefabs = false;

        Obj("Table", null, typeof(TableScale), typeof(MeshRenderer));
    }

    static ParticleSystem Particle(string name, Transform parent)
    {
        GameObject go = Obj(name, parent, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        // Every particle built here runs for 0.5 seconds.
        go.GetComponent<ParticleSystem>().duration = 0.5f;
        return go.GetComponent<ParticleSystem>();
    }

    static GameObject Holders(string name, Type layoutType, Type logicType, out CardGameLayout layout, out CardGamelogic logic)
    {
        GameObject controller = Obj(name + " Controller", null, layoutType, logicType);
        // The controller is deactivated as soon as it is created, before its fields are set.
        controller.SetActive(false);
        layout = (CardGameLayout)controller.GetComponent(layoutType);
        logic = (CardGamelogic)controller.GetComponent(logicType);
        // The layout and the logic point at each other, so either can be reached from the other.
        layout.cardGameLogic = logic;
        logic.cardGameLayout = layout;
        layout.CardHolder = Obj("CardHolder", controller.transform).transform;
        layout.DeckHolder = Obj("DeckHolder", controller.transform).transform;
        // The drawn holder, card back, empty-deck marker and draw trigger are children of
        // DeckHolder, so they move with the deck.
        layout.DrawnCardHolder = Obj("DrawnCardHolder", layout.DeckHolder).transform;
        logic.cardBack = Obj("CardBack", layout.DeckHolder, typeof(MeshRenderer));
        logic.emptyDeck = Obj("EmptyDeck", layout.DeckHolder);
        logic.emptyDeck.SetActive(false);
        GameObject trigger = Obj("DrawCardTrigger", layout.DeckHolder, typeof(DrawCardTrigger), typeof(BoxCollider));
        // The trigger's box collider gives it a 0.25 by 0.35 area to tap on, and the trigger knows
        // which logic to draw for.
        trigger.GetComponent<BoxCollider>().size = new Vector3(0.25f, 0.35f, 0.01f);
        trigger.GetComponent<DrawCardTrigger>().cardGameLogic = logic;
        GameObject arrows = Obj("TutorialArrows", controller.transform);
        // There are two hint arrows, and both start hidden.
        logic.TutorialArrows = new[] { Obj("Arrow1", arrows.transform, typeof(HintArrowBehaviour)), Obj("Arrow2", arrows.transform, typeof(HintArrowBehaviour)) };
        foreach (GameObject arrow in logic.TutorialArrows) arrow.SetActive(false);
        PyramidTutorialLogic tutorial = logic as PyramidTutorialLogic;
        // Only the tutorial logic is handed the draw trigger.
        if (tutorial != null) tutorial.triggerDrawCardScript = trigger.GetComponent<DrawCardTrigger>();
        return controller;
    }

    static GameObject PyramidController(string name, Type layoutType, Type logicType)
    {
        CardGameLayout layout;
        CardGamelogic logic;
        GameObject controller = Holders(name, layoutType, logicType, out layout, out logic);
        ((ClassicPyramidLayout)layout).TopPile = Obj("TopPile", controller.transform).transform;
        return controller;
    }

    static GameObject KlondikeController()
    {
        CardGameLayout layout;
        CardGamelogic logic;
        GameObject controller = Holders("Klondike", typeof(ClassicSolitaireLayout), typeof(ClassicSolitaireLogic), out layout, out logic);
        ((ClassicSolitaireLayout)layout).TopPile = Enumerable.Range(1, 4).Select(i => Obj("Foundation" + i, controller.transform).transform).ToArray();
        return controller;
    }

    /// <summary>The developer's test objects as they sit in scene 1: a key that changes the UI
    /// state, an ad window opened from TestAdHolder's context menu, the TestScript object with
    /// its card and shadow, and an image cycler.</summary>
    static void DeveloperTools()
    {
        GameObject tools = Obj("Developer Tools", null, typeof(DebugUIAnimation));
        // Pressing H switches the UI state to HOME.
        tools.GetComponent<DebugUIAnimation>().keyChangeUIState = KeyCode.H;
        tools.GetComponent<DebugUIAnimation>().stateToChange = UIState.HOME;
        Animator ads = Ui("TestAdHolder", tools.transform, typeof(Animator), typeof(AdManager), typeof(TestAdHolder)).GetComponent<Animator>();
        foreach (string window in new[] { "Video", "Interstitial" }) ads.AddState(window, window, 1, float.PositiveInfinity);
        TestScript script = Obj("TestScript", tools.transform, typeof(TestScript)).GetComponent<TestScript>();
        // The curve rises from 0 to 1 by 0.3 and falls back to 0 by 0.6.
        script.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1), new Keyframe(0.6f, 0));
        script.opaque = Material("Opaque");
        script.fade = Material("Fade");
        Add<MeshRenderer>(Obj("Card", script.transform)).material = Material("Blank");
        Add<MeshRenderer>(Obj("Shadow", script.transform)).material = Material("Blank");
        CycleThroughImage cycler = Ui("Image Cycler", tools.transform, typeof(CycleThroughImage)).GetComponent<CycleThroughImage>();
        string[] felts = { "Felt Green", "Felt Blue", "Felt Red" };
        cycler.backgroundImage = Enumerable.Range(1, 3).Select(i => Button(cycler.transform, "Image " + i)).ToArray();
        // The three image buttons get the green, blue and red felt sprites in order.
        for (int i = 0; i < felts.Length; i++) Add<Image>(cycler.backgroundImage[i].gameObject).sprite = Sprite(felts[i]);
        cycler.name = Ui("Name", cycler.transform, typeof(Text)).GetComponent<Text>();
    }

    static void Canvases()
    {
        // Each canvas carries its own manager, and Printer finds canvases by their UIManager or
        // UIPromptController.
        Ui("UI Canvas", null, typeof(UIManager));
        Ui("Settings Canvas", null, typeof(SettingUIManager));
        Ui("Tutorial Canvas", null, typeof(TutorialUIManager));
        Ui("Prompt Canvas", null, typeof(UIPromptController));
        GameObject transition = Ui("Transition Screen", null, typeof(Image), typeof(TransitionScreenManager));
        // The transition screen gets three sprites in its spriteImages list.
        Set(transition.GetComponent<TransitionScreenManager>(), "spriteImages", new List<Sprite> { Sprite("Transition1"), Sprite("Transition2"), Sprite("Transition3") });
    }
}
