/*
 * Holds the state of one file request: its path, download, target and progress.
 */
using UnityEngine;

public class FileItem{
	public string m_path=string.Empty;
	public Sound m_sound;
	public Box m_box;
	public WWW m_www;
	public bool m_cancelled;
	public float m_progress;
}
