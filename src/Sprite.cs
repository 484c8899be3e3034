using UnityEngine;

/// <summary>
/// One image of the graphics pack. Begin reads it into a texture and a material; an offset of 0
/// means no art, and the texture stays blank.
/// </summary>
public class Sprite
{
	public int m_offset;
	public int m_size;
	public int m_width;
	public int m_height;
	public bool m_visible = true;
	public Texture2D m_texture;
	public Material m_material;

	public Sprite()
	{
	}

	public void Begin(Asset asset)
	{
		m_texture = new Texture2D(m_width, m_height);
		if (m_offset != 0)
		{
			asset.Seek(m_offset);
			m_texture.LoadImage(asset.ReadBytes(m_size));
		}
		m_material = new Material(G.m_game.GetShader(SHADER.ALPHAPRE));
		m_material.mainTexture = m_texture;
	}

	public void End()
	{
		m_material = null;
		m_texture = null;
	}
}
