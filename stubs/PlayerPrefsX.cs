// Replacement for PlayerPrefsX, outside code that can't be had here: the one call the scripts make, over PlayerPrefs.
using UnityEngine;

public static class PlayerPrefsX
{
    public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);
}
