/*
 * Plays the four interface clips as one-shots through a single AudioSource, so they can overlap.
 * instance points at the last SoundManager to wake and is null until one does.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource audioSource;
    public AudioClip buttonClick;
    public AudioClip buyIAP;
    public AudioClip buttonClosed;
    public AudioClip buttonPlay;

    void Awake()
    {
        instance = this;
    }

    public void SoundButtonClick()
    {
        audioSource.PlayOneShot(buttonClick);
    }

    public void Sound_BuyIAP()
    {
        audioSource.PlayOneShot(buyIAP);
    }

    public void SoundButtonClosed()
    {
        audioSource.PlayOneShot(buttonClosed);
    }

    public void Sound_ButtonPlay()
    {
        audioSource.PlayOneShot(buttonPlay);
    }
}
