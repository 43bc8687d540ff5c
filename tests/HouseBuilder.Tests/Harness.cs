using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in has global state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean engine, clean PlayerPrefs and the game's static fields reset, and
/// ends with no exception thrown inside the player loop.
/// </summary>
public abstract class GameTest : IDisposable
{
    private static Dictionary<FieldInfo, object> initialStatics;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), $"hb-prefs-{Environment.ProcessId}.json"));
        EngineHost.Reset();
        EngineHost.Quiet = true;
        ResetStatics();
    }

    /// <summary>
    /// The game's static fields as their initializers left them: values again, and a fresh object
    /// where the initializer made one (a type initializer runs only once in a process).
    /// </summary>
    private static void ResetStatics()
    {
        initialStatics ??= typeof(DependencyManager).Assembly.GetTypes()
            .SelectMany(t => new[] { t, t.BaseType }).Where(t => t != null && !t.ContainsGenericParameters && t.Assembly == typeof(DependencyManager).Assembly).Distinct()
            .SelectMany(t => { RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly); })
            .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (var (field, value) in initialStatics)
            field.SetValue(null, value == null || value is string || value is Delegate || value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType(), true));
    }

    public virtual void Dispose() => Assert.Empty(EngineHost.Exceptions);

    /// <summary>Starts the game as the start example does and runs its first frame.</summary>
    protected static void Boot()
    {
        StartScenes.Register();
        EngineHost.Start();
        EngineHost.RunFrames(1);
    }

    /// <summary>The vectors are within that distance of each other.</summary>
    protected static void Near(Vector3 expected, Vector3 actual, float within = 2e-3f) => Assert.True((expected - actual).magnitude < within, $"{expected} != {actual}");

    protected static AudioSource Music => EngineHost.Get<AudioSource>(DependencyManager.audioManager, "musicSource");
    protected static bool Loading => EngineHost.Get<GameObject>(DependencyManager.sceneLoader, "loadingScreen").activeSelf;
    protected static string Text(string objectName) => GameObject.Find(objectName).GetComponent<TMPro.TMP_Text>().text;
}
