/// <summary>
/// Tracks progress through an ordered list of spots. Start and Stop both rewind to the first spot
/// and clear the pause state.
/// </summary>
public class SpotPath
{
	public Spot[] m_spots;
	public int m_index;
	public float m_pauseTime;
	public float m_pauseDuration;
	public bool m_paused;

	public SpotPath()
	{
	}

	public void Start()
	{
		m_index = 0;
		m_pauseDuration = 0f;
		m_paused = false;
	}

	public void Stop()
	{
		m_index = 0;
		m_pauseDuration = 0f;
		m_paused = false;
	}

	public void Pause()
	{
		// Toggles the pause state, so a second call resumes.
		m_paused = !m_paused;
	}
}
