/*
 * Groups a grid of sprites and passes Begin, End and visibility changes on to every sprite in
 * m_sprites.
 */
using UnityEngine;

public class BackgroundSprite
{
	public int				m_rowCount;
	public int				m_colCount;

	public int				m_width;
	public int				m_height;

	public Sprite[]			m_sprites;

	public BackgroundSprite()
	{
	}

	public void Begin(Asset asset)
	{
		for (int i = 0; i < m_sprites.Length; i++)
			m_sprites[i].Begin(asset);
	}

	public void End()
	{
		for (int i = 0; i < m_sprites.Length; i++)
			m_sprites[i].End();
	}

	public int GetCount()
	{
		return m_sprites.Length;
	}

	public void SetVisible(bool visible)
	{
		for (int i = 0; i < m_sprites.Length; i++)
			m_sprites[i].m_visible = visible;
	}

	public bool IsVisible()
	{
		// Only the first sprite is read, so the array must hold at least one; SetVisible keeps all
		// flags equal.
		return m_sprites[0].m_visible;
	}
};
