/*
 * Tests of the main menu scene, driven frame by frame through the Play helpers. Each test starts
 * with Load, which resets the engine and steps one frame. Hold then advances time with chosen keys
 * down. Assertions read transforms, sprite names, canvas alpha and the heard log of played sounds.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static UnityEngine.KeyCode;

public class MenuTests : Play
{
    /// <summary>
    /// Assumes the named object carries a CanvasGroup; otherwise GetComponent yields null and
    /// reading alpha throws.
    /// </summary>
    static float Alpha(string name) => Find(name).GetComponent<CanvasGroup>().alpha;

    [Fact]
    public void IntroTweensInThenTurnsOnTheKeyButtonsAndKeepsMoving()
    {
        // One frame after loading, the intro has not begun, so everything is still shrunk, faded
        // or disabled.
        Load("MainMenu");
        Assert.Equal(Vector3.zero, Find("Title").transform.localScale);
        Assert.Equal(0, Alpha("Start"));
        Assert.False(Find("ButtonA").GetComponent<ButtonSmasher>().enabled);

        // With no keys given, Hold just steps Math.Round(3 / FrameTime) frames.
        Hold(3);
        Assert.Equal(Vector3.one, Find("Title").transform.localScale);
        Assert.Equal(Vector3.one, Find("Player1").transform.localScale);
        Assert.Equal(Vector3.one, Find("Player2").transform.localScale);
        Assert.Equal(Vector3.one, Find("QuitButton").transform.localScale);
        Assert.Equal(Vector3.one, Find("BlowHere").transform.localScale);
        foreach (string faded in new[] { "Start", "HowToPlay", "QuitButton", "Arrow", "BlowHere" }) Assert.Equal(1, Alpha(faded));
        Assert.Equal(40, Find("HowToPlay").transform.position.y);
        Assert.All(new[] { "ButtonA", "ButtonD", "ButtonLeft", "ButtonRight" }, b => Assert.True(Find(b).GetComponent<ButtonSmasher>().enabled));

        // Sampled after the intro so that the later comparison shows the arrow still moving once
        // the tweens finish.
        float arrowY = Find("Arrow").transform.position.y;
        Hold(1.5f);
        Assert.NotEqual(arrowY, Find("Arrow").transform.position.y);
        Assert.True(Alpha("BlowHere") < 1);
    }

    [Fact]
    public void APlayerHoldingAKeyIsReadyAndIdlePortraitsBlink()
    {
        Load("MainMenu");
        Hold(3);
        Hold(0.2f, D);
        Assert.Equal("girl-ready", Sprite("Player1"));
        Assert.Equal("boy-idle", Sprite("Player2"));
        Assert.Contains("play girl-start", heard);
        Hold(0.2f, RightArrow);
        Assert.Equal("boy-ready", Sprite("Player2"));
        Assert.Contains("play boy-start", heard);

        // A single step with no keys held takes Player1 back from ready to idle.
        Engine.Step();
        Assert.Equal("girl-idle", Sprite("Player1"));
        HashSet<string> seen = new HashSet<string>();
        // Same frame count as Hold(7); the set gathers every sprite shown, so equality also means
        // no other sprite appears.
        for (int frame = 0; frame < Math.Round(7 / Engine.FrameTime); frame++)
        {
            Engine.Step();
            seen.Add(Sprite("Player1"));
        }
        Assert.Equal(new HashSet<string> { "girl-idle", "girl-blink-1", "girl-blink-2" }, seen);
    }

    [Fact]
    public void AHeldKeyPressesItsButton()
    {
        Load("MainMenu");
        Hold(3);
        Hold(0.2f, D);
        Assert.Equal("key-D-down", Sprite("ButtonD"));
        Assert.Equal(-12, Find("ButtonDLabel").transform.position.y);
        // Compared to 3 decimal places, since the pressed scale is a float.
        Assert.Equal(0.9f, Find("ButtonD").transform.localScale.x, 3);
        Assert.Equal("key-A-up", Sprite("ButtonA"));
        Assert.Contains("play smash", heard);

        Hold(0.2f);
        Assert.Equal("key-D-up", Sprite("ButtonD"));
        Assert.Equal(0, Find("ButtonDLabel").transform.position.y);
        Assert.Equal(1, Find("ButtonD").transform.localScale.x);
    }

    [Fact]
    public void BothPlayersReadyAfterTheIntroStartTheGame()
    {
        Load("MainMenu");
        // These 0.5 seconds plus the following 2.5 fill the intro, and a press during it must not
        // start the game.
        Hold(0.5f, A, LeftArrow);
        Hold(2.5f);
        Assert.DoesNotContain("play game-start", heard);

        Hold(0.1f, A, LeftArrow);
        Assert.Contains("play game-start", heard);
        Assert.Equal("start-transition", Find("SceneTransition").GetComponent<SkeletonGraphic>().AnimationState.GetCurrent(0).Name);
        Assert.True(Shown("SceneTransition"));
        // At 1.3 seconds the scene has not changed, but 0.2 seconds later build index 1 is active.
        Hold(1.3f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Hold(0.2f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void QuitButtonQuits()
    {
        Load("MainMenu");
        // Click uses GameObject.Find rather than the Engine.Objects lookup behind Find.
        Click("QuitButton");
        Assert.Contains("quit", heard);
    }

    [Fact]
    public void BackgroundScrollsAndWrapsAndABubbleCirclesItsCentre()
    {
        Load("MainMenu");
        Hold(9);
        // Checked to 1 decimal place. Nine seconds in, x is near 9, and two seconds later it is
        // near -9, which shows the wrap.
        Assert.Equal(9, Find("Background").transform.position.x, 1);
        Hold(2);
        Assert.Equal(-9, Find("Background").transform.position.x, 1);

        Vector3 centre = Find("CircleCentre").transform.position, before = Find("CirclingBubble").transform.position;
        Hold(0.5f);
        Vector3 after = Find("CirclingBubble").transform.position;
        Assert.NotEqual(before, after);
        // Both samples are checked in the x-y plane, so a circle of radius 1 passes whatever angle
        // the bubble has reached.
        foreach (Vector3 at in new[] { before, after }) Assert.Equal(1, MathF.Sqrt(MathF.Pow(at.x - centre.x, 2) + MathF.Pow(at.y - centre.y, 2)), 3);
    }
}
