/// <summary>
/// A named point with coordinates, a speed and a pause length.
/// </summary>
public class Spot
{
	public string m_name;
	public int m_x;
	public int m_y;
	public int m_speed;
	public float m_pause;

	public Spot()
	{
	}
}
