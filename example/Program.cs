// The example host: registers MainMenu and GameScene, loads MainMenu, then reads commands from standard input,
// one a line ('#' starts a comment):
//   <seconds> [KeyCode ...]   hold those keys (none: hold nothing) for that many seconds of frames
//   click <name>              click the Button on the named object, if it is shown
//   show                      print a line for each shown object: its sprite or text, alpha, scale and position
// It prints each scene load, sound, Debug message and Quit as they happen, and ends at the end of the input or on Quit.
using System;
using System.Globalization;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

bool quit = false;
Engine.Report = message =>
{
    Console.WriteLine(message);
    quit |= message == "quit";
};
Scenes.Register();
SceneManager.LoadScene("MainMenu");
Engine.Step();

string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    if (words[0] == "show") Show();
    else if (words[0] == "click" && words.Length == 2)
    {
        Button button = GameObject.Find(words[1])?.GetComponent<Button>();
        if (button == null) Console.WriteLine($"cannot click {words[1]}: it is not shown");
        else button.onClick.Invoke();
    }
    else if (float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)
        && words.Skip(1).All(word => Enum.TryParse(word, out KeyCode _)))
    {
        KeyCode[] keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray();
        for (int frame = 0; frame < Math.Round(seconds / Engine.FrameTime) && !quit; frame++) Engine.Step(keys);
    }
    else Console.WriteLine($"cannot read: {line}");
}

static void Show()
{
    Console.WriteLine($"-- {SceneManager.GetActiveScene().name} at {Time.time:0.##} s");
    foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
    {
        Image image = o.GetComponent<Image>();
        string shown = image?.sprite?.name ?? o.GetComponent<SpriteRenderer>()?.sprite?.name
            ?? o.GetComponent<TMP_Text>()?.text ?? o.GetComponent<SkeletonGraphic>()?.AnimationState.GetCurrent(0)?.Name;
        if (shown == null) continue;
        float alpha = (image?.color.a ?? 1) * (o.GetComponent<CanvasGroup>()?.alpha ?? 1);
        Console.WriteLine($"   {o.name}: {shown}, alpha {alpha:0.##}, scale {o.transform.localScale.x:0.##}, at {o.transform.position}");
    }
}
