// The game's start: the engine's part for the first scene, then the player loop, driven by lines
// from standard input until its end or `quit`:
//   click Component.Method   calls that public method of an active component, as a Button's OnClick would
//   key KeyCode              presses a key for a frame
//   action Name              performs an input action
//   wait seconds             runs the loop
//   show                     prints the active scene and each active text with its object's name
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

StartScenes.Register();
EngineHost.Start();
EngineHost.RunFrames(1);

string line;
while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    string argument = words.Length > 1 ? words[1].Trim() : "";
    switch (words[0])
    {
        case "quit":
            return;
        case "click":
            Click(argument);
            EngineHost.RunFrames(1);
            break;
        case "key":
            if (Enum.TryParse(argument, true, out KeyCode key)) EngineHost.PressKey(key);
            else Console.WriteLine($"no key {argument}");
            EngineHost.RunFrames(2);
            break;
        case "action":
            if (EngineHost.FindAction(argument) != null) EngineHost.PerformAction(argument);
            else Console.WriteLine($"no action {argument}");
            EngineHost.RunFrames(2);
            break;
        case "wait":
            EngineHost.RunSeconds(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
            break;
        case "show":
            Console.WriteLine($"scene: {EngineHost.ActiveSceneName}");
            foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
                Console.WriteLine($"  {text.name}: {text.text}");
            break;
        default:
            Console.WriteLine("commands: click Component.Method, key KeyCode, action Name, wait seconds, show, quit");
            break;
    }
}

static void Click(string target)
{
    string[] parts = target.Split('.');
    MonoBehaviour component = parts.Length == 2
        ? UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == parts[0] && c.isActiveAndEnabled)
        : null;
    MethodInfo method = component?.GetType().GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
    if (method == null) Console.WriteLine($"no active {target}");
    else method.Invoke(component, null);
}
