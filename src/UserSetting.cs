/*
 * Device settings stored as JSON in PlayerPrefs under SETTINGS and changed through UserManager's
 * setters.
 */
using UnityEngine;
using System;

[Serializable]
public class UserSetting {
    public bool musicOn;
    public bool soundOn;

    //Game
    public float cameraSensitivity;
    public int cameraEffect;
}
