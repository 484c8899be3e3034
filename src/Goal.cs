/*
 * Steps a goal through an ordered array of states, with m_state -1 meaning inactive. StartGoal
 * enters state 0, and ToState, NextState and PreviousState run the current state's exit script,
 * then the target's enter script. Each start, stop and transition also clears this goal's delays
 * from the current scene. While m_locked is set, these calls do nothing.
 */
using UnityEngine;

public class Goal
{
	public string m_name;
	public GoalState[] m_states;
	public bool m_locked;
	public int m_state;

	public Goal()
	{
	}

	public void Begin()
	{
		m_state = -1;
	}

	public void End()
	{
		m_state = -1;
	}

	public int GetCount()
	{
		return m_states.Length;
	}

	public string GetStateName()
	{
		if (m_state < 0 || m_state >= GetCount())
			return string.Empty;
		return m_states[m_state].m_name;
	}

	public int FindState(string name)
	{
		for (int i = 0; i < m_states.Length; i++)
		{
			if (string.Compare(m_states[i].m_name, name, true) == 0)
				return i;
		}
		return -1;
	}

	public void StartGoal()
	{
		if (m_locked)
			return;

		RemoveDelays();
		m_state = 0;
		m_states[m_state].m_enter.Run();
	}

	public void StopGoal()
	{
		if (m_state == -1 || m_locked)
			return;

		m_state = -1;
		RemoveDelays();
	}

	public void ToState(int index)
	{
		if (m_state == -1 || m_locked)
			return;

		if (index < -1 || index >= GetCount())
			return;

		RemoveDelays();
		// Locking while the exit script runs makes any transition it requests do nothing.
		m_locked = true;
		m_states[m_state].m_exit.Run();
		m_locked = false;

		m_state = index;
		if (m_state != -1)
			m_states[m_state].m_enter.Run();
	}

	public void NextState()
	{
		if (m_state == -1 || m_locked)
			return;

		// With three states, NextState from index 2 runs its exit script and ends the goal at -1.
		if (m_state + 1 >= GetCount())
			ToState(-1);
		else
			ToState(m_state + 1);
	}

	public void PreviousState()
	{
		if (m_state <= 0 || m_locked)
			return;

		ToState(m_state - 1);
	}

	// Used internally for when the state changes
	public void RemoveDelays()
	{
		Scene scene = G.m_game.GetScene();
		if (scene != null)
			scene.RemoveDelays(this);
	}
}
