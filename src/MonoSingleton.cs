/*
 * Gives each MonoBehaviour subclass T one shared Instance. The first T to Awake claims it and runs
 * Init. Otherwise Instance looks for an existing T in the scene, and failing that creates one
 * under the object named Main, returning null if Main is absent.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof (T)) as T;

                if (m_Instance == null && GameObject.Find("Main") != null)
                {
                    m_Instance = new GameObject(typeof (T).ToString(), typeof (T)).GetComponent<T>();
                    m_Instance.transform.parent = GameObject.Find("Main").transform;
                }
                // A created instance was set up by its own Awake; one found here has not awoken yet.
                else if (m_Instance != null) m_Instance.Init();
            }
            return m_Instance;
        }
    }

    private void Awake()
    {
        // Later copies do not replace or destroy the first; they just skip Init.
        if (m_Instance == null)
        {
            m_Instance = this as T;
            m_Instance.Init();
        }
    }


    public virtual void Init() { }

    private void OnApplicationQuit()
    {
        m_Instance = null;
    }

}
