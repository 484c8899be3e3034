/// <summary>
/// What a scene object does once it arrives: m_type 1 select, 2 selectEx, 3 label, 4 door, 5 use,
/// 6 use on label, 7 post, 8 walk; m_state 1 walking, 2 playing its anim.
/// </summary>
public class Message
{
	public int m_type;
	public int m_state;
	public SceneObj m_sceneObj;
	public Player m_player;
	public SubObj m_subObj;
	public Anim m_anim;
	public int m_dir = -1;
	public int m_frame = -2;
	public string m_post = string.Empty;
	public Goal m_goal;
	public int m_curGoalState = -1;
	public string m_dialog = string.Empty;
	public int m_sentence;

	public Message()
	{
	}
}
