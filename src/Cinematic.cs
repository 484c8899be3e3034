/*
 * Subtitle data for a video cutscene: each text-language slot of m_subs holds timed lines, and
 * FindText picks one for the current playback time.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cinematic{
	public string m_uid;
	public string m_videoFile;
	public string[] m_audioFiles;
	public List<CinematicText>[] m_subs;
	public float m_ratio;

	/// <summary>
	/// Returns the first line of the current text language whose start ≤ time &lt; end, or null in
	/// a gap.
	/// </summary>
	public CinematicText FindText(float time){
		for(int i=0;i<m_subs[G.m_game.m_optionLanguageText].Count;i++){
			CinematicText text=m_subs[G.m_game.m_optionLanguageText][i];
			if(time>=text.m_start && time<text.m_end){
				return text;
			}
		}
		return null;
	}
}

public class CinematicText{
	public float m_start;
	public float m_end;
	public string m_text;
}
