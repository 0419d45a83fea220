/*
 * Scenario tests that run the game through the engine's frame loop at 1/60 s a frame. Each test
 * loads a scene or builds objects by hand, holds or alternates keys and clicks buttons, then
 * checks shown objects, sprites, scales, private fields read by name, and the heard list of
 * reported sounds, logs and scene loads. The timings in seconds are what make each check land
 * before or after a given event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;
using static UnityEngine.KeyCode;

public class GameTests : Play
{
    /// <summary>
    /// Reads the tens digit sprite, then the ones, so 60 seconds left shows as "digit-6 digit-0".
    /// </summary>
    static string Timer => Sprite("TimerTens") + " " + Sprite("TimerOnes");
    /// <summary>
    /// Gauge and State read the controller's private fields by name, so renaming those fields
    /// breaks these tests.
    /// </summary>
    static float Gauge(PlayerController_New player) => Field<float>(player, "playerGauge_Value");
    static GaugeState State(PlayerController_New player) => Field<GaugeState>(player, "playerGauge_State");

    [Fact]
    public void IntroTransitionHidesAndThePanelWaitsForBothPlayers()
    {
        Load("GameScene");
        // Start is sent only inside Engine.Step, so the transition animation is checked after one
        // more frame.
        Engine.Step();
        Assert.Equal("End-transition", Find("Transition").GetComponent<SkeletonGraphic>().AnimationState.GetCurrent(0).Name);
        Assert.True(Shown("Transition"));
        // A alone leaves the how-to-play panel up; it closes only once A and LeftArrow, each
        // player's first key, are held together.
        Hold(1, A);
        Assert.False(Shown("Transition"));
        Assert.True(Shown("HowToPlayPanel"));
        Hold(0.1f, A, LeftArrow);
        Assert.False(Shown("HowToPlayPanel"));
        Assert.Contains("play girl-start", heard);
        Assert.Contains("play boy-start", heard);
    }

    [Fact]
    public void CountdownCountsThenTurnsOnControlsAndTimerAndLStartsItAgain()
    {
        Load("GameScene");
        Hold(0.1f, A, LeftArrow);
        Assert.True(Shown("CountDownPanel"));
        Assert.False(Player(1).enabled);
        List<string> texts = new List<string>();
        List<float> scales = new List<float>();
        // Math.Round(2.1 / (1/60)) gives 126 frames, each sampled for the countdown text and the
        // panel's scale.
        for (int frame = 0; frame < Math.Round(2.1f / Engine.FrameTime); frame++)
        {
            Engine.Step(A);
            texts.Add(Find("CountDownText").GetComponent<TextMeshProUGUI>().text);
            scales.Add(Find("CountDownPanel").transform.localScale.x);
        }
        // Distinct keeps first-seen order, so this checks the order 3, 2, 1, Go!!! and not only
        // the set.
        Assert.Equal(new[] { "3", "2", "1", "Go!!!" }, texts.Distinct());
        Assert.InRange(scales.Max(), 0.9f, 1);
        Assert.Equal(0, scales.Last());
        Assert.Equal(new[] { "play count", "play count", "play count", "play count-go" }, heard.Where(h => h.StartsWith("play count")));
        Assert.Equal(0, Player(1).playerSize_Value);
        Assert.False(Shown("CountDownPanel"));
        Assert.True(Player(1).enabled && Player(2).enabled);
        Assert.True(TimerManager.Instance.timerRunning);

        Hold(0.1f, L);
        Assert.True(CountDownManager.Instance.isCountDown);
        Assert.Equal("3", Find("CountDownText").GetComponent<TextMeshProUGUI>().text);
        Assert.False(TimerManager.Instance.timerRunning);
    }

    [Fact]
    public void TimerRunsDownAndTheBiggerBubbleWins()
    {
        StartMatch();
        Assert.Equal("digit-6 digit-0", Timer);
        // 30 seconds take the timer from 60 to 30; after 25 more, 16 rounds of player 2's keys
        // leave the boy ahead.
        Hold(30);
        Assert.Equal("digit-3 digit-0", Timer);
        Hold(25);
        Press(16, [LeftArrow], [RightArrow]);
        Hold(4);
        // Time's up is logged before the result panel shows, and the panel appears 2.5 seconds
        // later.
        Assert.False(Shown("ResultPanel"));
        Assert.Contains("log Time's up!", heard);
        Assert.Equal("digit-0 digit-0", Timer);
        Hold(2.5f);
        Assert.True(Shown("ResultPanel"));
        Assert.Equal("boy-wins", Sprite("ResultImage"));
    }

    [Fact]
    public void ATieWhenTimeRunsOutGoesToPlayer1()
    {
        StartMatch();
        // With no key pressed for 63 seconds neither player gets ahead, and the result goes to
        // player 1.
        Hold(63);
        Assert.Equal("girl-wins", Sprite("ResultImage"));
    }

    [Fact]
    public void AlternatingKeysGrowTheBubbleAndTheGaugeAndTheBubbleShrinksOverTime()
    {
        StartMatch();
        Press(12, [A], [D]);
        PlayerController_New girl = Player(1);
        float size = girl.playerSize_Value;
        Assert.True(size > 5);
        Assert.True(Gauge(girl) > 10);
        // The bubble's scale is its size times 0.3, checked to three decimals.
        Assert.Equal(size * 0.3f, Find("Player1Bubble").transform.localScale.x, 3);
        Assert.Equal(0, Player(2).playerSize_Value);
        Hold(1);
        Assert.True(girl.playerSize_Value < size);
    }

    [Fact]
    public void GaugeStatesAreLowUnder33MediumUnder67AndHighUpTo100()
    {
        StartMatch();
        PlayerController_New girl = Player(1);
        // Each pair sits on or beside a boundary; the value is written into the private field and
        // one frame is run so the state is recomputed.
        foreach ((float gauge, GaugeState state) in new[] { (32.9f, GaugeState.Low), (33f, GaugeState.Medium), (66.9f, GaugeState.Medium), (67f, GaugeState.High), (100f, GaugeState.High) })
        {
            Scenes.Set(girl, "playerGauge_Value", gauge);
            Engine.Step();
            Assert.Equal(state, State(girl));
        }
    }

    [Fact]
    public void AFirstOrOtherKeyGrowsTheBubbleTwiceAsMuchAndTheSameKeyRaisesTheGaugeMore()
    {
        StartMatch();
        PlayerController_New girl = Player(1);
        (float size, float gauge) Press(KeyCode key)
        {
            Engine.Step();
            float size = girl.playerSize_Value, gauge = Gauge(girl);
            Engine.Step(key);
            return (girl.playerSize_Value - size, Gauge(girl) - gauge);
        }
        var first = Press(A);
        var same = Press(A);
        var other = Press(D);
        var back = Press(A);
        // The bubble also shrinks this much in the same frame: a first press gives 2 × 0.3 × 1.25
        // − 0.008 = 0.742, and a repeated key gives 0.375 − 0.008 = 0.367.
        const float decay = 0.008f;
        Assert.Equal(2 * 0.3f * 1.25f - decay, first.size, 3);
        Assert.Equal(0.3f * 1.25f - decay, same.size, 3);
        Assert.Equal(first.size, other.size, 3);
        Assert.Equal(first.size, back.size, 3);
        // Repeating a key raises the gauge by 1.49 to 3.01 more than switching keys does.
        Assert.InRange(same.gauge - other.gauge, 1.49f, 3.01f);
    }

    [Fact]
    public void MoreThan3SecondsInHighExhaustsThePlayerUntilTheSigh()
    {
        StartMatch();
        PlayerController_New girl = Player(1);
        // Up to 60 rounds of one A press and 0.1 s idle, ending once gauge-drain is heard; each
        // round that ends in High must show the exhausted sprite.
        for (int i = 0; i < 60 && !heard.Contains("play gauge-drain"); i++)
        {
            Press(1, [A]);
            Hold(0.1f);
            if (State(girl) == GaugeState.High) Assert.Equal("girl-normal-exhausted", Sprite("Player1"));
        }
        Assert.Equal(GaugeState.Exhausted, State(girl));
        Assert.Equal(0, Gauge(girl));
        Assert.True(Shown("Player1ExhaustedSpeech"));

        float size = girl.playerSize_Value;
        // While exhausted, alternating keys do not stop the shrinking; the sigh comes two seconds
        // later and returns the state to Low, after which keys grow the bubble again.
        Press(4, [A], [D]);
        Assert.True(girl.playerSize_Value < size);
        Assert.DoesNotContain("play girl-sigh", heard);
        Hold(2);
        Assert.Contains("play girl-sigh", heard);
        Assert.Equal(GaugeState.Low, State(girl));
        size = girl.playerSize_Value;
        Press(2, [A], [D]);
        Assert.True(girl.playerSize_Value > size);
    }

    [Fact]
    public void TogetherOver24APressShrinksTheOpponentsBubble()
    {
        StartMatch();
        PlayerController_New girl = Player(1), boy = Player(2);
        Press(16, [A], [D]);
        float size = girl.playerSize_Value;
        // Under the combined limit, player 2's press costs player 1 at most 0.01, about one frame
        // of shrinking.
        Engine.Step(RightArrow);
        Assert.InRange(girl.playerSize_Value, size - 0.01f, size);

        // Player 2 catches up until the sizes sum to more than 25; the idle step makes the
        // LeftArrow step a fresh press, which must cut player 1 by over 0.2.
        for (int i = 0; i < 30 && girl.playerSize_Value + boy.playerSize_Value <= 25; i++) Press(2, [LeftArrow], [RightArrow]);
        Engine.Step();
        size = girl.playerSize_Value;
        Engine.Step(LeftArrow);
        Assert.True(girl.playerSize_Value < size - 0.2f);
    }

    [Fact]
    public void TheOneAheadAt16FlexesAndGigglesAndSpritesAndBubblesShowWhoIsWinning()
    {
        StartMatch();
        Assert.Equal("girl-normal", Sprite("Player1"));
        // Assert.Equal on Vector3 compares the three floats exactly, since the struct does not
        // override Equals.
        Assert.Equal(new Vector3(-4, 1, 0), Find("Player1Bubble").transform.position);
        for (int i = 0; i < 40 && Player(1).playerSize_Value < 16; i++) Press(2, [A], [D]);
        Assert.True(Shown("Player1FlexSpeech"));
        Assert.Contains("play girl-giggle", heard);
        Assert.Equal("girl-winning", Sprite("Player1"));
        Assert.Equal(new Vector3(-3.2f, 1.5f, 0), Find("Player1Bubble").transform.position);
        Assert.Equal("boy-losing", Sprite("Player2"));
        Assert.Equal(new Vector3(4.8f, 0.5f, 0), Find("Player2Bubble").transform.position);
    }

    [Fact]
    public void ABubbleAt24PopsAndItsPlayerWins()
    {
        StartMatch();
        for (int i = 0; i < 60 && !heard.Contains("play bubble-pop"); i++) Press(2, [A], [D]);
        Assert.DoesNotContain(Engine.Objects, o => o.name == "Player1Bubble");
        Assert.Equal("pop-1", Sprite("Player1Pop"));
        Assert.True(Shown("Player1WinSpeech"));
        Assert.True(Shown("Player2LoseSpeech"));
        // Half a second on, player 2 shows boy-popped-3, and the result panel waits two more
        // seconds.
        Hold(0.5f);
        Assert.Equal("boy-popped-3", Sprite("Player2"));
        Assert.False(Shown("ResultPanel"));

        Hold(2);
        Assert.True(Shown("ResultPanel"));
        Assert.Equal("girl-wins", Sprite("ResultImage"));
        Assert.Equal(1, Find("ResultWindow").transform.localScale.x);
        Assert.False(Shown("Timer"));
        Assert.Contains("stop bgm", heard);
        Assert.Contains("play result", heard);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void PauseStopsTimeAndHidesTheHudButNotDuringTheCountdownAndResumeCountsDownAgain()
    {
        Load("GameScene");
        Hold(0.1f, A, LeftArrow);
        // Pausing during the countdown opens nothing; 2.2 seconds then get past the countdown.
        Click("PauseButton");
        Assert.False(Shown("PausePanel"));
        Hold(2.2f);

        Click("PauseButton");
        Assert.True(Shown("PausePanel"));
        Assert.Equal(0, Time.timeScale);
        Assert.True(Find("PostCamera").GetComponent<Volume>().enabled);
        Assert.False(Shown("Timer") || Shown("Buttons") || Shown("Gauge1") || Shown("Gauge2"));
        string timer = Timer;
        // At timeScale 0 neither the timer nor the bubble moves, yet the pause window reaches full
        // scale; DOTween.Step adds Time.deltaTime, here 0, unless SetUpdate(true) was given.
        Press(8, [A], [D]);
        Hold(1);
        Assert.Equal(timer, Timer);
        Assert.Equal(0, Player(1).playerSize_Value);
        Assert.Equal(1, Find("PauseWindow").transform.localScale.x);
        Assert.Equal(0, Find("PauseButton").transform.localScale.x);

        // Resume restores time, turns the post-processing Volume off, brings the HUD back and
        // reruns the countdown before the timer restarts.
        Click("ResumeButton");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Find("PostCamera").GetComponent<Volume>().enabled);
        Assert.True(Shown("Timer") && Shown("Buttons") && Shown("Gauge1") && Shown("Gauge2"));
        Assert.True(CountDownManager.Instance.isCountDown);
        Hold(2.2f);
        Assert.False(Shown("PausePanel"));
        Assert.Equal(1, Find("PauseButton").transform.localScale.x);
        Assert.True(TimerManager.Instance.timerRunning);
    }

    [Fact]
    public void HomeFadesOutToTheMenuAndANewGameWorksAgain()
    {
        StartMatch();
        Click("PauseButton");
        Click("PauseHomeButton");
        // Home gives back normal time at once so the fade can run; the alpha is near 0.5 after
        // half a second, and the menu is active 1.1 seconds after the click.
        Assert.Equal(1, Time.timeScale);
        Hold(0.5f);
        Assert.InRange(Find("FadePanel").GetComponent<UnityEngine.UI.Image>().color.a, 0.4f, 0.6f);
        Hold(0.6f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        Hold(3);
        Hold(0.1f, A, LeftArrow);
        Hold(1.5f);
        PassCountdown();
        Assert.True(TimerManager.Instance.timerRunning);
        Press(4, [A], [D]);
        Assert.True(Player(1).playerSize_Value > 0);
    }

    [Fact]
    public void RReloadsTheSceneWithItsOwnSingletonsEvenWhilePaused()
    {
        StartMatch();
        Press(4, [A], [D]);
        Click("PauseButton");
        // R reloads even while paused and puts timeScale back to 1, so GameScene is reported
        // loaded a second time.
        Hold(0.1f, R);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(2, heard.Count(h => h == "scene GameScene"));
        Assert.True(Shown("HowToPlayPanel"));

        PassCountdown();
        // Each singleton's Instance must be the component from the reloaded scene, not one from
        // the first load.
        GameObject managers = Find("Managers");
        Assert.Same(managers.GetComponent<UIManager>(), UIManager.Instance);
        Assert.Same(managers.GetComponent<CountDownManager>(), CountDownManager.Instance);
        Assert.Same(managers.GetComponent<TimerManager>(), TimerManager.Instance);
        Assert.Same(Find("BGM").GetComponent<BGMManager>(), BGMManager.Instance);
        Assert.True(TimerManager.Instance.timerRunning);
        Assert.Equal(0, Player(1).playerSize_Value);
    }

    [Fact]
    public void TheEarlierPlayerControllerShrinksIdleBubblesAndGaugesClampsBothBubblesAtTheSameSizeAndPopsAGaugeAt100()
    {
        // No scene here: Reset clears the engine, heard takes every report, and the controller's
        // fields are set from name and value pairs.
        Engine.Reset();
        Engine.Report = heard.Add;
        GameObject players = new GameObject("Players");
        PlayerController controller = Scenes.Set(players.AddComponent<PlayerController>(), "player1Gauge_Value", 10f,
            "player1Size_Value", 2f, "player2Size_Value", 2.9f, "player2_KeyCode_1", LeftArrow, "player2_KeyCode_2", RightArrow,
            "player1Gauge_GameObject", new GameObject("Gauge1"), "player1GaugeHandBar_GameObject", new GameObject("Hand1"),
            "player2GaugeHandBar_GameObject", new GameObject("Hand2"), "player1Bubble_GameObject", new GameObject("Bubble1"),
            "player2Bubble_GameObject", new GameObject("Bubble2"), "_audioSource", players.AddComponent<AudioSource>(), "_bubblePop", new AudioClip { name = "bubble-pop" });
        Hold(1);
        Assert.True(Field<float>(controller, "player1Gauge_Value") < 10);
        Assert.True(Field<float>(controller, "player1Size_Value") < 2);
        Press(2, [LeftArrow], [RightArrow]);
        // Player 2 starts at 2.9 and, after the presses, is still at most 3.
        Assert.True(Field<float>(controller, "player2Size_Value") <= 3);

        // A full gauge pops within one frame: objects destroyed during a frame leave
        // Engine.Objects at its end, so Gauge1 and Bubble1 are gone, and bubble-pop is the only
        // report.
        Scenes.Set(controller, "player1Gauge_Value", 100f);
        Engine.Step();
        Assert.Equal(new[] { "play bubble-pop" }, heard);
        Assert.Equal(new[] { "Players", "Hand1", "Hand2", "Bubble2" }, Engine.Objects.Select(o => o.name));
        Assert.True(Field<bool>(controller, "isGameEnd"));
    }
}
