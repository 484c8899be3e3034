/*
 * Holds the single running game, its device, font, shared materials and content paths, which
 * Initialize sets up from the host's folders. It also offers helpers the rest of the code shares:
 * opening files, the little-endian string and bool writing that Asset reads back, uid splitting,
 * random numbers, interpolation, word wrap and temporary render targets. Initialize must run
 * before LoadGame, because loading reads these paths and fills m_game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Globals of the running game and the helpers every part shares.
/// </summary>
public static class G
{
	public static Game m_game;
	public static Device m_device;
	public static FileBehavior m_fileBehavior;
	public static Font m_font;
	public static Sprite m_spriteLoading;
	public static Material m_materialOpaque;
	public static Material m_materialClearOpaque;
	public static bool m_isGameLoaded;

	// files under the host's content folder
	public static string m_pathGame;
	public static string m_pathGraphics;
	public static string m_pathSounds;
	public static string m_folderContentVideos;
	public static string m_pathSavegame;

	private static System.Random s_random = new System.Random();
	private static Material s_materialClearAlpha;

	public static void Initialize(int width, int height)
	{
		string content = Application.streamingAssetsPath + "/";
		m_pathGame = content + "game.dat";
		m_pathGraphics = content + "graphics.dat";
		m_pathSounds = content + "sounds/";
		m_folderContentVideos = content + "videos/";
		m_pathSavegame = Application.persistentDataPath + "/savegame.dat";
		m_isGameLoaded = false;

		// The game and its view come before the device, whose constructor reads the view, and
		// before the materials and font, which take their shaders from the game.
		m_game = new Game();
		m_game.m_rcView = new Rectangle(0, 0, width, height);
		m_device = new Device();
		m_materialOpaque = new Material(m_game.GetShader(SHADER.OPAQUE));
		m_materialClearOpaque = new Material(m_game.GetShader(SHADER.OPAQUE));
		m_materialClearOpaque.color = Color.black;
		s_materialClearAlpha = new Material(m_game.GetShader(SHADER.OPAQUE));
		s_materialClearAlpha.color = new Color(0f, 0f, 0f, 0f);
		m_font = new Font();
		m_game.m_font = m_font;
		m_spriteLoading = new Sprite();
		m_spriteLoading.m_width = 256;
		m_spriteLoading.m_height = 256;
		m_spriteLoading.Begin(null);
	}

	/// <summary>
	/// Reads the game file, then restores the savegame when there is one, else enters the start
	/// scene.
	/// </summary>
	public static void LoadGame()
	{
		Asset asset = OpenAsset(m_pathGame);
		if (asset == null)
		{
			Debug.Log("cannot open " + m_pathGame);
			return;
		}
		// When the game file cannot be opened, m_isGameLoaded stays false and no scene is entered.
		m_game.LoadContent(asset);
		asset.Close();
		m_isGameLoaded = true;

		// A savegame enters its own saved scene, so Start runs only when no savegame can be
		// opened.
		Asset savegame = OpenAsset(m_pathSavegame);
		if (savegame != null)
		{
			m_game.DeserializeSavegame(savegame);
			savegame.Close();
		}
		else
		{
			m_game.Start();
		}
	}

	public static Asset OpenAsset(string path)
	{
		try
		{
			// Any failure to open the file gives null instead of an exception.
			return new Asset(File.OpenRead(path));
		}
		catch (Exception)
		{
			return null;
		}
	}

	public static void WriteString(Stream stream, string s)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(s);
		// The length is written as a little-endian 16-bit count, low byte first, which is how
		// Asset.ReadString reads it back: 300 bytes are written as 0x2C then 0x01.
		stream.WriteByte((byte)(bytes.Length & 0xFF));
		stream.WriteByte((byte)(bytes.Length >> 8));
		stream.Write(bytes, 0, bytes.Length);
	}

	public static void WriteBool(Stream stream, bool b)
	{
		stream.WriteByte(b ? (byte)1 : (byte)0);
	}

	/// <summary>
	/// Splits "scene.object"; without a '.' the scene is empty.
	/// </summary>
	public static void ParserUID(string uid, ref string scene, ref string obj)
	{
		// Only the first '.' splits the uid: "a.b.c" gives scene "a" and object "b.c".
		int i = uid.IndexOf('.');
		if (i == -1)
		{
			scene = string.Empty;
			obj = uid;
		}
		else
		{
			scene = uid.Substring(0, i);
			obj = uid.Substring(i + 1);
		}
	}

	public static int DirNameToDirIndex(string name)
	{
		AnimDir dir = new AnimDir();
		// This walks every direction id through a scratch AnimDir to compare its name, and returns
		// -1 when none matches.
		for (dir.m_id = 0; dir.m_id < AnimDir.COUNT; dir.m_id++)
		{
			if (dir.GetName() == name)
				return dir.m_id;
		}
		return -1;
	}

	public static int Rand(int n)
	{
		return s_random.Next(n);
	}

	public static int Rand(int min, int max)
	{
		// Next excludes its upper bound, so max + 1 makes max reachable: Rand(1, 3) gives 1, 2 or
		// 3.
		return s_random.Next(min, max + 1);
	}

	public static float Clamp(float f)
	{
		return (f < 0f) ? 0f : (f > 1f) ? 1f : f;
	}

	public static int Lerp(float t, int a, int b)
	{
		// Math.Round rounds halves to even: Lerp(0.5f, 0, 5) is 0 + Round(2.5) = 2.
		return a + (int)Math.Round((b - a) * t);
	}

	public static float Interp(float t, float a, float b, bool easeIn, bool easeOut)
	{
		if (easeIn && easeOut)
			t = t * t * (3f - 2f * t);
		else if (easeIn)
			t = t * t;
		else if (easeOut)
			t = 1f - (1f - t) * (1f - t);
		return a + (b - a) * t;
	}

	/// <summary>
	/// Word-wraps text into lines no wider than width; '\n' always breaks. Each line gets its text,
	/// its start index in text, its size and its offset below the first line.
	/// </summary>
	public static void BreakText(List<string> lines, List<int> breaks, List<Rectangle> rcs, List<Point> offsets, string text, Font font, int width)
	{
		int lineStart = 0;
		int lastSpace = -1;
		// The loop runs one step past the end so that the last line is always added. With a width
		// of 40 and 8-pixel cells, "ab cdefg" overflows at 'e', breaks at the space, and gives the
		// lines "ab" and "cdefg".
		for (int i = 0; i <= text.Length; i++)
		{
			if (i == text.Length || text[i] == '\n')
			{
				AddLine(lines, breaks, rcs, offsets, text, lineStart, i, font);
				lineStart = i + 1;
				lastSpace = -1;
				continue;
			}
			if (text[i] == ' ')
				lastSpace = i;
			// A line's first character is never tested, so each line takes at least one character
			// even when that character is wider than width, and the loop always moves on.
			if (i > lineStart && font.GetTextSize(text.Substring(lineStart, i - lineStart + 1)).x > width)
			{
				int cut = (lastSpace > lineStart) ? lastSpace : i;
				AddLine(lines, breaks, rcs, offsets, text, lineStart, cut, font);
				// A break at a space drops the space. A forced break in the middle of a word keeps
				// character i for the next line.
				lineStart = (cut == lastSpace) ? cut + 1 : cut;
				lastSpace = -1;
			}
		}
	}

	private static void AddLine(List<string> lines, List<int> breaks, List<Rectangle> rcs, List<Point> offsets, string text, int start, int end, Font font)
	{
		string line = text.Substring(start, end - start);
		Point size = font.GetTextSize(line);
		// Each offset is the line height times the number of lines already in the list, and that
		// count includes any lines the caller passed in.
		offsets.Add(new Point(0, lines.Count * size.y));
		lines.Add(line);
		breaks.Add(start);
		rcs.Add(new Rectangle(0, 0, size.x, size.y));
	}

	public static RenderTexture CreateRT()
	{
		// Returns a view-sized temporary target; each one must be handed back through ReleaseRT.
		return RenderTexture.GetTemporary(m_game.m_rcView.width, m_game.m_rcView.height);
	}

	/// <summary>
	/// Makes rt the render target and returns the previous one.
	/// </summary>
	public static RenderTexture SetRT(RenderTexture rt)
	{
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = rt;
		return previous;
	}

	public static void ReleaseRT(RenderTexture rt)
	{
		if (rt != null)
			RenderTexture.ReleaseTemporary(rt);
	}

	public static void ClearOpaqueRT()
	{
		GL.Clear(true, true, Color.black);
	}

	public static void ClearAlphaRT(Rectangle rc)
	{
		m_device.DrawSprite(s_materialClearAlpha, rc, 1f);
	}

	/// <summary>
	/// Hands the text to the host page's alert.
	/// </summary>
	public static void Alert(string text)
	{
		Application.ExternalCall("alert", text);
	}
}
