using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds objects as a scene file holds them: the serialized references that the test does not
/// give are filled with new child objects carrying the engine component asked for (a text, an
/// image, a slider, a plain object...), and Awake runs once all is set.
/// </summary>
public static class Scenery
{
    private static readonly Type[] Wired = { typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(TMP_Text), typeof(TextMeshProUGUI),
        typeof(Image), typeof(Slider), typeof(Button), typeof(Toggle), typeof(TMP_Dropdown), typeof(Canvas), typeof(CanvasGroup), typeof(AudioSource),
        typeof(MeshRenderer), typeof(Camera), typeof(BoxCollider) };

    /// <summary>A new object with T, its serialized fields set by name before the rest is wired.</summary>
    public static T Make<T>(string name = null, Transform parent = null, params (string field, object value)[] fields) where T : Component
    {
        T made = null;
        EngineHost.BuildScene(() =>
        {
            var go = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            made = go.GetComponent<T>() ?? go.AddComponent<T>();
            foreach (var (field, value) in fields) EngineHost.Set(made, field, value);
            foreach (Component c in go.GetComponents<MonoBehaviour>()) Wire(c);
        });
        return made;
    }

    /// <summary>Fills the null serialized engine references of a script with new children.</summary>
    public static void Wire(Component script)
    {
        for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(script) is UnityEngine.Object o && o != null) continue;
                Type type = f.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : f.FieldType;
                if (!Wired.Contains(type)) continue;
                var child = new GameObject(f.Name, typeof(RectTransform));
                child.transform.SetParent(script.transform, false);
                f.SetValue(script, type == typeof(GameObject) ? child : type == typeof(Transform) || type == typeof(RectTransform) ? child.transform : child.AddComponent(type));
            }
    }
}
