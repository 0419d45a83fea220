// Plain stand-in for the Unity engine's frame loop and scene loading (UnityEngine, UnityEngine.SceneManagement),
// not Unity itself. Engine is the host's handle on it: it registers scenes, steps frames with the keys held,
// lists the scene's objects and hears what plays, what is logged and Quit.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60;

        // Each sound that plays or stops, each Debug message, each scene load and Quit, as they happen.
        public static Action<string> Report = _ => { };

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int frame, activeScene = -1, pendingScene = -1;
        internal static bool loading;

        public static IReadOnlyList<GameObject> Objects => objects;

        // Registers a scene; its build index is the order of registration.
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        // Destroys every object and forgets the scenes, the time and the keys.
        public static void Reset()
        {
            objects.ToList().ForEach(Kill);
            coroutines.Clear();
            doomed.Clear();
            DOTween.tweens.Clear();
            scenes.Clear();
            frame = 0;
            activeScene = pendingScene = -1;
            Time.now = 0;
            Time.timeScale = 1;
            Input.held.Clear();
            Input.previous.Clear();
        }

        // One frame: input edges, Starts, Updates, due coroutines and Invokes, tweens, deferred destroys, a pending scene load.
        public static void Step(params KeyCode[] held)
        {
            frame++;
            Input.previous = Input.held;
            Input.held = new HashSet<KeyCode>(held);
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.now += Time.deltaTime;

            foreach (MonoBehaviour behaviour in Behaviours())
                if (!behaviour.started && behaviour.Running)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            foreach (MonoBehaviour behaviour in Behaviours())
                if (behaviour.started && behaviour.Running)
                    behaviour.Send("Update");

            coroutines.RemoveAll(c => c.done || c.owner == null);
            foreach (Coroutine coroutine in coroutines.ToList())
                if (!coroutine.done && frame >= coroutine.frame && Time.now >= coroutine.wakeTime - 1e-6)
                    coroutine.Advance();

            DOTween.Step();

            doomed.ToList().ForEach(Kill);
            doomed.Clear();

            if (pendingScene >= 0) Load();
        }

        static MonoBehaviour[] Behaviours() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();

        // After SetActive: wakes what is now active under root, and stops what is not.
        internal static void Refresh(GameObject root)
        {
            foreach (GameObject o in objects.Where(o => root == null || o.IsUnder(root)).ToList())
                foreach (MonoBehaviour behaviour in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (o.activeInHierarchy) behaviour.Wake();
                    else
                    {
                        behaviour.onEnableSent = false;
                        StopCoroutines(behaviour);
                    }
                }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines)
                if (coroutine.owner == owner && !coroutine.isInvoke) coroutine.done = true;
        }

        static void Kill(Object obj)
        {
            obj.destroyed = true;
            if (obj is Component component) component.gameObject.components.Remove(component);
            if (obj is GameObject root)
                foreach (GameObject o in objects.Where(o => o.IsUnder(root)).ToList())
                {
                    objects.Remove(o);
                    o.destroyed = true;
                    o.components.ForEach(c => c.destroyed = true);
                }
        }

        internal static void Load(int index)
        {
            if (index >= 0 && index < scenes.Count) pendingScene = index;
        }

        internal static int IndexOf(string name) => scenes.FindIndex(s => s.name == name);

        static void Load()
        {
            objects.ToList().ForEach(Kill);
            activeScene = pendingScene;
            pendingScene = -1;
            Report("scene " + scenes[activeScene].name);
            loading = true;
            scenes[activeScene].build();
            loading = false;
            Refresh(null);
        }

        internal static Scene ActiveScene => new Scene { name = activeScene >= 0 ? scenes[activeScene].name : null, buildIndex = activeScene };
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.Load(Engine.IndexOf(sceneName));
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);
        public static Scene GetActiveScene() => Engine.ActiveScene;
    }
}
