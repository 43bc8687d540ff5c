/*
 * Static wrapper over PlayerPrefs in which every save writes the value and flushes it to disk
 * immediately. LoadData reads a key back according to the requested type.
 */
using UnityEngine;
public class DataManager
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void SaveData(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    public static void SaveData(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static void SaveData(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        PlayerPrefs.Save();
    }

    public static void SaveData(string key, bool value)
    {
        // PlayerPrefs has no bool type, so booleans are stored as 1 or 0.
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static T LoadData<T>(string key, T defaultValue = default)
    {
        // A missing key returns the caller's default before any type check, so an unsupported T
        // throws only when the key exists.
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }

        if (typeof(T) == typeof(int))
        {
            return (T)System.Convert.ChangeType(PlayerPrefs.GetInt(key), typeof(T));
        }
        else if (typeof(T) == typeof(float))
        {
            return (T)System.Convert.ChangeType(PlayerPrefs.GetFloat(key), typeof(T));
        }
        else if (typeof(T) == typeof(string))
        {
            return (T)System.Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T));
        }
        else if (typeof(T) == typeof(bool))
        {
            // Any stored int other than 1 reads back as false.
            return (T)System.Convert.ChangeType(PlayerPrefs.GetInt(key) == 1, typeof(T));
        }

        // Types other than int, float, string and bool, such as double or long, end up here.
        throw new System.NotSupportedException("Unsupported data type");
    }
}
