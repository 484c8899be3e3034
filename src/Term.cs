/*
 * Holds one localized string per language and expands it for display. Get takes the current
 * language's text, replaces {name} with a variable's value and [name] with an object's title, then
 * keeps the m_sub-th '|' section. GetParagraphs splits that result on '\x02'.
 */
using UnityEngine;

public class Term
{
	public string[]			m_values;		// for each language
	public int				m_sub;

	public Term()
	{
		// Sized from the game's language list, so G.m_game must exist before any Term is built.
		m_values = new string[G.m_game.m_languages.Length];
	}

	public string Get()
	{
		string text = m_values[G.m_game.m_optionLanguageText];

		// A missing translation gives an empty string, not null.
		if (text == null)
			return string.Empty;

		// check for {variable} expansion
		int start = 0;

		while ((start = text.IndexOf('{', start)) != -1)
		{
			int end = text.IndexOf('}', start);

			if (end == -1)
				break;

			Variable variable = G.m_game.FindVariable(text.Substring(start + 1, end - start - 1));

			if (variable == null)
			{
				// Unknown names stay in the text, and the scan resumes after the closing brace.
				start = end + 1;
				continue;
			}

			// replace with variable
			text = text.Substring(0, start) + variable.m_value + text.Substring(end + 1);
			// Skipping the inserted value stops braces inside it from expanding again: "{a}x" with
			// a="1" gives "1x" and resumes at index 1.
			start += variable.m_value.Length;
		}

		// check for [object] expansion
		start = 0;

		while ((start = text.IndexOf('[', start)) != -1)
		{
			int end = text.IndexOf(']', start);

			if (end == -1)
				break;

			Obj obj = G.m_game.FindObject(text.Substring(start + 1, end - start - 1));

			if (obj == null)
			{
				start = end + 1;
				continue;
			}

			// replace with obj title
			string title = obj.m_title.Get();
			text = text.Substring(0, start) + title + text.Substring(end + 1);
			start += title.Length;
		}

		// handle sub values
		string[] strings = text.Split('|');

		// A negative or too-large m_sub returns the whole expanded text, pipes included.
		if (m_sub >= 0 && m_sub < strings.Length)
			return strings[m_sub];

		return text;
	}

	public string[] GetParagraphs()
	{
		string source = Get();

		// return sub we're at
		string[] strings = source.Split('|');

		// Get has already chosen a section, so this changes source only if that section still
		// holds '|'.
		if (m_sub >= 0 && m_sub < strings.Length)
			source = strings[m_sub];

		if (source == string.Empty)
		{
			string[] arr = new string[1];
			arr[0] = string.Empty;
			return arr;
		}

		// handle paragraphs
		int count = 0;

		for (int x = 0; x < source.Length; x++)
			if (source[x] == '\x02')
				count++;

		if (count == 0)
		{
			string[] arr = new string[1];
			arr[0] = source;
			return arr;
		}

		// For "a\x02b\x02", count is 2 and the result is "a", "b" and a final empty string.
		string[] paragraphs = new string[count + 1];
		int start = 0, end = 0, i = 0;

		while ((end = source.IndexOf('\x02', end)) != -1)
		{
			paragraphs[i] = source.Substring(start, end - start);
			end++;
			start = end;
			i++;
		}
		
		paragraphs[i] = source.Substring(start);

		return paragraphs;
	}
}
