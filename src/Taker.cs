using UnityEngine;

/// <summary>
/// Pairs an object to take with its duration and target inventory cell.
/// </summary>
public class Taker
{
	public Obj		m_obj;		// object/item to take
	public float	m_time;		// duration
	public int		m_x;		// inventory [x,y]
	public int		m_y;

	public Taker()
	{
	}
};
