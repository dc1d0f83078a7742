// The prefabs the game loads through Resources, built in code as the host's stand-in for the
// project's assets: the 52 cards, every UI panel named in PyramidUIPrefabs,
// PyramidSettingUIPrefabs and PyramidTutorialUIPrefabs, and the prompts. A panel holds the
// game's components and the buttons and texts they use; its animator ends its states in the
// game's StateMachineBehaviours, as the controller assets did. Art is blank.
using System;
using System.Collections.Generic;
using CardGameFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds every prefab in one pass from GameHost.Start, before any scene is registered; each
/// builder registers its roots with Engine.RegisterResource as it goes, and wires serialized fields
/// directly instead of through assets.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Seconds that each UI animator state plays before its exit behaviours run; the few states
    /// with other lengths pass their own.
    /// </summary>
    const float StateLength = 0.3f;

    public static void Register(bool klondike)
    {
        // The flag stays raised for the whole build and is lowered in `finally`, so it is false
        // again even if a builder throws.
        Engine.BuildingPrefabs = true;
        try
        {
            // Four suits times values 1 to 13 give 52 prefabs, each keyed as "NewCards/" plus the
            // card's asset name; Klondike cards get the plain CardBehaviour, pyramid cards
            // PyramidCardBehaviour.
            foreach (CardType suit in new[] { CardType.Spades, CardType.Heart, CardType.Diamond, CardType.Club })
                for (int value = 1; value <= 13; value++)
                {
                    string asset = new Card(suit, value).GetCardAsset();
                    Engine.RegisterResource("NewCards/" + asset, CardPrefab(asset, klondike ? typeof(CardBehaviour) : typeof(PyramidCardBehaviour)));
                }
            // The panel groups are independent of each other; each only adds resources, so their
            // order changes nothing but the order of registration.
            MainPanels(klondike);
            SettingPanels();
            TutorialPanels();
            Prompts();
        }
        finally { Engine.BuildingPrefabs = false; }
    }

    /// <summary>
    /// A card is a root carrying the behaviour, an Animator and a collider, with a Back and a Face
    /// child; the Face holds the three parallax parts, each tagged with its CardParallax component
    /// type.
    /// </summary>
    static GameObject CardPrefab(string name, Type behaviour)
    {
        GameObject card = Obj(name, null, behaviour, typeof(Animator), typeof(BoxCollider));
        // The collider is a thin box of 0.25 by 0.35 world units, matching the card's face.
        card.GetComponent<BoxCollider>().size = new Vector3(0.25f, 0.35f, 0.01f);
        Add<MeshRenderer>(Obj("Back", card.transform)).material = Material("CardBack");
        GameObject face = Obj("Face", card.transform, typeof(MeshRenderer));
        // The face material carries the card's asset name, so every card's face material has a
        // distinct name.
        face.GetComponent<MeshRenderer>().material = Material(name);
        Obj("LargeSuit", face.transform, typeof(CardParallax)).GetComponent<CardParallax>().myType = CardParallax.CardComponentType.LargeSuit;
        Obj("SmallSuit", face.transform, typeof(CardParallax)).GetComponent<CardParallax>().myType = CardParallax.CardComponentType.SmallSuit;
        Obj("Number", face.transform, typeof(CardParallax)).GetComponent<CardParallax>().myType = CardParallax.CardComponentType.CardNumber;
        Animator animator = card.GetComponent<Animator>();
        // A rejected tap or drag plays its 0.4-second state on the matching trigger, and the
        // card's own finishing behaviour runs when it ends.
        animator.AddState("InvalidTap", "TapCardTrigger", null, 0.4f, new OnFinishInvalidMoveOnTap());
        animator.AddState("InvalidDrag", "DragCardTrigger", null, 0.4f, new OnFinishInvalidMoveOnDrag());
        // GetComponent yields null on Klondike cards, which carry plain CardBehaviour, so the glow
        // and active/inactive materials are set only on pyramid cards.
        PyramidCardBehaviour pyramid = card.GetComponent<PyramidCardBehaviour>();
        if (pyramid != null)
        {
            pyramid.GlowObject = Obj("Glow", card.transform);
            pyramid.GlowObject.SetActive(false);
            pyramid.activeMat = Material("CardBackActive");
            pyramid.inactiveMat = Material("CardBackInactive");
            // Face materials add a suffix to the card's name, giving "Active" and "Inactive"
            // variants per card; the back variants are shared names.
            pyramid.activeFaceMat = Material(name + "Active");
            pyramid.inactiveFaceMat = Material(name + "Inactive");
        }
        return card;
    }

    /// <summary>A UI element: UIElementBehaviour and an animator whose GameExit ends in
    /// DestroyObjectOnExitAnimation. UI animates in unscaled time, so the menu overlay still
    /// runs while the game has stopped time.</summary>
    static GameObject Panel(string name, string path = null)
    {
        // Panels are roots without a parent; Ui adds the RectTransform that UI elements need.
        GameObject panel = Ui(name, null, typeof(UIElementBehaviour), typeof(Animator));
        panel.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
        // Every panel starts with this default exit on GameExit that destroys it; panels whose
        // exit must also change state clear the list and add their own.
        panel.GetComponent<Animator>().AddState("Exit", "GameExit", null, StateLength, new DestroyObjectOnExitAnimation());
        // Registered under the given resource path when one is passed, otherwise under the panel's
        // name.
        Engine.RegisterResource(path ?? name, panel);
        return panel;
    }

    /// <summary>
    /// Makes the exit behaviour that switches the UI state; `settings` true sets
    /// ChangeSettingUIState, as the settings states use.
    /// </summary>
    static OnExitChangeState To(UIState state, bool settings = false) { return new OnExitChangeState { state = state, ChangeSettingUIState = settings }; }

    static void MainPanels(bool klondike)
    {
        Panel("DarkBackground");

        GameObject loading = Panel("LoadingImage");
        Add<LoadingImageBehaviour>(loading);
        Animator loadingAnimator = loading.GetComponent<Animator>();
        // Both states answer HasSaveData and differ by the value 0 or 1 passed with it: one leads
        // to the ad-before-game state, the other to the tutorial.
        loadingAnimator.AddState("Resume", "HasSaveData", 0, 1f, To(UIState.SHOW_AD_BEFORE_GAME_SCREEN));
        loadingAnimator.AddState("Loaded", "HasSaveData", 1, 1f, new GoToTutorialOnExit());

        HomeScreen();
        GameScreen(klondike);

        GameObject outOfMove = Panel("OutOfMoveNotif");
        OutOfMovePanelBehaviour notice = Add<OutOfMovePanelBehaviour>(outOfMove);
        // The panel's behaviour gets a child as its out-of-moves UI, which holds the message and
        // the OK button.
        notice.OutOfMoveUI = Ui("Out Of Moves", outOfMove.transform);
        Text(notice.OutOfMoveUI.transform, "Message", "No more moves!");
        notice.OkButton = Button(notice.OutOfMoveUI.transform, "OK");

        GameObject video = Panel("RewardedVideoPanel");
        RewardedVideoPanel offer = Add<RewardedVideoPanel>(video);
        offer.animator = video.GetComponent<Animator>();
        offer.blockRaycast = Add<CanvasGroup>(video);
        Text(video.transform, "Message", "Watch a video for more?");
        offer.okButton = Button(video.transform, "Watch");
        offer.cancelButton = Button(video.transform, "Cancel");
        // Its own code only closes the panel; the purchase is the button's OnClickRemoveAds, as on HOME.
        offer.removeAdsButton = Ui("Remove Ads", video.transform, typeof(Button), typeof(OnClickRemoveAds)).GetComponent<Button>();
        // The remove-ads button is handed the panel's own animator, the one the panel's behaviour
        // uses.
        offer.removeAdsButton.GetComponent<OnClickRemoveAds>().animator = offer.animator;

        GameObject notReady = Panel("RewardedVideoNotReadyPanel");
        RewardedVideoNotReadyPanel notReadyPanel = Add<RewardedVideoNotReadyPanel>(notReady);
        notReadyPanel.animator = notReady.GetComponent<Animator>();
        notReadyPanel.blockRaycast = Add<CanvasGroup>(notReady);
        Text(notReady.transform, "Message", "No video is ready. Try again later.");
        notReadyPanel.OkButton = Button(notReady.transform, "OK");

        GameObject overlay = Panel("Panel-Home Menu Overlay");
        ButtonManager overlayButtons = Add<ButtonManager>(overlay);
        Button(overlay.transform, "Home", overlayButtons.OnClickReturnHome);
        Button(overlay.transform, "Restart", overlayButtons.OnClickRestartGame);
        Button(overlay.transform, "Settings", overlayButtons.OnClickGoToSettings);
        Button(overlay.transform, "Close", overlayButtons.OnClickExitOverlayMenu);
        Animator overlayAnimator = overlay.GetComponent<Animator>();
        // Clearing drops Panel's default exit so GameExit can first switch to HOME and then
        // destroy; without this two states would share the trigger.
        overlayAnimator.states.Clear();
        overlayAnimator.AddState("ExitHome", "GameExit", null, StateLength, To(UIState.HOME), new DestroyObjectOnExitAnimation());
        overlayAnimator.AddState("Restart", "GameRestart", null, StateLength, To(UIState.GAME), new DestroyObjectOnExitAnimation());
        overlayAnimator.AddState("Close", "TriggerExitSubMenu", null, StateLength, To(UIState.GAME), new DestroyObjectOnExitAnimation());
        // Opening settings leaves the overlay in place, since this state has no destroy behaviour;
        // it only changes the setting UI state.
        overlayAnimator.AddState("Settings", "TriggerGameSetting", null, StateLength, To(UIState.SETTINGS, true));

        GameObject win = EndPanel("Panel-Game Win");
        PanelGameWinBehaviour points = Add<PanelGameWinBehaviour>(win);
        points.animator = win.GetComponent<Animator>();
        points.ScoreUI = Text(win.transform, "Score");
        points.MovesUI = Text(win.transform, "Moves");
        points.TimerUI = Text(win.transform, "Time");
        points.BonusFromMoveUI = Text(win.transform, "Move Bonus");
        points.BonusFromTimeUI = Text(win.transform, "Time Bonus");
        // Show has no trigger and, when it ends, sends ShowPoints to the panel; Bonus follows Show
        // on TriggerCalculateBonusPoint and sends AddBonusPoints.
        points.animator.AddState("Show", null, null, 0.5f, new AnimationEvent { method = "ShowPoints" });
        points.animator.AddState("Bonus", "TriggerCalculateBonusPoint", null, 0.5f, new AnimationEvent { method = "AddBonusPoints" }).from = "Show";
        EndPanel("Panel-Game Lose");

        GameObject rating = Panel("AppRatingPanel");
        AppRating rate = Add<AppRating>(rating);
        Text(rating.transform, "Message", "Enjoying the game? Rate it!");
        rate.YesButton = Button(rating.transform, "Yes");
        rate.NoButton = Button(rating.transform, "No");
        rate.LaterButton = Button(rating.transform, "Later");

        GameObject best = Panel("Panel-Achievements");
        // One button per LeaderboardType value, named by the enum value; the leaderboards panel
        // below repeats the same set.
        foreach (GameServicesManager.LeaderboardType board in Enum.GetValues(typeof(GameServicesManager.LeaderboardType)))
            Add<OnClickShowLeaderboardUI>(Ui(board.ToString(), best.transform, typeof(Button))).leaderboardType = board;
        Ui("Achievements", best.transform, typeof(Button), typeof(OnClickShowAchievementUI));
        // Back from achievements returns to HOME, while the leaderboards panel returns to
        // BEST_SCORE.
        Back(best.transform, UIState.HOME);
        GameObject boards = Panel("Panel-LeaderBoards");
        foreach (GameServicesManager.LeaderboardType board in Enum.GetValues(typeof(GameServicesManager.LeaderboardType)))
            Add<OnClickShowLeaderboardUI>(Ui(board.ToString(), boards.transform, typeof(Button))).leaderboardType = board;
        Back(boards.transform, UIState.BEST_SCORE);

        GameObject info = Panel("Panel-Info");
        Text(info.transform, "About", "Pyramid Solitaire: pair cards that add up to 13. A king goes alone.");
        Back(info.transform, UIState.HOME);

        GameObject prompt = Panel("Panel-Home Screen Tutorial");
        ButtonManager promptButtons = Add<ButtonManager>(prompt);
        Text(prompt.transform, "Message", "Would you like to play the tutorial?");
        Button(prompt.transform, "Yes", promptButtons.OnClickTutorialButton);
        // Renamed to "No" so the button can be reached by that name; GameHost's click matches
        // names without regard to case.
        Back(prompt.transform, UIState.HOME).name = "No";
        prompt.GetComponent<Animator>().AddState("Tutorial", "TriggerGameTutorial", null, StateLength, To(UIState.GAME_TUTORIAL));
    }

    /// <summary>
    /// A button named "Back" whose ChangeGameStateOnClick moves to the given state; callers rename
    /// it when it needs another label.
    /// </summary>
    static GameObject Back(Transform parent, UIState state)
    {
        GameObject back = Ui("Back", parent, typeof(Button), typeof(ChangeGameStateOnClick));
        back.GetComponent<ChangeGameStateOnClick>().newState = state;
        return back;
    }

    static GameObject EndPanel(string name)
    {
        GameObject panel = Panel(name);
        ButtonManager buttons = Add<ButtonManager>(panel);
        Button(panel.transform, "Home", buttons.OnClickReturnHome);
        Button(panel.transform, "New Game", buttons.OnClickRestartGame);
        Animator animator = panel.GetComponent<Animator>();
        // Cleared for the same reason as the overlay: its exits must change state before
        // destroying the panel.
        animator.states.Clear();
        animator.AddState("ExitHome", "GameExit", null, StateLength, To(UIState.HOME), new DestroyObjectOnExitAnimation());
        animator.AddState("Restart", "GameRestart", null, StateLength, To(UIState.GAME), new DestroyObjectOnExitAnimation());
        return panel;
    }

    static void HomeScreen()
    {
        GameObject home = Panel("Panel-Home Screen");
        ButtonManager buttons = Add<ButtonManager>(home);
        // The Classic button gets a Sheen child carrying an image and ButtonEffects.
        Ui("Sheen", Button(home.transform, "Classic", buttons.OnClickClassicMode).transform, typeof(Image), typeof(ButtonEffects));
        Button(home.transform, "Strategy", buttons.OnClickStrategyMode);
        Button(home.transform, "Settings", buttons.OnClickGoToSettings);
        Button(home.transform, "Best Score", buttons.OnClickBestScore);
        Button(home.transform, "Tutorial", buttons.OnClickTutorialButton);
        Button(home.transform, "Terms", buttons.OpenTermServiceLink);
        Button(home.transform, "Restore", buttons.OnRestoreIAPButtonPress);
        // The Info button reuses Back's wiring, going to GAME_INFO instead of back.
        Back(home.transform, UIState.GAME_INFO).name = "Info";
        // The home screen's remove-ads button also carries DisableObjectIfPremium and plays its
        // effects through the home panel's animator.
        GameObject removeAds = Ui("Remove Ads", home.transform, typeof(Button), typeof(OnClickRemoveAds), typeof(DisableObjectIfPremium));
        removeAds.GetComponent<OnClickRemoveAds>().animator = home.GetComponent<Animator>();
        MainMenuXPBehaviour xp = Add<MainMenuXPBehaviour>(home);
        // The cross-promotion parts hang on the home panel: two card buttons and a menu holding
        // the image, app name and get button.
        xp.LeftCardButton = Ui("Left Card", home.transform);
        xp.RightCardButton = Ui("Right Card", home.transform);
        xp.xpMenu = Ui("Cross Promotion", home.transform);
        xp.image = Ui("Promo Image", xp.xpMenu.transform, typeof(Image), typeof(CanvasGroup)).GetComponent<Image>();
        xp.xpAppName = Text(xp.xpMenu.transform, "App Name");
        xp.xpAppButton = Button(xp.xpMenu.transform, "Get App");
        Animator animator = home.GetComponent<Animator>();
        animator.AddState("Classic", "TriggerClassicMode", null, StateLength, To(UIState.SHOW_AD_BEFORE_GAME_SCREEN));
        animator.AddState("Strategy", "TriggerStrategyMode", null, StateLength, To(UIState.SHOW_AD_BEFORE_GAME_SCREEN));
        animator.AddState("Tutorial", "TriggerGameTutorial", null, StateLength, To(UIState.GAME_TUTORIAL));
        animator.AddState("BestScore", "TriggerBestScore", null, StateLength, To(UIState.BEST_SCORE));
        animator.AddState("Settings", "TriggerGameSetting", null, StateLength, To(UIState.SETTINGS, true));
        // The home screen's offline prompt plays for 1.5 seconds and prints its message when it
        // begins.
        animator.AddState("OfflinePrompt", "TriggerGameScreenPrompt", null, 1.5f, new PromptAnimation { text = "Please check your internet connection" });
    }

    static void GameScreen(bool klondike)
    {
        GameObject game = Panel("Panel-Game Screen");
        Animator animator = game.GetComponent<Animator>();
        // The offline prompt: the trigger shows it, its OK sets the trigger again to hide it.
        GameObject offline = Ui("Offline Prompt", game.transform);
        // The prompt's OK calls the game panel's own ButtonManager, added on this line.
        Text(offline.transform, "Message", "No internet connection.");
        Button(offline.transform, "OK", Add<ButtonManager>(game).TurnOffGameScreenPrompt);
        // The prompt starts hidden; the states below show or hide it by its child name "Offline
        // Prompt".
        offline.SetActive(false);
        animator.AddState("OfflinePrompt", "TriggerGameScreenPrompt", null, StateLength, new ShowChild { child = "Offline Prompt", show = true });
        // Both states answer the same trigger; the hiding state only follows the showing one, so
        // the trigger toggles the prompt.
        animator.AddState("OfflinePromptOff", "TriggerGameScreenPrompt", null, StateLength, new ShowChild { child = "Offline Prompt", show = false }).from = "OfflinePrompt";
        // Four layout states with triggers such as "TriggerPortraitLayout"; they carry no
        // behaviours.
        foreach (string layout in new[] { "Portrait", "Landscape", "PhoneLandscapeStrategy", "TabletLandscape" })
            animator.AddState(layout + "Layout", "Trigger" + layout + "Layout", null, StateLength);
        Add<ChangeUIAnimationOnOrientationChange>(game);
        if (!klondike)
        {
            // The pyramid's tip; the Klondike table has none.
            OnChangeUIStateBehaviour perState = Add<OnChangeUIStateBehaviour>(game);
            perState.gameObjects = new[] { Text(game.transform, "Tip", "Pair two cards that add up to 13.").gameObject };
            // The tip is shown only in these two UI states.
            perState.activeGameState = new List<UIState> { UIState.SHOW_AD_BEFORE_GAME_SCREEN, UIState.GAME };
        }
        StatUI stats = Add<StatUI>(game);
        stats.score = Text(game.transform, "Score");
        stats.moves = Text(game.transform, "Moves");
        stats.time = Text(game.transform, "Time");

        UndoController undo = Add<UndoController>(game);
        undo.UndoButtons = new[] { Button(game.transform, "Undo") };
        // The count text sits in a badge under the first undo button; hints below follow the same
        // pattern.
        undo.UndoCountText = new[] { Text(Ui("Undo Badge", undo.UndoButtons[0].transform).transform, "Undos") };
        // Undo, hint, auto-complete and flying score all play their animations on the game panel's
        // one animator.
        undo.animation = animator;

        HintController hint = Add<HintController>(game);
        hint.hintButtonRoot = Ui("Hint Buttons", game.transform);
        hint.HintButtons = new[] { Button(hint.hintButtonRoot.transform, "Hint") };
        hint.hintCountText = new[] { Text(Ui("Hint Badge", hint.HintButtons[0].transform).transform, "Hints") };
        hint.animation = animator;

        AutoCompleteController auto = Add<AutoCompleteController>(game);
        auto.AutoCompleteButton = Button(game.transform, "Autocomplete");
        // The button starts hidden; the three states below find it by the name "Autocomplete",
        // which must match the button's name.
        auto.AutoCompleteButton.gameObject.SetActive(false);
        auto.animator = animator;
        animator.AddState("AutoCompletePortrait", "TriggerAutoCompletePortrait", null, StateLength, new ShowChild { child = "Autocomplete", show = true });
        animator.AddState("AutoCompleteLandscape", "TriggerAutoCompleteLandscape", null, StateLength, new ShowChild { child = "Autocomplete", show = true });
        animator.AddState("AutoCompleteOff", "TriggerAutoCompleteOff", null, StateLength, new ShowChild { child = "Autocomplete", show = false });

        FlyingScore flying = Add<FlyingScore>(game);
        flying.text = Text(game.transform, "Flying Score");
        // The flying score moves toward the score text's transform.
        flying.ScorePoint = stats.score.transform;
        flying.animator = animator;

        // The menu button opens HOME_OVERLAY and plays a button sound.
        GameObject menu = Ui("Menu", game.transform, typeof(Button), typeof(ChangeGameStateOnClick), typeof(PlaySoundOnClick));
        menu.GetComponent<ChangeGameStateOnClick>().newState = UIState.HOME_OVERLAY;
        menu.GetComponent<PlaySoundOnClick>().audioClip = Clip("ButtonTap");
    }

    static void SettingPanels()
    {
        GameObject settings = Panel("Panel-Settings");
        settings.GetComponent<Animator>().states.Clear();
        // Closing settings returns to whatever UI state came before, then destroys the panel.
        settings.GetComponent<Animator>().AddState("Exit", "GameExit", null, StateLength, new OnExitChangeToPreviousUIState(), new DestroyObjectOnExitAnimation());
        // The settings panel is scaled to 0.75 in landscape.
        Add<ScaleUIOnOrientationChange>(settings).ScaleOnLandScape = 0.75f;
        GameSettingsPanel panel = Add<GameSettingsPanel>(settings);
        // Each Toggle call fills the panel's on and off objects through its out parameters.
        panel.handSettingToggle = Toggle(settings.transform, "Right Hand", out panel.RightHandOnUI, out panel.RightHandOffUI);
        panel.SoundSettingToggle = Toggle(settings.transform, "Sound", out panel.SoundSettingOnUI, out panel.SoundSettingOffUI);
        panel.NotificationSettingToggle = Toggle(settings.transform, "Notifications", out panel.NotificationOnUI, out panel.NotificationOffUI);
        ButtonManager buttons = Add<ButtonManager>(settings);
        Button(settings.transform, "Restore", buttons.OnRestoreIAPButtonPress);
        Button(settings.transform, "Terms", buttons.OpenTermServiceLink);
        GameObject close = Ui("Close", settings.transform, typeof(Button), typeof(ChangeGameStateOnClick));
        // With ChangeSettingUI set and NONE as the state, the Close button closes the settings
        // layer.
        close.GetComponent<ChangeGameStateOnClick>().ChangeSettingUI = true;
        close.GetComponent<ChangeGameStateOnClick>().newState = UIState.NONE;

        GameObject restore = Panel("RestorePurchaseConfirmationUI");
        RestorePurchaseConfirmationUI confirmation = Add<RestorePurchaseConfirmationUI>(restore);
        confirmation.confirmationUI = Ui("Restore Result", restore.transform);
        confirmation.message = Text(confirmation.confirmationUI.transform, "Message");
        confirmation.okButton = Button(confirmation.confirmationUI.transform, "OK");
    }

    /// <summary>
    /// A toggle that starts on, with children named after it plus " On" and " Off", e.g. "Sound On"
    /// and "Sound Off".
    /// </summary>
    static Toggle Toggle(Transform parent, string name, out GameObject onUI, out GameObject offUI)
    {
        Toggle toggle = Ui(name, parent, typeof(Toggle)).GetComponent<Toggle>();
        toggle.isOn = true;
        onUI = Ui(name + " On", toggle.transform);
        offUI = Ui(name + " Off", toggle.transform);
        return toggle;
    }

    /// <summary>The tutorial's game screen (its hint buttons, shown by the tutorial in free play),
    /// its win panel and the overlays of the steps. A step's Close plays the overlay's exit,
    /// which ends in OnExitChangeTutorialState to NONE: the hint goes, the arrows and the step's
    /// cards stay. The draw step has no Close: only its own state lets a draw move the tutorial
    /// on. The finish overlay's OK goes to END_TUTORIAL.</summary>
    static void TutorialPanels()
    {
        GameObject game = Panel("Panel-Game Screen Tutorial");
        // The tutorial screen's offline prompt has a 1.5-second state with no behaviour.
        game.GetComponent<Animator>().AddState("OfflinePrompt", "TriggerGameScreenPrompt", null, 1.5f);
        HintController hint = Add<HintController>(game);
        hint.hintButtonRoot = Ui("Hint Buttons", game.transform);
        hint.HintButtons = new[] { Button(hint.hintButtonRoot.transform, "Hint") };
        hint.hintCountText = new[] { Text(Ui("Hint Badge", hint.HintButtons[0].transform).transform, "Hints") };
        hint.animation = game.GetComponent<Animator>();
        GameObject win = Panel("Panel-Game Win Tutorial");
        Text(win.transform, "Message", "You finished the tutorial!");
        // The tutorial win panel's Play button reuses Back's wiring to go to GAME.
        Back(win.transform, UIState.GAME).name = "Play";
        // A card flies in with a gold trail: its animation calls TriggerSoundOnMove.PlaySound,
        // and TriggerParticleOnMove trails it until the landed state.
        GameObject flying = Ui("Flying Card", win.transform, typeof(Animator), typeof(TriggerSoundOnMove), typeof(TriggerParticleOnMove));
        Animator fly = flying.GetComponent<Animator>();
        // Fly has no trigger, lasts 0.6 seconds, sends PlaySound when it ends, and is followed by
        // Landed.
        fly.AddState("Fly", null, null, 0.6f, new AnimationEvent { method = "PlaySound" }).next = "Landed";
        // Landed has infinite length, so the card stays in it once landed; the particle behaviour
        // below watches that state by name.
        fly.AddState("Landed", "Landed", null, float.PositiveInfinity);
        flying.GetComponent<TriggerParticleOnMove>().animator = fly;
        flying.GetComponent<TriggerParticleOnMove>().StateName = "Landed";
        // Only the match and king steps get a Close button.
        Overlay("Tutorial-Match-2-Cards", "Tap two cards that add up to 13.", true);
        Overlay("Tutorial-Select-King", "A king is 13 on its own: tap it.", true);
        Overlay("Tutorial-Draw-Card", "No match left: tap the stock to draw a card.", false);
        GameObject finish = Overlay("Tutorial-Finish-Game", "Well done! Now clear the pyramid on your own.", false);
        // The finish overlay's own OK button moves the tutorial state to END_TUTORIAL.
        Ui("OK", finish.transform, typeof(Button), typeof(OnClickChangeTutorialState)).GetComponent<OnClickChangeTutorialState>().newState = UIState.END_TUTORIAL;
    }

    /// <summary>
    /// Builds a tutorial step overlay with its message; when `close` is false it returns before the
    /// UIPanel and Close are added.
    /// </summary>
    static GameObject Overlay(string name, string message, bool close)
    {
        GameObject overlay = Panel(name);
        Text(overlay.transform, "Message", message);
        if (!close) return overlay;
        Add<UIPanel>(overlay);
        // Close triggers the exit through the overlay's UIPanel; its state on TriggerExitAnimation
        // then sets the tutorial state to NONE.
        Ui("Close", overlay.transform, typeof(Button), typeof(OnClickTriggerExitAnimation)).GetComponent<OnClickTriggerExitAnimation>().myPanel = overlay.GetComponent<UIPanel>();
        overlay.GetComponent<Animator>().AddState("Close", "TriggerExitAnimation", null, StateLength, new OnExitChangeTutorialState { state = UIState.NONE });
        return overlay;
    }

    static void Prompts()
    {
        // Four prompt prefabs, each registered as "PromptPrefabs/" plus its name; they are not
        // built through Panel, so they have no GameExit state.
        foreach (string name in new[] { "UpdateNoXPrompt", "UpdatePrompt", "MotDPrompt", "OneButtonPrompt" })
        {
            GameObject prompt = Ui(name, null, typeof(UIPromptBehaviour), typeof(Animator));
            UIPromptBehaviour behaviour = prompt.GetComponent<UIPromptBehaviour>();
            behaviour.animator = prompt.GetComponent<Animator>();
            // A prompt's exit plays on TriggerPromptAnimation and ends in OnExitPromptAnimation.
            behaviour.animator.AddState("Exit", "TriggerPromptAnimation", null, StateLength, new OnExitPromptAnimation());
            behaviour.textUI = Text(prompt.transform, "Message");
            // OneButtonPrompt and UpdateNoXPrompt get one button; UpdatePrompt and MotDPrompt get
            // two.
            int count = name == "OneButtonPrompt" || name == "UpdateNoXPrompt" ? 1 : 2;
            behaviour.buttons = new Button[count];
            for (int i = 0; i < count; i++)
            {
                // A single button is "OK"; with two, the first is "OK" and the second "Open".
                behaviour.buttons[i] = Button(prompt.transform, count == 1 ? "OK" : i == 0 ? "OK" : "Open");
                if (name == "MotDPrompt" && i == 1)
                {
                    // Only MotDPrompt's second button carries an image child.
                    Ui("Image", behaviour.buttons[i].transform, typeof(Image));
                    behaviour.buttons[i].gameObject.SetActive(false); // shown once its image has loaded
                }
            }
            // Every prompt but UpdateNoXPrompt gets a Close button.
            if (name != "UpdateNoXPrompt") behaviour.closeButton = Button(prompt.transform, "Close");
            Engine.RegisterResource("PromptPrefabs/" + name, prompt);
        }
    }
}
