using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), $"hb-prefs-{Environment.ProcessId}.json"));
        EngineHost.Reset();
        EngineHost.Quiet = true;
        foreach (Type type in typeof(DependencyManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            Type reset = type.BaseType is { IsGenericType: true } b && !b.ContainsGenericParameters && b.Assembly == type.Assembly ? b : type;
            foreach (Type t in new[] { type, reset }.Distinct())
            {
                if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
                else foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
    }

    public virtual void Dispose() => Assert.Empty(EngineHost.Exceptions);

    /// <summary>Starts the game as the start example does and runs its first frame.</summary>
    protected static void Boot()
    {
        StartScenes.Register();
        EngineHost.Start();
        EngineHost.RunFrames(1);
    }

    protected static AudioSource Music => EngineHost.Get<AudioSource>(DependencyManager.audioManager, "musicSource");
    protected static bool Loading => EngineHost.Get<GameObject>(DependencyManager.sceneLoader, "loadingScreen").activeSelf;
    protected static string Text(string objectName) => GameObject.Find(objectName).GetComponent<TMPro.TMP_Text>().text;
}
