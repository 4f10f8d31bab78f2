/*
 * Survives scene loads and sets the mixer's exposed isSound parameter to 0 on enable, to -80 on
 * mute, and on unmute to the unmute field, which defaults to 0.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Immortal : MonoBehaviour
{

    public static Immortal instance = null;

    [SerializeField]
    private AudioMixer _audioMixed;
    private float unmute;
    private float mute = -80f;
    private string sound = "isSound";

    void OnEnable()
    {
        _audioMixed.SetFloat(sound, 0f);

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void MuteSound()
    {
        _audioMixed.SetFloat(sound, mute);
    }

    public void UnmuteSound()
    {
        _audioMixed.SetFloat(sound, unmute);

    }




}
