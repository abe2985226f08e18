/*
 * Plays clips through the object's AudioSource; coin sounds are chosen by index into coinSounds.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public AudioClip[] coinSounds;

	public void PlayOneShot(AudioClip clip)
	{
		GetComponent<AudioSource>().PlayOneShot(clip);
	}

	public void PlayCoinSound(int index)
	{
		PlayOneShot(coinSounds[index]);
	}
}
