using System;

/// <summary>
/// An object of the game, shared by every scene that places it: its title, sub-objects, anims
/// and inventory icon.
/// </summary>
public class Obj
{
	public string m_uid = string.Empty;
	public Term m_title;
	public SubObj[] m_subObjs = new SubObj[0];
	public Anim[] m_anims = new Anim[0];
	public bool m_disabled;
	public bool m_bboxDetection;
	public bool m_killed;
	public Sprite m_icon;

	public Obj()
	{
	}

	public Anim FindAnim(string name)
	{
		for (int i = 0; i < m_anims.Length; i++)
		{
			if (String.Compare(m_anims[i].m_name, name, true) == 0)
				return m_anims[i];
		}
		return null;
	}

	public SubObj FindSubObj(string name)
	{
		for (int i = 0; i < m_subObjs.Length; i++)
		{
			if (String.Compare(m_subObjs[i].m_name, name, true) == 0)
				return m_subObjs[i];
		}
		return null;
	}

	/// <summary>
	/// The player whose inventory holds this object, or null.
	/// </summary>
	public Player GetPlayer()
	{
		for (int i = 0; i < G.m_game.m_players.Length; i++)
		{
			if (G.m_game.m_players[i].HasItem(this))
				return G.m_game.m_players[i];
		}
		return null;
	}
}
