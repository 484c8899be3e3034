/*
 * Runs the game from the camera: it ticks G.m_game only when a game is loaded and G.m_fileBehavior
 * is not busy. After rendering, it either draws the game or, once a busy load has run past 0.5 of
 * its time, draws a progress screen.
 */
using UnityEngine;

public class CameraBehavior : MonoBehaviour{
	void Start(){
	}
	void Update(){
		if(G.m_isGameLoaded && !G.m_fileBehavior.IsBusy()){
			G.m_game.OnUpdate();
		}
	}
	void OnPreRender(){
	}
	void OnPostRender(){
		if(G.m_isGameLoaded){
			if(G.m_fileBehavior.IsBusy()){
				if(G.m_fileBehavior.m_time>0.5f){
					// The int cast truncates, so a progress of 0.427 shows "42%".
					string text=((int)(G.m_fileBehavior.m_progress*100f)).ToString()+"%";
					Rectangle rc=new Rectangle(G.m_game.m_rcView.width/2-128,G.m_game.m_rcView.height/2-128,256,256);
					GL.Clear(true,true,Color.black);
					G.m_device.DrawSprite(G.m_spriteLoading.m_material,rc,1f);

					G.m_font.Draw(text,G.m_game.m_rcView.width/2-G.m_font.GetTextSize(text).x/2,rc.Bottom(),Color.white);
				}
			}else{
				G.m_game.OnPostRender();
			}
		}
	}
	void OnApplicationQuit(){
		// The game is saved when Unity quits, and G.LoadGame restores it.
		if(G.m_isGameLoaded){
			G.m_game.SaveGame();
		}
	}
}
