/*
 * Base class for one step of an Effect, holding string parameters read from the asset, plus a
 * colour-filter step that tints through a row of a shared filter texture or falls back to
 * grayscale.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectItem{
	public Effect m_parent;
	public EFFECT m_type;
	public Dictionary<string,string> m_params;

	public virtual void LoadContent(Asset asset){
		// The data is a short count followed by that many key and value string pairs;
		// Dictionary.Add throws if a key appears twice.
		int n=asset.ReadShort();
		m_params=new Dictionary<string,string>();
		for(int i=0;i<n;i++){
			m_params.Add(asset.ReadString(),asset.ReadString());
		}
	}
	public virtual void UnloadContent(){
		m_params=null;
	}
	public virtual void Reset(){
	}
	public virtual void Draw(Texture texture,Rectangle rc,bool isSprite){
	}
}

public class EffectItem_ColorFilter: EffectItem{
	public Material m_material;
	public Material m_materialGray;
	public int m_index;
	public float m_row;
	public float m_opacity=1f;

	public EffectItem_ColorFilter(Effect parent){
		m_type=EFFECT.COLORFILTER;
		m_parent=parent;
	}
	public override void LoadContent(Asset asset){
		base.LoadContent(asset);
		m_material=new Material(G.m_game.GetShader(SHADER.COLORFILTER));
		m_materialGray=new Material(G.m_game.GetShader(SHADER.GRAYSCALE));
		// The Dictionary indexer throws if the "Style" parameter is absent.
		m_index=G.m_game.m_colorFilterNames[m_params["Style"]];
		// Maps index 1 to row 1.0 and index 2 to about 0.996, stepping by 1/255.
		m_row=1f-(m_index-1)/255f;
	}
	public override void UnloadContent(){
		m_material=null;
		m_materialGray=null;
		base.UnloadContent();
	}
	public override void Draw(Texture texture,Rectangle rc,bool isSprite){
		// Index 0 uses the grayscale material instead of the filter texture.
		if(m_index==0){
			m_materialGray.mainTexture=texture;
			m_parent.DrawPasses(m_materialGray,rc,false,-1);
			m_materialGray.mainTexture=null;
		}else{
			m_material.mainTexture=texture;
			m_material.SetTexture("_FilterTex",G.m_game.m_colorFilterTexture);
			m_material.SetFloat("_row",m_row);
			m_material.SetFloat("_opacity",m_opacity);
			m_parent.DrawPasses(m_material,rc,false,-1);
			m_material.mainTexture=null;
		}
	}
}
