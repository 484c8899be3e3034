// Stands in for the Unity engine's loading and sound classes, which are not here. WWW reads a
// local file at once; a clip's and a movie's length come from the WAV header of their file, and
// both play in step with Time.time. Nothing is heard or shown.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW
	{
		public string url;
		public string error;
		public byte[] bytes;

		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			try
			{
				bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public AudioClip audioClip { get { return new AudioClip(bytes); } }
		public MovieTexture movie { get { return new MovieTexture(bytes); } }

		// Seconds of sound a WAV file holds: its data chunk's size over the byte rate of its fmt chunk.
		public static float WavLength(byte[] data)
		{
			int byteRate = 0, dataSize = 0;
			for (int i = 12; data != null && i + 8 <= data.Length; )
			{
				string id = System.Text.Encoding.ASCII.GetString(data, i, 4);
				int size = BitConverter.ToInt32(data, i + 4);
				if (id == "fmt " && i + 16 <= data.Length) byteRate = BitConverter.ToInt32(data, i + 16);
				if (id == "data") dataSize = size;
				i += 8 + size + (size & 1);
			}
			return byteRate == 0 ? 0f : (float)dataSize / byteRate;
		}
	}

	public class AudioClip
	{
		public float length;

		public AudioClip(byte[] data)
		{
			length = WWW.WavLength(data);
		}
	}

	public class AudioSource
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		private float m_start = -1f;

		public void Play()
		{
			m_start = Time.time;
		}

		public void Stop()
		{
			m_start = -1f;
		}

		public bool isPlaying
		{
			get { return m_start >= 0f && clip != null && (loop || Time.time - m_start < clip.length); }
		}

		public float time
		{
			get
			{
				if (m_start < 0f || clip == null || clip.length <= 0f) return 0f;
				float t = Time.time - m_start;
				return loop ? t % clip.length : Math.Min(t, clip.length);
			}
		}
	}

	public class MovieTexture : Texture
	{
		public float duration;
		private float m_start = -1f;

		public MovieTexture(byte[] data)
		{
			duration = WWW.WavLength(data);
		}

		public void Play() { m_start = Time.time; }
		public void Stop() { m_start = -1f; }
		public bool isPlaying { get { return m_start >= 0f && Time.time - m_start < duration; } }
	}
}
