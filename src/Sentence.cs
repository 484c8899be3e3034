using System.IO;

/// <summary>
/// One line of a dialog's tree: its text, who says it, its voice, the sentences that follow it
/// and the ids of the sentences it shows once said.
/// </summary>
public class Sentence
{
	public int m_id;
	public bool m_choice;
	public bool m_visible;		// visibility as loaded
	public bool m_curVisible;
	public bool m_visited;
	public int m_onShow;		// box id, 0 none
	public Term m_text;
	public string m_speaker = string.Empty;
	public SentenceVoice m_voice;
	public int[] m_shows = new int[0];
	public Sentence[] m_children = new Sentence[0];

	public Sentence()
	{
	}

	public Sentence FindSentence(int id)
	{
		for (int i = 0; i < m_children.Length; i++)
		{
			if (m_children[i].m_id == id)
				return m_children[i];
			Sentence sentence = m_children[i].FindSentence(id);
			if (sentence != null)
				return sentence;
		}
		return null;
	}

	public void Reset()
	{
		m_visited = false;
		m_curVisible = m_visible;
		for (int i = 0; i < m_children.Length; i++)
			m_children[i].Reset();
	}

	/// <summary>
	/// True when every sentence of this tree that shows id has been visited.
	/// </summary>
	public bool MutualShowDone(int id)
	{
		if (!m_visited && System.Array.IndexOf(m_shows, id) != -1)
			return false;
		for (int i = 0; i < m_children.Length; i++)
		{
			if (!m_children[i].MutualShowDone(id))
				return false;
		}
		return true;
	}

	/// <summary>
	/// A sentence whose show box exists and is not entered yet cannot succeed it now.
	/// </summary>
	public bool IsWaitingSuccess()
	{
		Box box = G.m_game.m_scenario.FindBox(m_onShow);
		return box != null && !box.m_enter;
	}

	public void SerializeSavegame(Stream stream)
	{
		G.WriteBool(stream, m_visited);
		G.WriteBool(stream, m_curVisible);
		for (int i = 0; i < m_children.Length; i++)
			m_children[i].SerializeSavegame(stream);
	}

	public void DeserializeSavegame(Asset asset)
	{
		m_visited = asset.ReadBool();
		m_curVisible = asset.ReadBool();
		for (int i = 0; i < m_children.Length; i++)
			m_children[i].DeserializeSavegame(asset);
	}
}
