/*
 * Draws textured quads with GL in a pixel space whose origin is the view's top left, and flips v
 * so textures come out upright. A pending quad and its UVs are kept as shared state. BeginTempUVs
 * points them at one rectangle mapped onto a view-sized texture, EndTempUVs puts back the whole
 * view with full UVs, and DrawPass and DrawPasses read them. DrawSprite of a background and
 * DrawView bracket an effect's drawing with that pair.
 */
using UnityEngine;

/// <summary>
/// Draws textured quads in view pixels through GL. DrawPass and DrawPasses draw the quad that
/// BeginTempUVs set, or the whole view.
/// </summary>
public class Device
{
	/// <summary>
	/// m_rcQuad and the four UVs hold the quad between BeginTempUVs and EndTempUVs. Outside such a
	/// pair they cover the whole view with UVs 0 to 1.
	/// </summary>
	public Rectangle m_rcQuad;
	public float m_u0, m_v0, m_u1, m_v1;

	public Device()
	{
		// This reads G.m_game.m_rcView, so the game and its view must exist before a Device is
		// made, which is the order G.Initialize uses.
		EndTempUVs();
	}

	public void DrawQuad(Material material, int pass, Rectangle rc, float u0, float v0, float u1, float v1, float alpha)
	{
		// A pass the material cannot set draws nothing.
		if (!material.SetPass(pass))
			return;
		Color color = material.color;
		// Color is a struct, so only this copy is faded and the material keeps its own color.
		color.a *= alpha;
		GL.PushMatrix();
		GL.LoadPixelMatrix(0, G.m_game.m_rcView.width, G.m_game.m_rcView.height, 0);
		GL.Begin(GL.QUADS);
		GL.Color(color);
		// The top edge gets v1 and the bottom edge gets v0, because texture v grows upward while
		// these pixel y values grow downward.
		GL.TexCoord2(u0, v1); GL.Vertex3(rc.x, rc.y, 0f);
		GL.TexCoord2(u1, v1); GL.Vertex3(rc.Right(), rc.y, 0f);
		GL.TexCoord2(u1, v0); GL.Vertex3(rc.Right(), rc.Bottom(), 0f);
		GL.TexCoord2(u0, v0); GL.Vertex3(rc.x, rc.Bottom(), 0f);
		GL.End();
		GL.PopMatrix();
	}

	public void DrawSprite(Material material, Rectangle rc, float alpha)
	{
		DrawQuad(material, 0, rc, 0f, 0f, 1f, 1f, alpha);
	}

	/// <summary>
	/// Each tile goes into its part of rc, through the effect when it has items.
	/// </summary>
	public void DrawSprite(BackgroundSprite background, Rectangle rc, Effect effect)
	{
		for (int row = 0; row < background.m_rowCount; row++)
		{
			for (int col = 0; col < background.m_colCount; col++)
			{
				Sprite sprite = background.m_sprites[row * background.m_colCount + col];
				// Integer division spreads the remainder so that tiles abut with no gaps: a width
				// of 100 over 3 columns starts them at 0, 33 and 66, with widths 33, 33 and 34.
				int x = rc.x + col * rc.width / background.m_colCount;
				int y = rc.y + row * rc.height / background.m_rowCount;
				Rectangle part = new Rectangle(x, y,
					rc.x + (col + 1) * rc.width / background.m_colCount - x,
					rc.y + (row + 1) * rc.height / background.m_rowCount - y);
				if (effect != null && effect.GetCount() > 0)
				{
					BeginTempUVs(part, G.m_game.m_rcView.width, G.m_game.m_rcView.height, false, false);
					effect.Draw(sprite.m_texture, part, true);
					EndTempUVs();
				}
				else
				{
					DrawSprite(sprite.m_material, part, 1f);
				}
			}
		}
	}

	public void DrawPass(Material material, int pass)
	{
		DrawQuad(material, pass, m_rcQuad, m_u0, m_v0, m_u1, m_v1, 1f);
	}

	public void DrawPasses(Material material, float alpha)
	{
		for (int pass = 0; pass < material.passCount; pass++)
			DrawQuad(material, pass, m_rcQuad, m_u0, m_v0, m_u1, m_v1, alpha);
	}

	/// <summary>
	/// Draws a render target over the whole view, through the effect when it has items.
	/// </summary>
	public void DrawView(RenderTexture texture, Effect effect)
	{
		if (effect == null || effect.GetCount() == 0)
		{
			G.m_materialOpaque.mainTexture = texture;
			DrawSprite(G.m_materialOpaque, G.m_game.m_rcView, 1f);
			G.m_materialOpaque.mainTexture = null;
			return;
		}
		BeginTempUVs(G.m_game.m_rcView, G.m_game.m_rcView.width, G.m_game.m_rcView.height, false, false);
		effect.Draw(texture, G.m_game.m_rcView, false);
		EndTempUVs();
	}

	public void BeginTempUVs(Rectangle rc, int width, int height, bool flipX, bool flipY)
	{
		m_rcQuad = rc;
		// This maps rc onto a width by height texture. In a 640 by 480 view, rc (0,0,320,240)
		// gives u from 0 to 0.5 and v from 0.5 to 1, which is the top-left quarter.
		m_u0 = (float)rc.x / width;
		m_u1 = (float)rc.Right() / width;
		m_v0 = 1f - (float)rc.Bottom() / height;
		m_v1 = 1f - (float)rc.y / height;
		if (flipX) { float u = m_u0; m_u0 = m_u1; m_u1 = u; }
		if (flipY) { float v = m_v0; m_v0 = m_v1; m_v1 = v; }
	}

	public void EndTempUVs()
	{
		m_rcQuad = G.m_game.m_rcView;
		m_u0 = 0f; m_v0 = 0f; m_u1 = 1f; m_v1 = 1f;
	}
}
