/*
 * Tests the tutorial of the first game, the moving scenery of the menu and the game, and the
 * layouts picked for narrow screen aspects. Each test starts a scene through the base class,
 * sometimes with the tutorial left undone or with a given aspect, then runs frames and checks
 * positions, shown objects, time scale and score. Scenery checks compare ground segments, parallax
 * layers and menu images against the camera's edges, worked out from its orthographic size times
 * its aspect.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 11, 14 and 15: tutorial, scenery, narrow screens.
/// </summary>
public class TutorialSceneryTests : SceneTest
{
    [Fact]
    public void TheFirstGameTeachesOneButtonAtATime()
    {
        Start(tutorialDone: false);
        Do("Buttons PlayNewGameOnClick", "wait 1");
        Assert.True(Shown("StartText1"));
        Do("wait 3");
        // Three seconds later the first start text gives way to the second.
        Assert.True(Shown("StartText2") && !Shown("StartText1"));
        ToBeat(7);
        Do("wait 0.05");
        // At the taught enemy's beat the game freezes, waiting for the right button.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Shown("LeftArrow") && !Shown("RightArrow"));
        float arrowY = Scene.Find("LeftArrow").transform.localPosition.y;
        // A wrong button neither scores nor ends the freeze, but the arrow still moves, so its
        // height differs.
        Press("Blue");
        Do("wait 0.1");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, Score);
        Assert.NotEqual(arrowY, Scene.Find("LeftArrow").transform.localPosition.y);
        // Only the taught button ends the freeze and scores.
        Press("Orange");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Score > 0);
        Assert.False(Shown("LeftArrow"));
        ToBeat(11);
        Do("wait 0.05");
        Assert.True(Shown("RightArrow"));
        Press("Blue");
        // The final text shows one short wait after the last taught press, not on the same frame.
        Assert.False(Shown("FinalText"));
        Do("wait 0.02");
        Assert.True(Shown("FinalText"));
        Assert.Equal(1, PlayerPrefs.GetInt(TutorialManager.KEY));

        // The next game has no tutorial, and a wrong button is a miss there.
        Do("Buttons ResetGame", "Buttons PlayNewGameOnClick", "wait 1");
        Assert.False(Shown("StartText1"));
        ToBeat(7);
        Press("Blue");
        Do("wait 0.1");
        Assert.Equal(1, Time.timeScale);
        // Without the tutorial a wrong button is a miss, so time keeps running and the enemy is
        // gone.
        Assert.Null(Scene.GameManager.GetCurrentEnemy());
    }

    [Fact]
    public void TheCountRunsOnTheFourBeatsBeforeEachTaughtEnemy()
    {
        Start(tutorialDone: false);
        Do("Buttons PlayNewGameOnClick");
        string[] counts = { "Count3", "Count2", "Count1", "CountPress" };
        foreach ((int beat, string button) in new[] { (7, "Orange"), (11, "Blue") })
        {
            for (int i = 0; i < 4; i++)
            {
                // For the enemy at beat 7, beats 4 to 7 show Count3, Count2, Count1 and
                // CountPress, each one alone.
                ToBeat(beat - 3 + i);
                Assert.Equal(new[] { counts[i] }, counts.Where(Shown));
            }
            // A short wait lets the freeze begin before the press releases it.
            Do("wait 0.05");
            Press(button);
        }
    }

    [Fact]
    public void SceneryIsBuiltAheadAndRemovedBehindWhileTheMenuMoves()
    {
        Start();
        float menuX = Scene.Find("MenuBackground").transform.position.x;
        float glow = Scene.Find("Glow1").transform.eulerAngles.z;
        Do("wait 1");
        // The menu background moves 30 units left and the two glows turn 100 degrees in opposite
        // directions per second.
        Assert.Equal(menuX - 30, Scene.Find("MenuBackground").transform.position.x, 1);
        Assert.Equal(glow + 100, Scene.Find("Glow1").transform.eulerAngles.z, 1);
        Assert.Equal(-glow - 100, Scene.Find("Glow2").transform.eulerAngles.z, 1);
        Do("Buttons PlayNewGameOnClick", "wait 12");
        float cameraX = Scene.Camera.transform.position.x;
        float halfWidth = Scene.Camera.orthographicSize * Scene.Camera.aspect;
        GameObject[] segments = GameObject.FindGameObjectsWithTag("groundSegment").OrderBy(s => s.transform.position.x).ToArray();
        // Every segment's right end, x + 10, is still past the camera's left edge, so passed
        // segments were removed.
        Assert.All(segments, s => Assert.True(s.transform.position.x + 10 > cameraX - halfWidth));
        Assert.True(segments.Last().transform.position.x > cameraX + halfWidth);
        // Every segment but the newest carries 3 children.
        Assert.All(segments.SkipLast(1), s => Assert.Equal(3, s.transform.childCount));
        // The first segment, at or left of 10 at the start, has been removed.
        Assert.True(segments.First().transform.position.x >= 10);
        Assert.True(Scene.Find("Parallax1").transform.position.x > 12 || Scene.Find("Parallax2").transform.position.x > 24);
    }

    [Fact]
    public void ASegmentIsRemovedOnlyOncePastTheCamerasLeftEdgePlusItsOffset()
    {
        Start();
        GameObject first = GameObject.FindGameObjectsWithTag("groundSegment").OrderBy(s => s.transform.position.x).First();
        float halfWidth = Scene.Camera.orthographicSize * Scene.Camera.aspect;
        // The camera's left edge sits 0.05 short of the first segment's x + 10, so the segment
        // stays; 0.05 beyond removes it.
        Scene.Camera.transform.position = new Vector3(first.transform.position.x + 10 + halfWidth - 0.05f, 0, -10);
        Scene.Wait(1f / 60f);
        Assert.Contains(first, GameObject.FindGameObjectsWithTag("groundSegment"));
        Scene.Camera.transform.position = new Vector3(first.transform.position.x + 10 + halfWidth + 0.05f, 0, -10);
        Scene.Wait(1f / 60f);
        Assert.DoesNotContain(first, GameObject.FindGameObjectsWithTag("groundSegment"));
    }

    [Fact]
    public void AParallaxLayerMovesPastItsNeighbourOnceItLeavesTheView()
    {
        Start();
        Do("Buttons PlayNewGameOnClick");
        Transform near = Scene.Find("Parallax1").transform;
        Transform far = Scene.Find("Parallax2").transform;
        float halfWidth = Scene.Camera.orthographicSize * Scene.Camera.aspect;
        int wraps = 0;
        for (int frame = 0; frame < 1200; frame++)
        {
            float before = near.position.x;
            float farBefore = far.position.x;
            Scene.Wait(1f / 60f);
            float cameraLeft = Scene.Camera.transform.position.x - halfWidth;
            // The near layer's right end, x + 6, never falls more than 0.5 behind the camera's
            // left edge.
            Assert.True(near.position.x + 6 > cameraLeft - 0.5f);
            // A jump of more than 5 in one frame counts as a wrap.
            if (near.position.x - before > 5)
            {
                wraps++;
                // It wraps only once its right end has left the view, and lands 12 past the far
                // layer's previous position.
                Assert.True(before + 6 <= cameraLeft + 0.5f);
                Assert.Equal(farBefore + 12, near.position.x, 3);
            }
        }
        Assert.True(wraps >= 1);
    }

    [Fact]
    public void TheMenuBackgroundMovesItsFrontImageToTheBackAfterOneWidth()
    {
        Start();
        Transform image = Scene.Find("Image1").transform;
        Do("wait 35.9");
        // Image1 stays at 0 until just over 36 seconds, then moves back to 2160.
        Assert.Equal(0, image.localPosition.x);
        Do("wait 0.2");
        Assert.Equal(2160, image.localPosition.x);
    }

    [Fact]
    public void NarrowScreensTakeTheirLayoutsAndTheWonPoseMovesTheAnt()
    {
        Start(0.49f);
        // Aspect 0.49 widens the ant image to 927.6 and centres the pause button; 0.46 uses 864.6
        // and moves the button to (75, -131).
        Assert.Equal(927.6f, Scene.Find("AntImage").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal(0, Scene.Find("PauseButton").transform.localPosition.x);
        Start(0.46f);
        Assert.Equal(864.6f, Scene.Find("AntImage").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal(new Vector2(75, -131), Scene.Find("PauseButton").GetComponent<RectTransform>().anchoredPosition);
        Do("Buttons PlayNewGameOnClick");
        ToBeat(26.5f);
        // By beat 26.5 the won pose has moved the ant model to 0.2.
        Assert.Equal(0.2f, Scene.Find("AntModel").transform.localPosition.x);
    }

    [Fact]
    public void TheAspectBandsPickTheLayout()
    {
        // 1.5 and 0.5 set neither flag, 0.475 sets only UsingS8, and 0.474 sets only UsingIPhoneX.
        foreach ((float aspect, bool s8, bool iPhoneX) in new[] { (1.5f, false, false), (0.5f, false, false), (0.475f, true, false), (0.474f, false, true) })
        {
            Start(aspect);
            Assert.Equal((s8, iPhoneX), (NarrowScreensUIMan.UsingS8, NarrowScreensUIMan.UsingIPhoneX));
        }
        // Before any game the ant model stays at 0, even on the narrowest aspect.
        Assert.Equal(0, Scene.Find("AntModel").transform.localPosition.x);
    }
}
