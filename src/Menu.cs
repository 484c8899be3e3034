/*
 * Base menu with empty update and draw hooks for subclasses to override.
 */
using UnityEngine;

public class Menu
{
	public Menu()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnDraw()
	{
	}
}
