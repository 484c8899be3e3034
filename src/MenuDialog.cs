using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The open dialog: the sentence being said, paragraph by paragraph by its speaker, then the
/// menu of the choices that follow it.
/// </summary>
public class MenuDialog : Menu
{
	public Dialog m_dialog;
	public Sentence m_sentence;			// being said; null while the choices are shown
	public string[] m_paragraphs;
	public int m_indexParagraph;
	public float m_time;
	public float m_duration;
	public SceneObj m_speaker;
	public List<Sentence> m_choices = new List<Sentence>();
	public Sound m_voice = new Sound(Sound.TYPE.VOICE);
	public int m_lineHeight = 20;

	public MenuDialog()
	{
	}

	public bool IsActive()
	{
		return m_dialog != null;
	}

	public void Show(Dialog dialog, int index)
	{
		Sentence sentence = (index == 0) ? dialog.m_root : dialog.FindSentence(index);
		if (sentence == null)
			return;
		m_dialog = dialog;
		dialog.m_scriptEnter.Run();
		if (m_dialog == dialog)
			Say(sentence);
	}

	public void Hide()
	{
		if (m_dialog == null)
			return;
		Dialog dialog = m_dialog;
		StopSaying();
		m_dialog = null;
		m_sentence = null;
		m_choices.Clear();
		dialog.m_scriptExit.Run();
	}

	public void Say(Sentence sentence)
	{
		m_sentence = sentence;
		m_choices.Clear();
		m_paragraphs = sentence.m_text.GetParagraphs();
		m_indexParagraph = 0;
		Scene scene = G.m_game.GetScene();
		m_speaker = scene.FindObject(sentence.m_speaker);
		if (m_speaker == null)
			m_speaker = scene.m_voiceOverObj;
		ShowParagraph();
	}

	/// <summary>
	/// The paragraph shows for a time that grows with its length, at the pace m_optionSubtitle
	/// sets, and plays its voice.
	/// </summary>
	private void ShowParagraph()
	{
		string text = m_paragraphs[m_indexParagraph];
		m_speaker.m_sayText = text;
		if (m_speaker.m_message == null)
			m_speaker.SetCurAnim(m_speaker.m_defaultTalkAnim);
		float secondsPerChar = (G.m_game.m_optionSubtitle == SUBTITLE.SLOW) ? 0.09f :
			(G.m_game.m_optionSubtitle == SUBTITLE.FAST) ? 0.03f : 0.06f;
		m_time = 0f;
		m_duration = 1f + text.Length * secondsPerChar;

		m_voice.Stop();
		string path = (m_sentence.m_voice == null) ? string.Empty : m_sentence.m_voice.GetPath(m_indexParagraph);
		if (path != string.Empty)
		{
			m_voice.m_name = path;
			m_voice.PrePlay(1f);
		}
	}

	private void StopSaying()
	{
		m_voice.Stop();
		if (m_speaker == null)
			return;
		m_speaker.m_sayText = string.Empty;
		if (m_speaker.m_message == null)
			m_speaker.SetCurAnim(m_speaker.m_defaultStopAnim);
	}

	/// <summary>
	/// The said sentence is visited and shows its sentences; a visible sentence that is not a
	/// choice follows at once, else the visible choices (or the dialog's defaults) make the menu,
	/// and with none the dialog ends.
	/// </summary>
	private void EndSentence()
	{
		StopSaying();
		Sentence sentence = m_sentence;
		m_sentence = null;
		sentence.m_visited = true;
		for (int i = 0; i < sentence.m_shows.Length; i++)
			m_dialog.MutualShow(sentence.m_shows[i]);

		for (int i = 0; i < sentence.m_children.Length; i++)
		{
			if (!sentence.m_children[i].m_choice && sentence.m_children[i].m_curVisible)
			{
				Say(sentence.m_children[i]);
				return;
			}
		}
		for (int i = 0; i < sentence.m_children.Length; i++)
		{
			if (sentence.m_children[i].m_choice && sentence.m_children[i].m_curVisible)
				m_choices.Add(sentence.m_children[i]);
		}
		bool noChoice = (m_choices.Count == 0);
		for (int i = 0; noChoice && m_dialog.m_defaultIfEmptyIDs != null && i < m_dialog.m_defaultIfEmptyIDs.Length; i++)
		{
			Sentence other = m_dialog.FindSentence(m_dialog.m_defaultIfEmptyIDs[i]);
			if (other != null && other.m_curVisible)
				m_choices.Add(other);
		}
		if (m_choices.Count == 0)
			G.m_game.HideDialog();
	}

	private int GetMenuTop()
	{
		return G.m_game.m_rcView.height - m_choices.Count * m_lineHeight - 10;
	}

	/// <summary>
	/// A click goes on to the next paragraph, or picks the choice under it.
	/// </summary>
	public override void OnUpdate()
	{
		if (m_dialog == null)
			return;
		bool click = Input.GetMouseButtonDown(0);
		if (m_sentence != null)
		{
			m_time += G.m_game.m_elapsed;
			if (click || m_time >= m_duration)
			{
				if (m_indexParagraph + 1 < m_paragraphs.Length)
				{
					m_indexParagraph++;
					ShowParagraph();
				}
				else
				{
					EndSentence();
				}
			}
		}
		else if (click)
		{
			int y = Screen.height - (int)Input.mousePosition.y - GetMenuTop();
			if (y >= 0 && y / m_lineHeight < m_choices.Count)
				Say(m_choices[y / m_lineHeight]);
		}
	}

	public override void OnDraw()
	{
		if (m_dialog == null || m_sentence != null)
			return;
		for (int i = 0; i < m_choices.Count; i++)
			G.m_game.m_font.Draw(m_choices[i].m_text.Get(), 10, GetMenuTop() + i * m_lineHeight, Color.white);
	}
}
