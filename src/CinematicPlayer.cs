/*
 * Plays a cutscene video together with its separate audio track, then reports the box as
 * succeeded. PrePlay looks up the cinematic and starts opening the video file; PostPlay receives
 * the loaded WWW, starts the movie and sound, and sets m_isPlaying, which gates OnUpdate and
 * OnDraw. If there is no cinematic or no audio name for the audio language, the box succeeds at
 * once and PrePlay returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class CinematicPlayer{
	public Cinematic m_cinematic;
	public Box m_box;
	public Material m_material;
	public MovieTexture m_movie;
	public Rectangle m_rc;
	public bool m_isPlaying=false;
	public float m_time=0f;
	public Sound m_sound=new Sound(Sound.TYPE.CINEMATIC);

	public void Init(){
	}
	public bool IsActive(){
		return m_isPlaying;
	}
	/// <summary>
	/// Letterboxes the movie to fill the view at m_ratio. For a 1280x720 view with ratio 2.35, the
	/// width would be 1692, which is too wide, so the height becomes 544 and the rectangle is
	/// (0,88,1280,544).
	/// </summary>
	public void UpdateRect(){
		int w=(int)(G.m_game.m_rcView.height*m_cinematic.m_ratio);
		int h=G.m_game.m_rcView.height;
		if(w<=G.m_game.m_rcView.width){
			m_rc=new Rectangle((G.m_game.m_rcView.width-w)/2,0,w,G.m_game.m_rcView.height);
		}else{
			h=(int)(G.m_game.m_rcView.width/m_cinematic.m_ratio);
			w=G.m_game.m_rcView.width;
			m_rc=new Rectangle(0,(G.m_game.m_rcView.height-h)/2,G.m_game.m_rcView.width,h);
		}
	}
	public bool PrePlay(Box box){
		Stop();
		m_sound.Stop();

		Cinematic cinematic=G.m_game.FindCinematic(box.m_cinematic);
		if(cinematic==null){
			Success(box);
			return false;
		}
		m_sound.m_name=cinematic.m_audioFiles[G.m_game.m_optionLanguageAudio];
		if(m_sound.m_name==string.Empty){
			Success(box);
			return false;
		}
		m_sound.PrePlay(1f);
		G.m_fileBehavior.OpenVideoFile(box,G.m_folderContentVideos+cinematic.m_videoFile);
		return true;
	}
	public void PostPlay(WWW www,Box box){
		m_cinematic=G.m_game.FindCinematic(box.m_cinematic);
		m_box=box;
		m_movie=www.movie;
		m_material=new Material(G.m_game.GetShader(SHADER.OPAQUE));
		m_material.mainTexture=m_movie;
		UpdateRect();
		m_isPlaying=true;
		m_time=0f;
		m_movie.Play();
		m_sound.PostPlay(null,string.Empty);
	}
	public void PostPlayError(Box box){
		Success(box);
	}
	public void PostPlayCancel(Box box){
		Success(box);
	}
	public void Stop(){
		m_cinematic=null;
		m_box=null;
		m_material=null;
		if(m_movie!=null){
			m_movie.Stop();
			m_movie=null;
		}
		m_sound.Stop();
		m_isPlaying=false;
		m_time=0f;
	}
	public void Skip(){
		// Success runs before Stop, because Stop clears m_box.
		if(m_box!=null){
			Success(m_box);
			Stop();
		}
	}
	public void Success(Box box){
		box.m_success=true;
		G.m_game.OnCinematic(box.m_cinematicName);
	}
	public void OnUpdate(){
		if(!m_isPlaying){
			return;
		}
		// Subtitle time follows the audio clock, not the video.
		m_time=m_sound.m_audioSource.time;
		m_isPlaying=m_movie.isPlaying;
		if(!m_isPlaying){
			// A finished movie is handled like a user skip.
			Skip();
			return;
		}
	}
	public void OnDraw(){
		if(!m_isPlaying){
			return;
		}
		G.m_device.DrawSprite(m_material,m_rc,1f);
		if(G.m_game.m_optionSubtitle!=SUBTITLE.NONE){
			CinematicText text=m_cinematic.FindText(m_time);
			if(text!=null){
				List<string> lines=new List<string>();
				List<int> breaks=new List<int>();
				List<Rectangle> rcs=new List<Rectangle>();
				List<Point> offsets=new List<Point>();
				G.BreakText(lines,breaks,rcs,offsets,text.m_text,G.m_game.m_font,G.m_game.m_rcView.width);
				for(int i=0;i<lines.Count;i++){
					// Each broken line is centred horizontally; the last ends 20 pixels above the view bottom.
					int x=G.m_game.m_rcView.width/2-rcs[i].width/2;
					int y=G.m_game.m_rcView.height-(lines.Count-i)*rcs[i].height-20;
					G.m_game.m_font.Draw(lines[i],x,y,Color.white);
				}
			}
		}
	}
}
