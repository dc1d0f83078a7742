/*
 * Plays the game's sound effects through two audio sources and answers game and UI events with
 * timed clips. Awake stores the instance and subscribes to the deal-finished, UI-state and
 * sound-setting events. Every clip goes through PlaySound or the delayed coroutine, and both do
 * nothing while sound is off. ClampSoundToPlay is turned on when the UI enters GAME and off when
 * dealing finishes. It decides whether draw sounds are thinned out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour {
  public AudioSource     audioSource;
  public AudioSource     mainSource;
  public static SoundController Instance;
  public AudioClip[]             drawCardSound;
  public AudioClip               tapCardSound;
  public AudioClip               invalidMoveSound;
  public AudioClip               validMoveSound;
  public AudioClip               landingOnPileSound;
  public AudioClip               unselectCardSound;
  public AudioClip               cardMatchSound;
  public AudioClip               buttonForwardSound;
  public AudioClip               buttonBackSound;
  public AudioClip               hintSound;
  public AudioClip               undoSound;
  public AudioClip               homeScreenSound;
  public AudioClip[]             WinSoundSequence;
  public AudioClip               soundOnSelectingGameMode;
  public AudioClip               gameStartSound;
  public AudioClip               UISettingTapSound;
  public AudioClip               bestScoreSound;
  public AudioClip               tapBlockCardSound;
  public AudioClip               outOfMoveButtonPressSound;

  /// <summary>
  /// index cycles through drawCardSound in turn. increasement counts the draw sounds played since
  /// the last one that was skipped.
  /// </summary>
  private int index = 0;
  private int increasement;
  private bool  SoundOn   = true;
  private bool firstRun = true;
  public bool ClampSoundToPlay = true;
  private int triggerValue = 3;
    private void Awake() {
    Instance = this;
    CardGameFramework.CardGamelogic.FinishDealCardsEvent += CardGamelogic_FinishDealCardsEvent;
    UIManager.OnChangeUIStateEvent += UIManager_OnChangeUIStateEvent;
    GameSettings.OnSoundSettingChange += GameSettings_OnSoundSettingChange;
    // Copies the current setting once. Later changes arrive through the subscribed event.
    SoundOn = GameSettings.SoundOn;
  }

  private void GameSettings_OnSoundSettingChange(bool isOn) {
    SoundOn = isOn;
  }

  private void CardGamelogic_FinishDealCardsEvent(CardGameFramework.CardGamelogic obj) {
    ClampSoundToPlay = false;
    PlaySoundWithDelay(audioSource, gameStartSound, 0.35f, 0.3f);
  }

  void UIManager_OnChangeUIStateEvent(UIState newState)
  {
    if (newState == UIState.GAME_WIN)
    {
      // Needs at least two clips in WinSoundSequence. Both clips are queued at once, so the second
      // starts 1.5 seconds after the state change, not after the first clip ends.
      PlaySoundWithDelay(mainSource, WinSoundSequence[0], 0.4f, 0.05f);
      PlaySoundWithDelay(mainSource, WinSoundSequence[1], 1.5f, 0.1f);
    }
    else if (newState == UIState.HOME || newState == UIState.TUTORIAL_PROMPT)
    {
      // Because of firstRun, the home sound plays only on the first arrival at home or at the
      // tutorial prompt.
      if (firstRun)
      {
        firstRun = false;
        PlaySoundWithDelay(mainSource, homeScreenSound, 0.6f, 0.1f);
      }
    }
    else if (newState == UIState.BEST_SCORE)
    {
      PlaySoundWithDelay(mainSource, bestScoreSound, 0.3f, 1);
    }
    else if (newState == UIState.GAME)
    {
      ClampSoundToPlay = true;
    }
  }

  public IEnumerator PlaySoundWithDelayCoroutine(AudioSource source,AudioClip clip,float second,float volume=0.1f, System.Action callback=null)
  {
    // Sound is checked only before the delay, so turning it off during the wait does not stop the
    // clip. When sound is off, the callback is not called either.
    if (!SoundOn)
    {
      yield break;
    }
    yield return new WaitForSeconds(second);
    // Setting the volume on the shared source also changes any clip still playing on that source.
    source.volume = volume;
    source.PlayOneShot(clip);
    // Waits until the source is silent, and that includes other clips started on it, before the
    // callback runs.
    yield return new WaitUntil(() => !source.isPlaying);
    if (callback != null)
    {
      Debug.Log("Call callback");
      callback();
    }
  }

  public void PlaySound(AudioClip soundClip, float volume = 0.1f)
  {
    if(!SoundOn) return;
    audioSource.volume = volume;
    audioSource.PlayOneShot(soundClip);
  }

  public void PlaySoundOnSelectingGameMode()
  {
    Instance.PlaySoundWithDelay(Instance.mainSource, Instance.soundOnSelectingGameMode, 0.15f, 0.1f );
  }
  public void PlayDrawOneCardSound(float volume)
  {
    // With clamping on, three calls play and the fourth is skipped and resets the count.
    // increasement goes 1, 2, 3, and then the next call returns silently.
    if (ClampSoundToPlay && increasement >= triggerValue)
    {
      increasement = 0;
      return;
    }

    increasement++;
    // index moves forward before the clip plays, so the first clip played is drawCardSound[1] when
    // there are two or more clips.
    index++;
    if (index >= drawCardSound.Length)
    {
      index = 0;
    }
    PlaySound(drawCardSound[index], volume);
  }
  
  public void PlayTapCardSound()
  {
    PlaySound(tapCardSound, 0.1f);
  }
  
  public void PlayInvalidMoveSound()
  {
    PlaySound(invalidMoveSound, 0.1f);
  }
  
  public void PlayValidMoveSound()
  {
    PlaySound(validMoveSound, 0.1f);
  }
  
  public void PlayUnselectCardSound()
  {
    PlaySound(unselectCardSound, 0.1f);
  }
  
  public void PlaySoundWithDelay(AudioSource source,AudioClip clip,float delay,float volume=0.1f, System.Action callback = null)
  {
    StartCoroutine(PlaySoundWithDelayCoroutine(source, clip, delay, volume, callback));
  }
}
