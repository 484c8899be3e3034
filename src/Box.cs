/// <summary>
/// One box of the scenario graph. It is entered once its sources have succeeded, and succeeds
/// through scripts, a destiny, a shown choice or its cinematic.
/// </summary>
public class Box
{
	public enum TYPE
	{
		PUZZLE = 0,
		DESTINY,
		CINEMATIC
	}

	public int m_id;
	public TYPE m_type;
	public Box[] m_sources;
	public Box[] m_targets;
	public bool m_enter;
	public bool m_success;
	public bool m_initSuccess;
	public int m_initSuccessBox;		// id of the init-success box, 0 none
	public string m_cinematic = string.Empty;
	public string m_cinematicName = string.Empty;

	public Box()
	{
	}

	public bool HasInitSuccessBox()
	{
		return m_initSuccessBox != 0;
	}
}
