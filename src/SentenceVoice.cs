/*
 * Voice file paths for a sentence, kept per language, read using the audio-language option.
 */
using UnityEngine;
using System.Collections.Generic;

public class SentenceVoice{
	public List<string>[] m_paths;

	public SentenceVoice(){
		m_paths=new List<string>[G.m_game.m_languages.Length];
		for(int i=0;i<m_paths.Length;i++){
			m_paths[i]=new List<string>();
		}
	}
	/// <summary>
	/// Returns an empty string when either the language index or the path index is out of range.
	/// </summary>
	public string GetPath(int index){
		if(G.m_game.m_optionLanguageAudio>=m_paths.Length){
			return string.Empty;
		}
		if(index<0 || index>=m_paths[G.m_game.m_optionLanguageAudio].Count){
			return string.Empty;
		}
		return m_paths[G.m_game.m_optionLanguageAudio][index];
	}
}
