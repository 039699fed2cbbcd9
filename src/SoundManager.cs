/*
 * Plays game sound effects: collision hits on their own source at a chosen volume, and win or
 * colour-swap clips on a shared source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource collision;
    public AudioSource others;
    public AudioClip win;
    public AudioClip death;
    public AudioClip colorSwap;

    public void PlayCollisionSound(float soundLevel = 0.5f)
    {
        collision.volume = soundLevel;
        collision.Play();
    }

    public void PlayWinSound()
    {
        // Assigning a new clip to the shared source and calling Play cuts off any clip still
        // playing on it.
        others.clip = win;
        others.Play();
    }

    public void PlayColorSwapSound()
    {
        others.clip = colorSwap;
        others.Play();
    }
}
