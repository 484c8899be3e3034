/*
 * A component holding overall and per-category loading progress values.
 */
using UnityEngine;

public class WebForm:MonoBehaviour{
	public float m_progress=0f;
	public float m_progressGame=0f;
	public float m_progressGraphics=0f;
	public float m_progressSounds=0f;

	void Start(){
	}
}
