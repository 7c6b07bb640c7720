using UnityEngine;

/// <summary>
/// Wrapper added to an object for one of its audio sources.
/// </summary>
public class MiAudioSource : MonoBehaviour
{
	AudioSource m_audioSource;

	public static MiAudioSource miAudioSource(GameObject _gameObject, AudioSource _audioSource)
	{
		MiAudioSource miAudioSource = _gameObject.AddComponent<MiAudioSource>();
		miAudioSource.m_audioSource = _audioSource;
		return miAudioSource;
	}

	public void play()
	{
		m_audioSource.Play();
	}

	public void PlayOneShot(AudioClip _audioClip)
	{
		m_audioSource.PlayOneShot(_audioClip);
	}
}
