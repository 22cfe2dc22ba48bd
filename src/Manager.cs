/*
 * Generic singleton base for Photon behaviours. The first instance to wake becomes the static
 * Instance and runs ManagerAwake, and any later duplicate component is destroyed at once.
 */
using UnityEngine;

public abstract class Manager<T> : Photon.PunBehaviour where T : Manager<T> {


    public static T Instance;

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = (T)this;
            ManagerAwake();
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    protected virtual void ManagerAwake()
    {

    }

    /// <summary>
    /// Return instance of this manager
    /// </summary>
    /// <returns></returns>
    public static T GetInstance()
    {
        return Instance;
    }
}
