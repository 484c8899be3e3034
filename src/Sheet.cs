/// <summary>
/// Holds ordinary and event scene cells, together with a router.
/// </summary>
public class Sheet
{
	public SceneCell[] m_cells;
	public SceneCell[] m_eventCells;
	public Router m_router;

	public Sheet()
	{
	}
}
