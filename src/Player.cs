using System.Collections.Generic;

/// <summary>
/// A player: the object it controls and the items of its inventory.
/// </summary>
public class Player
{
	public string m_uid = string.Empty;
	public Obj m_obj;
	public SceneObj m_sceneObj;
	public bool m_hasScroll;
	public bool m_hasSmooth;
	public List<Obj> m_items = new List<Obj>();

	public Player()
	{
	}

	public void AddItem(Obj obj)
	{
		if (obj != null && !m_items.Contains(obj))
			m_items.Add(obj);
	}

	public void RemoveItem(Obj obj)
	{
		m_items.Remove(obj);
	}

	public bool HasItem(Obj obj)
	{
		return obj != null && m_items.Contains(obj);
	}
}
