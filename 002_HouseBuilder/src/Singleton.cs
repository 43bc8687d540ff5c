/*
 * Lazily resolves one instance of T. It first looks for an existing T in the loaded scenes;
 * failing that, it finds or creates a GameObject named after the type, keeps it across scene loads
 * and adds T to it. The result is cached in a static field until that object is destroyed.
 */
using UnityEngine;


public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T) FindObjectOfType(typeof (T));
                if (instance == null)
                {
                    var singletonObjectName = typeof (T).ToString();
                    var singletonObject = GameObject.Find(singletonObjectName);
                    if (singletonObject == null)
                    {
                        singletonObject = new GameObject();
                        singletonObject.name = singletonObjectName;
                    }
                    
                    DontDestroyOnLoad(singletonObject);

                    instance = singletonObject.AddComponent<T>();
                }
            }
            
            return instance;
        }
    }
}
