/*
 * One named goal state, with scripts run on entry and exit.
 */
using UnityEngine;

public class GoalState
{
	public string m_name;
	public Script m_enter;
	public Script m_exit;

	public GoalState()
	{
	}
}
