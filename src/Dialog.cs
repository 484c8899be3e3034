/*
 * A dialog tree rooted at m_root: reset, savegame I/O and sentence lookup all pass down through
 * the root sentence.
 */
using UnityEngine;
using System.IO;

public class Dialog{
	public string m_uid;
	public Script m_scriptEnter;
	public Script m_scriptExit;
	public Sentence m_root;
	public int[] m_defaultIfEmptyIDs;

	public void Reset(){
		m_root.Reset();
	}
	public void SerializeSavegame(Stream stream){
		m_root.SerializeSavegame(stream);
	}
	public void DeserializeSavegame(Asset asset){
		m_root.DeserializeSavegame(asset);
	}
	public Sentence FindSentence(int id){
		// Id 0 means no sentence.
		if(id==0){
			return null;
		}
		if(m_root.m_id==id){
			return m_root;
		}
		return m_root.FindSentence(id);
	}
	/// <summary>
	/// Reveals the sentence only if the root reports the mutual show as done, the sentence exists,
	/// is not waiting for success and has not been visited. Revealing it also fires its m_onShow
	/// through the scenario.
	/// </summary>
	public void MutualShow(int idToShow){
		if(MutualShowDone(idToShow)){
			Sentence sentence=FindSentence(idToShow);
			if(sentence!=null){
				if(!sentence.IsWaitingSuccess()){
					if(!sentence.m_visited){
						sentence.m_curVisible=true;
						G.m_game.m_scenario.Success(sentence.m_onShow);
					}
				}
			}
		}
	}
	public bool MutualShowDone(int idToShow){
		return m_root.MutualShowDone(idToShow);
	}
}
