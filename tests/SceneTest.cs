using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the scripts keep static state, as one running game does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the scene that example/ builds, with saved values in a file of the test's own, and
/// drives it with the start's commands.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected GameScene Scene;
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".playerprefs");

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
    }

    public void Dispose()
    {
        File.Delete(prefs);
    }

    protected void Start(float aspect = 9f / 16f, bool tutorialDone = true)
    {
        if (tutorialDone)
            PlayerPrefs.SetInt(TutorialManager.KEY, 1);
        Scene = new GameScene(aspect);
        Scene.Wait(1f / 60f);
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands)
            Assert.Null(Program.Run(Scene, command.Split(' ')));
    }

    protected void Press(string colour)
    {
        Do($"Player {colour}ButtonDown", $"Player {colour}ButtonUp");
    }

    /// <summary>
    /// Runs frames until the main track, with the latency, reaches that beat.
    /// </summary>
    protected void ToBeat(float beat)
    {
        WaitFor(() => Scene.AudioManager.GetMainTrackTimeSamples() >= Math.Round(beat * 22050));
    }

    /// <summary>
    /// Runs frames until the condition holds, failing after a minute.
    /// </summary>
    protected void WaitFor(Func<bool> condition)
    {
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < 3600, "waited a minute");
            Scene.Wait(1f / 60f);
        }
    }

    protected int Score => Scene.ScoreManager.GetScore();

    protected string Text(string name) => Scene.Find(name).GetComponent<Text>().text;

    protected bool Shown(string name) => Scene.Find(name).activeInHierarchy;

    protected bool Playing(string source) => Scene.Find(source).GetComponent<AudioSource>().isPlaying;

    protected string[] Canvases()
    {
        UIManager ui = Scene.UIManager;
        GameObject[] all = { ui.mainMenuCanvas, ui.inGameCanvas, ui.pausedGameCanvas, ui.gameWonCanvas, ui.settingsCanvas, ui.calibrateCanvas, ui.calibrationDoneCanvas };
        return all.Where(c => c.activeSelf).Select(c => c.name).ToArray();
    }

    /// <summary>
    /// Easy level of single orange enemies, one wave every four beats from beat 8.
    /// </summary>
    protected void OrangeWaves(int count)
    {
        Scene.GameManager.EasyMode = Enumerable.Range(0, count).Select(i => new WaveStruct { startBeat = 8 + 4 * i, enemies = new[] { 0 } }).ToArray();
    }
}
