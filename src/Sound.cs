using UnityEngine;

/// <summary>
/// A sound file played through its AudioSource. PrePlay queues the file in FileBehavior, which
/// hands it back to PostPlay once loaded.
/// </summary>
public class Sound
{
	public enum TYPE
	{
		SOUND = 0,
		SONG,
		VOICE,
		CINEMATIC
	}

	public TYPE m_type;
	public string m_name = string.Empty;		// file
	public AudioSource m_audioSource = new AudioSource();
	public float m_volume = 1f;

	public Sound(TYPE type)
	{
		m_type = type;
		m_audioSource.loop = (type == TYPE.SONG);
	}

	public void PrePlay(float volume)
	{
		m_volume = volume;
		G.m_fileBehavior.OpenSoundFile(this, G.m_pathSounds + m_name);
	}

	/// <summary>
	/// A null www plays the clip already loaded; a cinematic's clip waits for its video.
	/// </summary>
	public void PostPlay(WWW www, string error)
	{
		if (error != string.Empty)
		{
			G.m_game.Log("sound " + m_name + ": " + error);
			m_audioSource.clip = null;			// nothing plays, not an older clip
			return;
		}
		if (www != null)
		{
			m_audioSource.clip = www.audioClip;
			if (m_type == TYPE.CINEMATIC)
				return;
		}
		m_audioSource.volume = m_volume;
		m_audioSource.Play();
	}

	public void Stop()
	{
		if (G.m_fileBehavior != null)
			G.m_fileBehavior.Cancel(this);
		m_audioSource.Stop();
	}
}
