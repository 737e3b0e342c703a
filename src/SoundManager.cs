using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	public AudioSource bgmSource;
	public AudioClip[] clips;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	public void PlayBGM(string clipName)
	{
		bgmSource.clip = System.Array.Find(clips, c => c.name == clipName);
		bgmSource.Play();
	}

	public void BGM_Mute(bool isMute)
	{
		bgmSource.mute = isMute;
	}
}
