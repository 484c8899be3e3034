using UnityEngine;

/// <summary>
/// Text in fixed cells of a font texture: 16 columns of 16 rows of characters, each cell
/// m_cellWidth by m_cellHeight pixels.
/// </summary>
public class Font
{
	public int m_cellWidth = 8;
	public int m_cellHeight = 16;
	public Material m_material;

	public Font()
	{
		m_material = new Material(G.m_game.GetShader(SHADER.TEXT));
		m_material.mainTexture = new Texture2D(16 * m_cellWidth, 16 * m_cellHeight);
	}

	public void Draw(string text, int x, int y, Color color)
	{
		m_material.color = color;
		for (int i = 0; i < text.Length; i++)
		{
			int col = text[i] % 16;
			int row = (text[i] / 16) % 16;
			Rectangle rc = new Rectangle(x + i * m_cellWidth, y, m_cellWidth, m_cellHeight);
			G.m_device.DrawQuad(m_material, 0, rc, col / 16f, 1f - (row + 1) / 16f, (col + 1) / 16f, 1f - row / 16f, 1f);
		}
	}

	public Point GetTextSize(string text)
	{
		return new Point(text.Length * m_cellWidth, m_cellHeight);
	}
}
