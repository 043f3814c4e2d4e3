using UnityEngine;

public class Singleton<T> where T : class, new()
{
    static T instance;

    public static T Instance
    {
        get { return instance ?? (instance = new T()); }
    }
}

/// <summary>
/// The instance is the last one awoken; with none alive, one is made on first use.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    static T instance;

    public static T Instance
    {
        get { return instance ? instance : (instance = new GameObject(typeof(T).Name).AddComponent<T>()); }
    }

    protected virtual void Awake()
    {
        instance = (T)this;
        Init();
    }

    public virtual void Init()
    {
    }
}
