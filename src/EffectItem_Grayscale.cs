/*
 * Builds a material from the grayscale shader on load, binds each drawn texture to it for the
 * parent's DrawPasses, and destroys it on unload; Draw needs LoadContent first.
 */
using UnityEngine;

public class EffectItem_Grayscale : EffectItem
{
	public Material		m_material = null;

	public EffectItem_Grayscale( Effect parent )
	{
		m_type   = EFFECT.GRAYSCALE;
		m_parent = parent;
	}
	public override void LoadContent( Asset asset )
	{
		base.LoadContent( asset );
		m_material = new Material( G.m_game.GetShader(SHADER.GRAYSCALE) );
	}
	public override void UnloadContent()
	{
		Object.Destroy( m_material );
		m_material = null;
		base.UnloadContent();
	}
	public override void Draw( Texture texture, Rectangle rc, bool isSprite )
	{
		m_material.mainTexture = texture;
		m_parent.DrawPasses( m_material, rc, false, -1 );
		// Unbinds the caller's texture so the material keeps no reference to it between draws.
		m_material.mainTexture = null;
	}
}
