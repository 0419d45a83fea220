using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.KeyCode;

// The engine stand-in is static state: tests run one at a time, and each loads its scene afresh.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play
{
    // What played, stopped, was logged or loaded, in order.
    protected readonly List<string> heard = new List<string>();

    protected void Load(string scene)
    {
        Engine.Reset();
        Engine.Report = heard.Add;
        // A fixed seed keeps random behaviour, such as blinking, the same on every run.
        UnityEngine.Random.InitState(7);
        Scenes.Register();
        SceneManager.LoadScene(scene);
        // One step so Start runs before the test looks at anything.
        Engine.Step();
    }

    protected void StartMatch()
    {
        Load("GameScene");
        PassCountdown();
    }

    // Both players hold their keys through the how-to-play panel, then the countdown runs out.
    protected static void PassCountdown()
    {
        Hold(0.1f, A, LeftArrow);
        Hold(2.2f);
    }

    protected static void Hold(float seconds, params KeyCode[] keys)
    {
        // Rounds to whole frames, so very short spans may step zero frames.
        for (int frame = 0; frame < Math.Round(seconds / Engine.FrameTime); frame++) Engine.Step(keys);
    }

    // Each press holds the next of the turns for 3 frames, then lets go for 1.
    protected static void Press(int times, params KeyCode[][] turns)
    {
        for (int i = 0; i < times; i++)
        {
            // Turns cycle by i % length, so [A], [D] alternates keys. Each press takes 4 frames.
            Hold(3 * Engine.FrameTime, turns[i % turns.Length]);
            Engine.Step();
        }
    }

    protected static GameObject Find(string name) => Engine.Objects.First(o => o.name == name);
    protected static bool Shown(string name) => Find(name).activeInHierarchy;
    /// <summary>
    /// Tries the UI Image first, then the SpriteRenderer.
    /// </summary>
    protected static string Sprite(string name) => Find(name).GetComponent<Image>()?.sprite?.name ?? Find(name).GetComponent<SpriteRenderer>().sprite?.name;
    protected static void Click(string name) => GameObject.Find(name).GetComponent<Button>().onClick.Invoke();

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    protected static PlayerController_New Player(int side) => Find("Player" + side).GetComponent<PlayerController_New>();
}
