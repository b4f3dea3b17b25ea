/*
 * Turns UI button presses into static events for other components, and tracks whether a round is
 * running. Most handlers clear that flag, raise OnClickBack or OnClickForward, then raise their
 * own event. Losing focus or pausing the app during a round goes through the same pause handler as
 * the button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Outfit7.Sdk;

public class ButtonOnClick : MonoBehaviour
{
    /// <summary>
    /// These are static, so subscriptions outlive any one button and every instance raises the same
    /// events. Each is raised with a null check, so an event with no listener is skipped.
    /// </summary>
    public static Action OnSetSettings;
    public static Action OnSetCalibrate;
    public static Action OnPlayNewGame = null; //Needed to enter explicit null for some weird programming reason
    public static Action OnExitGame;
    public static Action OnReturnToMainMenu;
    public static Action OnPauseGame;
    public static Action OnResumeGame;
    public static Action OnCalibrate;
    public static Action OnResetCalibration;
    public static Action OnReset;
    public static Action OnRestartGame;
    public static Action OnClickForward;
    public static Action OnClickBack;

    [Header("ModeToggleStuff")]
    #region Toggle Mode stuff
    [SerializeField] private Image ToggleButton;
    [SerializeField] private Sprite EasySprite;
    [SerializeField] private Sprite HardSprite;
    bool GamePlaying;

    private void Awake()
    {
        // Reads GameManager.instance, so GameManager's Awake must already have set it and loaded
        // the difficulty from PlayerPrefs.
        ToggleButton.sprite = GameManager.instance.EasyModeON ? EasySprite : HardSprite;
        GamePlaying = false;
        // Clearing the flag on game over stops a later focus loss from pausing a finished round.
        GameManager.instance.OnGameOver += StopPlaying;
    }

    public void RestartGame()
    {
        // Reset comes first so GameManager removes its beat handlers and clears its waves before
        // the new game adds and fills them again.
        ResetGame();
        PlayNewGameOnClick();
    }

    public void ResetGame()
    {
        StopPlaying();
        if (OnClickBack != null)
            OnClickBack();
        OnReset?.Invoke();
    }
    public void ModeSelected()
    {
        if (OnClickBack != null)
            OnClickBack();

        if (GameManager.instance.EasyModeON)
        {
            GameManager.instance.EasyModeON = false;
            ToggleButton.sprite = HardSprite;
        }

        else
        {
            GameManager.instance.EasyModeON = true;
            ToggleButton.sprite = EasySprite;
        }
        // 0 means easy and 1 means hard, matching GameManager's read with a default of 0, so a
        // missing key starts in easy mode.
        PlayerPrefs.SetInt("DiscoAntDifficulty", GameManager.instance.EasyModeON ? 0 : 1);
    }
    #endregion
    public void PlayNewGameOnClick()
    {
        GamePlaying = true;
        if (OnClickForward != null)
            OnClickForward();
        OnPlayNewGame?.Invoke();
    }

    public void SetSettingsOnClick()
    {
        StopPlaying();
        if (OnClickBack != null)
            OnClickBack();
        OnSetSettings?.Invoke();
    }

    public void OpenO7Settings()
    {
        StopPlaying();
        if (OnClickBack != null)
            OnClickBack();
        GameManager.O7VesselInterface.Application.ShowSettings();
    }

    public void SetCalibrateOnClick()
    {
        StopPlaying();
        if (OnClickForward != null)
            OnClickForward();
        OnSetCalibrate?.Invoke();
    }

    public void ResetCalibration()
    {
        if (OnClickBack != null)
            OnClickBack();
        OnResetCalibration?.Invoke();
    }

    public void ExitGameOnClick()
    {
        StopPlaying();
        if (OnClickBack != null)
            OnClickBack();
        OnExitGame?.Invoke();
    }

    public void PauseGameOnClick()
    {
        StopPlaying();
        if (OnClickBack != null)
            OnClickBack();
        OnPauseGame?.Invoke();
    }

    public void BackToMainMenuOnClick()
    {
        StopPlaying();
        if (OnClickBack != null)
            OnClickBack();
        OnReturnToMainMenu?.Invoke();
    }

    public void ResumeGameOnClick()
    {
        GamePlaying = true;
        if (OnClickForward != null)
            OnClickForward();
        OnResumeGame?.Invoke();
    }

    /// <summary>
    /// Static and shared by all instances: repeated button-down events are ignored until
    /// CalibrateButtonUp clears it, so OnCalibrate fires once per press.
    /// </summary>
    public static bool calibratePressed;

    public void CalibrateButtonDown()
    {
        if (calibratePressed) return;
        calibratePressed = true;
        OnCalibrate?.Invoke();
    }

    public void CalibrateButtonUp()
    {
        calibratePressed = false;
    }

    private void OnApplicationFocus(bool focus)
    {
        // PauseGameOnClick clears GamePlaying, so a focus loss followed by an app pause pauses
        // only once.
        if(!focus) if(GamePlaying) PauseGameOnClick();
    }

    private void OnApplicationPause(bool pause)
    {
        if(pause) if(GamePlaying) PauseGameOnClick();
    }

    private void StopPlaying()
    {
        GamePlaying = false;
    }
}
