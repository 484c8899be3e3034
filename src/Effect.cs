/*
 * A chain of post effects loaded from an asset and drawn over a texture. When there are several
 * items, Draw applies them in turn through two render targets that swap roles, so each item reads
 * the previous item's output. The final image is drawn with m_material after the previous render
 * target is restored.
 */
using UnityEngine;

public class Effect{
	public string m_uid;
	public EffectItem[] m_items;
	public Material m_material;

	/// <summary>
	/// Returns null for any name other than the two listed.
	/// </summary>
	public EffectItem NewEffect(string name){
		switch(name) {
		case "COLOR FILTER":return new EffectItem_ColorFilter(this);
		case "GRAYSCALE":return new EffectItem_Grayscale(this);
		}
		return null;
	}
	public void LoadContent(Asset asset){
		// The count is a short, and each item is stored as a name string followed by that item's
		// own data. A count of 0 leaves m_items and m_material null, so GetCount returns 0.
		int n=asset.ReadShort();
		if(n==0){
			return;
		}
		m_material=new Material(G.m_game.GetShader(SHADER.ALPHAPOST));
		m_material.color=new Color(1f,1f,1f,1f);
		m_items=new EffectItem[n];
		for(int i=0;i<n;i++){
			m_items[i]=NewEffect(asset.ReadString());
			m_items[i].LoadContent(asset);
		}
	}
	public void UnloadContent(){
		m_material=null;
		if(m_items!=null){
			for(int i=0;i<m_items.Length;i++){
				m_items[i].UnloadContent();
				m_items[i]=null;
			}
			m_items=null;
		}
	}
	public void Reset(){
		if(m_items!=null){
			for(int i=0;i<m_items.Length;i++){
				m_items[i].Reset();
			}
		}
	}
	public int GetCount(){
		return m_items==null?0:m_items.Length;
	}
	public void Begin(){
	}
	public void End(){
	}
	public void Draw(Texture texture,Rectangle rc,bool isSprite){
		if(GetCount()<=1){
			m_items[0].Draw(texture,rc,isSprite);
		}else{
			RenderTexture[] rts={G.CreateRT(),null};
			int rtIndex=0;
			RenderTexture rtOld=G.SetRT(rts[rtIndex]);			
			// Item 0 reads the source texture into rts[0]; later items swap targets. With three
			// items the writes go rts[0], rts[1], rts[0], and rts[0] is drawn last.
			for(int i=0;i<m_items.Length;i++){
				if(i>0){
					rtIndex=1-rtIndex;
					if(rts[rtIndex]==null){
						rts[rtIndex]=G.CreateRT();
					}
					G.SetRT(rts[rtIndex]);
					// Sprites clear only their rectangle's alpha, while opaque targets are cleared
					// whole.
					if(isSprite){
						G.ClearAlphaRT(rc);
					}else{
						G.ClearOpaqueRT();
					}
				}
				m_items[i].Draw(texture,rc,isSprite);
				texture=rts[rtIndex];
			}
			G.SetRT(rtOld);
			
			DrawPasses(texture,rc,true,-1);
			G.ReleaseRT(rts[0]);
			G.ReleaseRT(rts[1]);
		}
	}
	public void DrawPasses(Material material,Rectangle rc,bool updateUVs,int pass){
		if(updateUVs){
			G.m_device.BeginTempUVs(rc,G.m_game.m_rcView.width,G.m_game.m_rcView.height,false,false);
			// A pass of -1 draws every pass of the material; any other value draws that single
			// pass.
			if(pass==-1){
				G.m_device.DrawPasses(material,1f);
			}else{
				G.m_device.DrawPass(material,pass);
			}
			G.m_device.EndTempUVs();
		}else if(pass==-1){
			G.m_device.DrawPasses(material,1f);
		}else{
			G.m_device.DrawPass(material,pass);
		}
	}
	public void DrawPasses(Texture texture,Rectangle rc,bool updateUVs,int pass){
		m_material.mainTexture=texture;
		DrawPasses(m_material,rc,updateUVs,pass);
		m_material.mainTexture=null;
	}
	/// <summary>
	/// Draws once for each offset, setting _BlurOffsets before each draw.
	/// </summary>
	public void DrawPasses(Material material,Rectangle rc,bool updateUVs,int pass,params Vector2[] offsets){
		for(int i=0;i<offsets.Length;i++){
			material.SetVector("_BlurOffsets",new Vector4(offsets[i].x,offsets[i].y,0f,0f));
			DrawPasses(material,rc,updateUVs,pass);
		}
	}
}
