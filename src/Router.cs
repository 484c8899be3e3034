using System.Collections.Generic;

/// <summary>
/// Finds the shortest walk between two cells of its sheet, stepping over neighbouring cells,
/// diagonals included.
/// </summary>
public class Router
{
	// straight steps first, so that a straight way is kept among the shortest ones
	private static readonly int[,] STEPS = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 }, { 1, 1 }, { 1, -1 }, { -1, 1 }, { -1, -1 } };

	public Sheet m_sheet;
	private Dictionary<long, SceneCell> m_cellsByPlace = new Dictionary<long, SceneCell>();

	public Router(Sheet sheet)
	{
		m_sheet = sheet;
		for (int i = 0; i < sheet.m_cells.Length; i++)
			m_cellsByPlace.TryAdd(Place(sheet.m_cells[i].m_col, sheet.m_cells[i].m_row), sheet.m_cells[i]);
	}

	private static long Place(int col, int row)
	{
		return ((long)col << 32) | (uint)row;
	}

	public SceneCell FindCell(int col, int row)
	{
		SceneCell cell;
		return m_cellsByPlace.TryGetValue(Place(col, row), out cell) ? cell : null;
	}

	/// <summary>
	/// The cells to walk through after the start, ending on the target; null when the target is
	/// not on the sheet or cannot be reached. The start itself need not be on the sheet.
	/// </summary>
	public List<SceneCell> FindPath(int colFrom, int rowFrom, int colTo, int rowTo)
	{
		SceneCell target = FindCell(colTo, rowTo);
		if (target == null)
			return null;

		Dictionary<SceneCell, SceneCell> previous = new Dictionary<SceneCell, SceneCell>();
		Queue<SceneCell> queue = new Queue<SceneCell>();
		SceneCell start = FindCell(colFrom, rowFrom);
		if (start == null)
		{
			// off the sheet: start from the neighbouring cells
			start = new SceneCell();
			start.m_col = colFrom;
			start.m_row = rowFrom;
		}
		previous[start] = null;
		queue.Enqueue(start);

		while (queue.Count > 0)
		{
			SceneCell cell = queue.Dequeue();
			if (cell == target)
			{
				List<SceneCell> path = new List<SceneCell>();
				for (SceneCell c = cell; previous[c] != null; c = previous[c])
					path.Insert(0, c);
				return path;
			}
			for (int i = 0; i < 8; i++)
			{
				SceneCell next = FindCell(cell.m_col + STEPS[i, 0], cell.m_row + STEPS[i, 1]);
				if (next != null && !previous.ContainsKey(next))
				{
					previous[next] = cell;
					queue.Enqueue(next);
				}
			}
		}
		return null;
	}
}
