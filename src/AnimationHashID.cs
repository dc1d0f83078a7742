/*
 * Turns animator parameter names into integer IDs once with Animator.StringToHash and keeps them
 * in static fields, so callers pass an int to Animator calls instead of hashing a string on every
 * call. The static constructor fills every field before any of them is first read. SetupHashID is
 * public and can run again, which just recomputes the same values.
 */
using UnityEngine;

/// <summary>
/// Animation hash identifier.
/// </summary>
public static class AnimationHashID 
{
	/// <summary>
	/// Each field holds the hash of one parameter name in the animator controllers; the ID only
	/// matches if the hashed string is spelled exactly like the parameter.
	/// </summary>
	public static int TriggerClassicMode;
	public static int TriggerStrategyMode;
	public static int TriggerGameExit;
	public static int TriggerGameRestart;
	public static int TriggerExitSubMenu;
	public static int TriggerGameSetting;
	public static int HasSaveData;
	public static int TriggerLeftHandSetting;
	public static int TriggerRightHandSetting;
	public static int TriggerNotificationOn;
	public static int TriggerNotificationOff;
	public static int TriggerSoundOn;
	public static int TriggerSoundOff;
	public static int TriggerBestScore;
	public static int TriggerLandscapeLayout;
	public static int TriggerTabletLandscapeLayout;
	public static int TriggerPortraitLayout;
	public static int TriggerPhoneLandscapeStrategyLayout;
	public static int TapCardTrigger;
	public static int DragCardTrigger;
	public static int ScoreTrigger;
	public static int GodRayTrigger;
	public static int TriggerGameScreenPrompt;
	public static int TriggerGameTutorial;
	public static int TriggerExitAnimation;
	public static int TriggerScaleIn;
	public static int TriggerScaleOut;
	public static int TriggerCalculateBonusPoint;
	public static int TriggerAutoCompletePortrait;
	public static int TriggerAutoCompleteLandscape;
	public static int TriggerAutoCompleteOff;


	/// <summary>
	/// Initializes the <see cref="AnimationHashID"/> class.
	/// </summary>
	static AnimationHashID()
	{
		// Runs once, before the first access to any static member, so callers never need to call
		// setup themselves.
		SetupHashID();
	}


	/// <summary>
	/// Setups the hash identifier.
	/// </summary>
	public static void SetupHashID()
	{
		// The assignments are independent of each other, so their order does not matter. A new
		// parameter needs a field and a line here with its exact name.
		TriggerClassicMode = Animator.StringToHash("TriggerClassicMode");
		TriggerStrategyMode = Animator.StringToHash("TriggerStrategyMode");
		// The field name and the hashed string differ here and on the next line, so the animator
		// parameters must be named GameExit and GameRestart, without the Trigger prefix.
		TriggerGameExit = Animator.StringToHash("GameExit");
		TriggerGameRestart = Animator.StringToHash("GameRestart");
		TriggerExitSubMenu = Animator.StringToHash("TriggerExitSubMenu");
		TriggerGameSetting = Animator.StringToHash("TriggerGameSetting");
		HasSaveData = Animator.StringToHash("HasSaveData");
		TriggerLeftHandSetting = Animator.StringToHash("TriggerLeftHandSetting");
		TriggerRightHandSetting = Animator.StringToHash("TriggerRightHandSetting");
		TriggerNotificationOn = Animator.StringToHash("TriggerNotificationOn");
		TriggerNotificationOff = Animator.StringToHash("TriggerNotificationOff");
		TriggerSoundOn = Animator.StringToHash("TriggerSoundOn");
		TriggerSoundOff = Animator.StringToHash("TriggerSoundOff");
		TriggerBestScore = Animator.StringToHash("TriggerBestScore");
		TapCardTrigger = Animator.StringToHash("TapCardTrigger");
		DragCardTrigger = Animator.StringToHash("DragCardTrigger");
		ScoreTrigger = Animator.StringToHash("ScoreTrigger");
		GodRayTrigger = Animator.StringToHash("GodRayTrigger");
		TriggerLandscapeLayout = Animator.StringToHash("TriggerLandscapeLayout");
		TriggerTabletLandscapeLayout = Animator.StringToHash("TriggerTabletLandscapeLayout");
		TriggerPortraitLayout = Animator.StringToHash("TriggerPortraitLayout");
		TriggerPhoneLandscapeStrategyLayout = Animator.StringToHash("TriggerPhoneLandscapeStrategyLayout");
		TriggerGameScreenPrompt = Animator.StringToHash("TriggerGameScreenPrompt");
		TriggerGameTutorial = Animator.StringToHash("TriggerGameTutorial");
		TriggerExitAnimation = Animator.StringToHash("TriggerExitAnimation");
		TriggerScaleIn = Animator.StringToHash("TriggerScaleIn");
		TriggerScaleOut = Animator.StringToHash("TriggerScaleOut");
		TriggerCalculateBonusPoint = Animator.StringToHash("TriggerCalculateBonusPoint");
		TriggerAutoCompletePortrait = Animator.StringToHash("TriggerAutoCompletePortrait");
		TriggerAutoCompleteLandscape = Animator.StringToHash("TriggerAutoCompleteLandscape");
		TriggerAutoCompleteOff = Animator.StringToHash("TriggerAutoCompleteOff");
	}

}
