using System.Collections.Generic;

public class Scenario
{
	public Box[] m_boxes = new Box[0];

	public Scenario()
	{
	}

	public Box FindBox(int id)
	{
		for (int i = 0; i < m_boxes.Length; i++)
		{
			if (m_boxes[i].m_id == id)
				return m_boxes[i];
		}
		return null;
	}

	/// <summary>
	/// Only an entered box can succeed; any other is refused with an alert that lists its
	/// unsolved sources, as destiny does.
	/// </summary>
	public void Success(int id)
	{
		Box box = FindBox(id);
		if (box == null)
			return;

		if (!box.m_enter)
		{
			string errors = string.Empty;
			for (int i = 0; i < box.m_sources.Length; i++)
			{
				if (!box.m_sources[i].m_success)
					errors += box.m_sources[i].m_id.ToString() + ",";
			}
			string msg = "success failed (box not started) #" + box.m_id.ToString() + "/" + errors;
			G.Alert(msg);
			G.m_game.Log(msg);
			return;
		}

		box.m_success = true;
		G.m_game.Log("success ok #" + box.m_id.ToString());
	}

	/// <summary>
	/// Enters every box whose sources have all succeeded; a destiny source counts only for the
	/// target it chose. A cinematic box starts its cinematic as it is entered.
	/// </summary>
	public void OnUpdate()
	{
		for (int i = 0; i < m_boxes.Length; i++)
		{
			Box box = m_boxes[i];
			if (box.m_enter)
				continue;

			bool ready = true;
			for (int j = 0; j < box.m_sources.Length && ready; j++)
			{
				Box source = box.m_sources[j];
				ready = source.m_success &&
					(source.m_type != Box.TYPE.DESTINY || System.Array.IndexOf(source.m_targets, box) != -1);
			}
			if (!ready)
				continue;

			box.m_enter = true;
			if (box.m_type == Box.TYPE.CINEMATIC)
				G.m_game.m_cinematicPlayer.PrePlay(box);
		}
	}
}
