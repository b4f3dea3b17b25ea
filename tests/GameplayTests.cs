using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 2 to 6: play a level, attack on the beat, waves and fever, game over, beat indicator.
/// The easy level attacks on beats 7 (orange), 11 (blue), 15, 16, 17 and 17.5 (orange, blue,
/// orange then blue), 21, 22 (empty) and 23 (blue, orange).
/// </summary>
public class GameplayTests : SceneTest
{
    void PlayEasyLevel()
    {
        foreach ((float beat, string colour) in new[] { (7f, "Orange"), (11f, "Blue"), (15f, "Orange"), (16f, "Blue"), (17f, "Orange"), (17.5f, "Blue"), (21f, "Blue"), (23f, "Orange") })
        {
            ToBeat(beat);
            Press(colour);
        }
    }

    [Fact]
    public void PlayingSchedulesTheLevelAndStartsTheMusic()
    {
        Start();
        Do("Buttons PlayNewGameOnClick");
        Assert.Equal(new[] { "InGameCanvas" }, Canvases());
        Assert.Equal("0", Text("ScoreText"));
        Assert.True(Playing("MainTrack") && Playing("DrumsMainAndMultiplier2and3"));
        float d = Scene.GameManager.distance;
        IEnumerable<double> beats = GameObject.FindGameObjectsWithTag("Enemy").Select(e => Math.Round(e.transform.position.x / d, 3)).OrderBy(x => x);
        Assert.Equal(new double[] { 8, 12, 16, 17, 18, 22, 24 }, beats);
        Assert.Equal(new double[] { 7, 11, 15, 21 }, GameObject.FindGameObjectsWithTag("GlowTile").Select(t => Math.Round(t.transform.position.x / d, 3)).OrderBy(x => x));
        ToBeat(4);
        Assert.Equal(4 * d, Scene.Player.transform.position.x, 1);
        Assert.True(Scene.Camera.transform.position.x > 2.5f);
    }

    [Fact]
    public void AHitOnTheBeatScoresAndAWrongColourDoesNot()
    {
        Start();
        Do("Buttons PlayNewGameOnClick");
        ToBeat(7);
        Scene.TakeSounds();
        Press("Orange");
        Assert.Equal(100, Score);
        Assert.Equal(new[] { "EnemyAttackHigh" }, Scene.TakeSounds());
        ToBeat(11);
        Press("Orange");
        Assert.Equal(100, Score);
        Assert.Null(Scene.GameManager.GetCurrentEnemy());
    }

    [Fact]
    public void ACleanWaveRaisesTheMultiplierAndAMissDropsIt()
    {
        Start();
        Do("Buttons PlayNewGameOnClick");
        ToBeat(7);
        Press("Orange");
        Scene.TakeSounds();
        ToBeat(8);
        Assert.True(Scene.Find("CaptionPerfect").GetComponent<Animation>().isPlaying);
        Assert.Equal(new[] { "CaptionPerfect", "EnterFeverMode" }, Scene.TakeSounds().OrderBy(s => s));
        Assert.True(Playing("DrumsFeverMultiplier2"));
        ToBeat(12);
        Assert.False(Playing("DrumsFeverMultiplier2"));
        Assert.True(Playing("DrumsMainAndMultiplier2and3"));
        ToBeat(15);
        Press("Orange");
        Assert.Equal(200, Score);
    }

    [Fact]
    public void TheLastWaveEndsInTheGameWonScreenWithTheHighscoreSaved()
    {
        Start();
        Do("Buttons PlayNewGameOnClick");
        PlayEasyLevel();
        Assert.Equal(2300, Score);
        ToBeat(25.5f);
        Assert.DoesNotContain("GameWonCanvas", Canvases());
        ToBeat(26.5f);
        Assert.Equal(new[] { "InGameCanvas", "GameWonCanvas" }, Canvases());
        Assert.Equal("New highscore!", Text("GameWonText"));
        Assert.Equal("2300", Text("GameWonScoreText"));
        Assert.True(Playing("GameOverPart"));
        Start();
        Assert.Equal("Highscore: 2300", Text("HighscoreText"));
    }

    [Fact]
    public void BarsComeInTheOrderOfTheComingColoursAndGlowWhenTheyMeet()
    {
        Start();
        Do("Buttons PlayNewGameOnClick");
        GameObject glow = Scene.Find("IndicatorGlow");
        List<string> glows = new List<string>();
        bool wasOn = false;
        while (Scene.AudioManager.GetMainTrackTimeSamples() < 18 * 22050)
        {
            Scene.Wait(1f / 60f);
            if (glow.activeSelf && !wasOn)
                glows.Add(glow.GetComponent<Image>().color.b > 0.9f ? "blue" : "orange");
            wasOn = glow.activeSelf;
        }
        Assert.Equal(new[] { "orange", "blue", "orange", "blue", "orange", "blue" }, glows);
        float easy = BarTravelOverOneBeat();
        Do("Buttons ResetGame");
        Assert.Empty(ActiveBars());
        Do("Buttons ModeSelected", "Buttons PlayNewGameOnClick");
        Assert.True(BarTravelOverOneBeat() > easy);
    }

    IEnumerable<Transform> ActiveBars()
    {
        Transform pool = Scene.Find("BarPool").transform;
        return Enumerable.Range(0, pool.childCount).Select(pool.GetChild).Where(b => b.gameObject.activeSelf);
    }

    float BarTravelOverOneBeat()
    {
        ToBeat(3.5f);
        Transform bar = ActiveBars().OrderBy(b => b.localPosition.x).Last();
        float x = bar.localPosition.x;
        ToBeat(4.5f);
        return x - bar.localPosition.x;
    }

    [Fact]
    public void HitAccuracyIsOneOnTheBeatAndZeroAtTheWindowEdgeOfTheNearestBeat()
    {
        Start();
        AudioManager audio = Scene.AudioManager;
        Assert.Equal(1f, audio.BeatHitAccuracy(3 * 22050), 3);
        Assert.Equal(0f, audio.BeatHitAccuracy(3 * 22050 + 2205), 3);
        Assert.Equal(0f, audio.BeatHitAccuracy(3 * 22050 - 2205), 3);
        Assert.Equal(0.5f, audio.BeatHitAccuracy(3 * 22050 - 1102), 2);
        Assert.Equal(1f, audio.MidBeatHitAccuracy(3 * 22050 + 11025), 3);
        Assert.Equal(0f, audio.MidBeatHitAccuracy(3 * 22050 + 11025 - 2205), 3);
        Assert.Equal(0f, audio.MidBeatHitAccuracy(3 * 22050 + 11025 + 2205), 3);
    }

    [Fact]
    public void HitEnemyHandlesNoEnemyHeldButtonsTwoPartEnemiesAndEmptySlots()
    {
        Start();
        Do("Buttons PlayNewGameOnClick");
        ToBeat(3);
        Press("Orange");
        Assert.Equal(0, Score);
        ToBeat(7);
        Do("Player OrangeButtonDown", "Player OrangeButtonDown");
        Assert.Equal(100, Score);
        Do("Player OrangeButtonUp");
        ToBeat(11);
        Press("Blue");
        ToBeat(15);
        Press("Orange");
        ToBeat(16);
        Press("Blue");
        ToBeat(17);
        Press("Orange");
        Assert.Equal(1200, Score);
        Assert.Equal(AttackType.blue, Scene.GameManager.GetCurrentEnemy().GetMidAttackType());
        ToBeat(17.5f);
        Press("Blue");
        Assert.Equal(1500, Score);
        Assert.Null(Scene.GameManager.GetCurrentEnemy());
        ToBeat(21);
        Press("Blue");
        ToBeat(22);
        Press("Orange");
        Assert.Equal(1900, Score);
        ToBeat(23);
        Press("Orange");
        Scene.TakeSounds();
        ToBeat(24);
        Assert.Contains("CaptionPerfect", Scene.TakeSounds());
    }

    [Fact]
    public void TheMultiplierStopsAtFive()
    {
        Start();
        OrangeWaves(7);
        Do("Buttons PlayNewGameOnClick");
        List<int> gains = new List<int>();
        for (int i = 0; i < 7; i++)
        {
            int before = Score;
            ToBeat(7 + 4 * i);
            Press("Orange");
            gains.Add(Score - before);
        }
        Assert.Equal(new[] { 100, 200, 300, 400, 500, 500, 500 }, gains);
    }

    [Fact]
    public void CaptionsFollowTheMeanAccuracyBands()
    {
        Start();
        foreach ((float accuracy, string sound) in new[] { (0.91f, "CaptionPerfect"), (0.9f, "CaptionGroovy"), (0.6f, "CaptionTotally"), (0.3f, "CaptionSweet"), (0f, null) })
        {
            ScoreManager.OnUpdateUIScoreCaption(accuracy);
            Assert.Equal(sound == null ? new string[0] : new[] { sound }, Scene.TakeSounds());
        }
    }

    [Fact]
    public void TheNextWaveStartsAfterItsGap()
    {
        Start();
        Do("Buttons PlayNewGameOnClick");
        ToBeat(7);
        Press("Orange");
        ToBeat(11);
        Press("Blue");
        ToBeat(14.5f);
        Assert.Null(Scene.GameManager.GetCurrentEnemy());
        ToBeat(15);
        Assert.Equal(AttackType.orange, Scene.GameManager.GetCurrentEnemy().GetAttackType());
    }

    [Fact]
    public void ARunBelowTheHighscoreShowsScoreAndKeepsTheHighscore()
    {
        PlayerPrefs.SetInt("DiscoAntHighscore", 99999);
        Start();
        Do("Buttons PlayNewGameOnClick");
        ToBeat(7);
        Press("Orange");
        ToBeat(26.5f);
        Assert.Equal("Score:", Text("GameWonText"));
        Assert.Equal("Highscore: 99999", Text("GameWonHighscoreText"));
        Assert.Equal(99999, PlayerPrefs.GetInt("DiscoAntHighscore"));
    }
}
