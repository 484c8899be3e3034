/*
 * Loads queued sound and video files one at a time. Only the head item ever gets a WWW, and later
 * items wait until it finishes and is removed. Update polls the head each frame and mirrors its
 * progress. When the load is done, it hands the result to the item's sound or, for a video box, to
 * the game's cinematic player, unless the item was cancelled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads queued files one after the other through WWW and hands each finished one to its sound
/// or to the cinematic player.
/// </summary>
public class FileBehavior : MonoBehaviour
{
	public List<FileItem> m_items = new List<FileItem>();
	public float m_time;		// seconds the queue has been busy
	public float m_progress;

	void Awake()
	{
		G.m_fileBehavior = this;
	}

	public bool IsBusy()
	{
		return m_items.Count > 0;
	}

	public void OpenSoundFile(Sound sound, string path)
	{
		FileItem item = new FileItem();
		item.m_sound = sound;
		item.m_path = path;
		m_items.Add(item);
	}

	public void OpenVideoFile(Box box, string path)
	{
		FileItem item = new FileItem();
		item.m_box = box;
		item.m_path = path;
		m_items.Add(item);
	}

	/// <summary>
	/// Cancelling does not stop a load in progress. The item still loads to the end, and its result
	/// is then dropped instead of being played.
	/// </summary>
	public void Cancel(Sound sound)
	{
		for (int i = 0; i < m_items.Count; i++)
		{
			if (m_items[i].m_sound == sound)
				m_items[i].m_cancelled = true;
		}
	}

	void Update()
	{
		if (m_items.Count == 0)
		{
			// Both counters return to 0 whenever the queue is empty, so m_time measures only the
			// current busy stretch.
			m_time = 0f;
			m_progress = 0f;
			return;
		}
		m_time += Time.deltaTime;

		FileItem item = m_items[0];
		if (item.m_www == null)
			item.m_www = new WWW("file://" + item.m_path);
		item.m_progress = item.m_www.progress;
		m_progress = item.m_progress;
		if (!item.m_www.isDone)
			return;

		m_items.RemoveAt(0);
		// A null error becomes empty so that the video branch can test it against string.Empty.
		string error = (item.m_www.error == null) ? string.Empty : item.m_www.error;
		if (item.m_sound != null)
		{
			if (!item.m_cancelled)
				item.m_sound.PostPlay(item.m_www, error);
		}
		else if (item.m_cancelled)
			G.m_game.m_cinematicPlayer.PostPlayCancel(item.m_box);
		else if (error != string.Empty)
			G.m_game.m_cinematicPlayer.PostPlayError(item.m_box);
		else
			G.m_game.m_cinematicPlayer.PostPlay(item.m_www, item.m_box);
	}
}
