/*
 * Tests the menu flows of one running scene: start-up with saved values, difficulty, pause and
 * resume, reset and restart, latency calibration, settings and sound switch, exit, and focus or
 * pause messages. Each test starts a fresh scene with the base class's Start, drives it with Do's
 * button and wait commands, and waits on frames or on audio sample positions. Beats are counted as
 * 22050 samples each, matching the base class's ToBeat. Saved values go through PlayerPrefs, which
 * the base class points at a file of the test's own.
 */
using System.Linq;
using Outfit7.Sdk;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1, 7, 8, 9, 10, 12 and 13: start, difficulty, pause, main menu and restart, calibration,
/// settings and sound, exit.
/// </summary>
public class MenuTests : SceneTest
{
    /// <summary>
    /// Waits until the calibration track reaches the beat, then presses and releases the calibrate
    /// button on that frame; for example, beat 0.9 waits for 19845 samples.
    /// </summary>
    void Tap(float beat)
    {
        WaitFor(() => Scene.AudioManager.CalibrationTrackAS.timeSamples >= System.Math.Round(beat * 22050));
        Do("Buttons CalibrateButtonDown", "Buttons CalibrateButtonUp");
    }

    /// <summary>
    /// Opens calibration first, so the taps land on a running calibration track.
    /// </summary>
    void Calibrate(params float[] beats)
    {
        Do("Buttons SetCalibrateOnClick");
        foreach (float beat in beats)
            Tap(beat);
    }

    [Fact]
    public void TheProgramOpensAtTheMainMenuWithTheSavedValues()
    {
        // These three values set before Start show that a new scene reads them: 1234 as the
        // highscore text, 441 as "+10ms", and difficulty 1 as the hard toggle.
        PlayerPrefs.SetInt("DiscoAntHighscore", 1234);
        PlayerPrefs.SetInt("DiscoAntLatencyOffset", 441);
        PlayerPrefs.SetInt("DiscoAntDifficulty", 1);
        Start();
        Assert.Equal(100, NativeInterface.SplashScreen.Progress);
        Assert.True(NativeInterface.SplashScreen.Hidden);
        Assert.Equal(new[] { "MainMenuCanvas" }, Canvases());
        Assert.Equal("Highscore: 1234", Text("HighscoreText"));
        Assert.Equal("+10ms", Text("LatencyText"));
        Assert.Contains("toggle HardSprite", Scene.Screen());
    }

    [Fact]
    public void TheChosenDifficultyIsShownSavedAndPlayed()
    {
        Start();
        Do("Buttons ModeSelected");
        Assert.Contains("toggle HardSprite", Scene.Screen());
        // A second Start builds a new scene, so the hard toggle here comes from the saved value
        // and not from the scene that chose it.
        Start();
        Assert.Contains("toggle HardSprite", Scene.Screen());
        Do("Buttons PlayNewGameOnClick");
        // Hard mode places 9 enemies, against 7 left after one hit on the easy level in the reset
        // test.
        Assert.Equal(9, GameObject.FindGameObjectsWithTag("Enemy").Length);
        // Choosing the mode again after a reset switches back to easy and saves 0.
        Do("Buttons ResetGame", "Buttons ModeSelected");
        Assert.Contains("toggle EasySprite", Scene.Screen());
        Assert.Equal(0, PlayerPrefs.GetInt("DiscoAntDifficulty"));
    }

    [Fact]
    public void PauseStopsTimeAndMusicUntilResume()
    {
        Start();
        Do("Buttons PlayNewGameOnClick", "wait 1", "Buttons PauseGameOnClick");
        // Track position and player position are read just after pausing; the wait that follows
        // must change neither.
        int samples = Scene.AudioManager.MainTrackAS.timeSamples;
        float x = Scene.Player.transform.position.x;
        Do("wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(new[] { "InGameCanvas", "PausedGameCanvas" }, Canvases());
        Assert.Equal(samples, Scene.AudioManager.MainTrackAS.timeSamples);
        Assert.Equal(x, Scene.Player.transform.position.x);
        Assert.False(Playing("MainTrack") || Playing("DrumsMainAndMultiplier2and3"));
        Do("Buttons ResumeGameOnClick", "wait 0.5");
        Assert.Equal(new[] { "InGameCanvas" }, Canvases());
        Assert.True(Playing("MainTrack") && Playing("DrumsMainAndMultiplier2and3"));
        // After resume the half-second wait moves the track exactly 22050 samples on from where
        // pause stopped it, so none played while paused.
        Assert.Equal(samples + 22050, Scene.AudioManager.MainTrackAS.timeSamples);
    }

    [Fact]
    public void ResetReturnsToTheMenuAndASecondGameScoresLikeTheFirst()
    {
        Start();
        Vector3 camera = Scene.Camera.transform.position;
        Do("Buttons PlayNewGameOnClick");
        ToBeat(7);
        Press("Orange");
        // Reset is pressed from the paused state, so it must also end the pause.
        Do("Buttons PauseGameOnClick", "Buttons ResetGame", "wait 0.1");
        Assert.Equal(new[] { "MainMenuCanvas" }, Canvases());
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.Equal(0, Scene.Player.transform.position.x);
        Assert.Equal(camera.x, Scene.Camera.transform.position.x, 0);
        // The second game must score and clear enemies like the first; the enemy count and score
        // show that no state leaked from the reset game.
        Do("Buttons RestartGame");
        ToBeat(7);
        Press("Orange");
        Assert.Equal(100, Score);
        Assert.Equal(7, GameObject.FindGameObjectsWithTag("Enemy").Length);
        // Empties the sound record, so only sounds from the beat 8 wait are compared; they are
        // sorted because their order is not fixed.
        Scene.TakeSounds();
        ToBeat(8);
        Assert.Equal(new[] { "CaptionPerfect", "EnterFeverMode" }, Scene.TakeSounds().OrderBy(s => s));
    }

    [Fact]
    public void CalibrationSavesTheLatencyAndPlayUsesIt()
    {
        Start();
        // Each tap is 0.1 beat early, which saves 2205 samples and shows "+50ms".
        Calibrate(0.9f, 1.9f, 2.9f, 3.9f);
        Assert.Equal(new[] { "CalibrationDoneCanvas" }, Canvases());
        Assert.Equal("Calibration complete!", Text("CalibrateDoneText"));
        Assert.True(Shown("HomeButton") && !Shown("RetryButton"));
        Assert.Equal("+50ms", Text("LatencyText"));
        Assert.Equal(2205, PlayerPrefs.GetInt("DiscoAntLatencyOffset"));
        Do("Buttons BackToMainMenuOnClick", "Buttons PlayNewGameOnClick");
        // Waits to 2205 samples before beat 7, which the saved latency turns into an on-beat press
        // worth 100.
        WaitFor(() => Scene.AudioManager.MainTrackAS.timeSamples >= 7 * 22050 - 2205);
        Press("Orange");
        Assert.Equal(100, Score);
    }

    [Fact]
    public void CalibrationBranchesLateSkippedAndLeftEarly()
    {
        Start();
        // Taps 0.1 beat late give "-50ms".
        Calibrate(1.1f, 2.1f, 3.1f, 4.1f);
        Assert.Equal("-50ms", Text("LatencyText"));
        // Two taps and a return to the menu leave the calibration unfinished, so the earlier
        // "-50ms" stays.
        Calibrate(1, 2);
        Do("Buttons BackToMainMenuOnClick");
        Assert.Equal("-50ms", Text("LatencyText"));
        // Beat 2 is skipped, so the taps don't match the beats and the error screen shows with
        // Retry instead of Home.
        Calibrate(1, 3, 4, 5);
        Assert.Equal("There was an error during calibration. Try again!", Text("CalibrateDoneText"));
        Assert.True(Shown("RetryButton") && !Shown("HomeButton"));
        Assert.Equal(0, Scene.AudioManager.MusicLatency);
        // The default of -1 proves that 0 was actually saved and not just missing.
        Assert.Equal(0, PlayerPrefs.GetInt("DiscoAntLatencyOffset", -1));
        Do("Buttons BackToMainMenuOnClick", "Buttons ResetCalibration");
        Assert.Equal("+0ms", Text("LatencyText"));
    }

    [Fact]
    public void SettingsScreensAndSoundEffectsFollowTheSdkSwitch()
    {
        Start();
        Do("Buttons SetSettingsOnClick");
        Assert.Equal(new[] { "SettingsCanvas" }, Canvases());
        Assert.Equal(new[] { "ButtonClickBack" }, Scene.TakeSounds());
        // "sfx off" stands for the SDK's sound switch; the sounds after it must stay silent
        // through a scoring press.
        Do("Buttons OpenO7Settings", "sfx off");
        Assert.True(NativeInterface.AppSettings.SettingsShown);
        Scene.TakeSounds();
        Do("Buttons PlayNewGameOnClick");
        ToBeat(7);
        Press("Orange");
        ToBeat(12);
        Assert.Empty(Scene.TakeSounds());
        // Turning sound back on makes the next button click heard again.
        Do("sfx on", "Buttons PauseGameOnClick");
        Assert.Equal(new[] { "ButtonClickBack" }, Scene.TakeSounds());
    }

    [Fact]
    public void ExitQuitsTheProgram()
    {
        Start();
        Do("Buttons ExitGameOnClick");
        Assert.True(UnityEngine.Application.quitRequested);
    }

    [Fact]
    public void FocusAndPauseMessagesPauseOnlyARunningGame()
    {
        Start();
        // At the menu, losing focus or a pause message leaves the menu as it is.
        Do("focus false", "pause true");
        Assert.Equal(new[] { "MainMenuCanvas" }, Canvases());
        Do("Buttons PlayNewGameOnClick", "pause true");
        Assert.Equal(new[] { "InGameCanvas", "PausedGameCanvas" }, Canvases());
        Do("Buttons ResumeGameOnClick", "focus false");
        // Focus loss during a running game pauses it, stopping time.
        Assert.Equal(0, Time.timeScale);
        // After a reset the game is no longer running, so focus loss leaves time at 1.
        Do("Buttons ResetGame", "focus false");
        Assert.Equal(new[] { "MainMenuCanvas" }, Canvases());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ResumeIsHeldBackWhileTheTutorialWaits()
    {
        Start(tutorialDone: false);
        Do("Buttons PlayNewGameOnClick");
        ToBeat(7);
        // At beat 7 the tutorial holds time at 0; resume must not undo that hold or start the
        // music.
        Do("wait 0.1", "Buttons PauseGameOnClick", "Buttons ResumeGameOnClick");
        Assert.Equal(0, Time.timeScale);
        Assert.False(Playing("MainTrack"));
    }

    [Fact]
    public void ResumeRestoresTheDrumLayersOfEachMultiplier()
    {
        Start();
        // Five easy waves of one orange enemy start at beats 8, 12, 16, 20 and 24, so the
        // multiplier climbs by one each loop.
        OrangeWaves(5);
        Do("Buttons PlayNewGameOnClick");
        string[][] layers =
        {
            new[] { "DrumsMainAndMultiplier2and3" },
            new[] { "DrumsMainAndMultiplier2and3", "DrumsFeverMultiplier2" },
            new[] { "DrumsMainAndMultiplier2and3", "DrumsFeverMultiplier3" },
            new[] { "DrumsFeverMultiplier4and5" },
            new[] { "DrumsFeverMultiplier4and5" },
        };
        for (int i = 0; i < 5; i++)
        {
            Do("Buttons PauseGameOnClick", "Buttons ResumeGameOnClick");
            // Where keeps the list order, so the equality checks exactly which drum layers play
            // after each resume.
            Assert.Equal(layers[i], new[] { "DrumsMainAndMultiplier2and3", "DrumsFeverMultiplier2", "DrumsFeverMultiplier3", "DrumsFeverMultiplier4and5" }.Where(Playing));
            // The press at beat 7 + 4i hits wave i, and the wait to beat 8 + 4i lets the
            // multiplier change before the next pause.
            ToBeat(7 + 4 * i);
            Press("Orange");
            ToBeat(8 + 4 * i);
        }
    }
}
