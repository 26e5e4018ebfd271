using UnityEngine;

/// <summary>
/// Plays one of its clips, picked at random, through the AudioSource on the same object.
/// </summary>
public class RandomSoundTrigger : MonoBehaviour
{
	public AudioClip [] clips;
	public AudioSource source;

	void Awake()
	{
		if (!source)
		{
			source = GetComponent<AudioSource>();
		}
		if (!source)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
	}

	public void Play()
	{
		// With no clips the source plays whatever clip it already has.
		if (clips != null && clips.Length > 0)
		{
			source.clip = clips[Random.Range(0, clips.Length)];
		}
		source.Play();
	}
}
