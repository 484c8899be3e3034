// Stands in for the authoring editor of the games, which is not here: it turns a readable JSON
// description of a game into game.dat and graphics.dat, in the layout Game.LoadContent reads.
// Images and masks are appended to graphics.dat and their offsets written (0 means none); the
// folders sounds/ and videos/ beside the description are copied beside game.dat.
// Usage: Editor GAME.json OUTPUT_FOLDER
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

public static class Editor
{
	static readonly string[] EVENTS = { "NONE", "SELECT", "SELECTEX", "LABEL", "DOOR", "USE", "USELABEL", "CELLIN",
		"CELLOUT", "SPOT", "POST", "ENTER", "EXIT", "CLICK", "DELAY", "FADE", "SWITCH", "CINEMATIC" };
	static readonly string[] DIRS = { "LEFT", "RIGHT", "FRONT", "BACK", "FL", "FR", "BL", "BR" };
	static readonly string[] BOXES = { "PUZZLE", "DESTINY", "CINEMATIC" };
	static readonly string[] SOUNDS = { "SOUND", "SONG", "VOICE", "CINEMATIC" };
	static readonly string[] SUBTITLES = { "NONE", "SLOW", "NORMAL", "FAST" };
	static readonly string[] COMMANDS = { "ELSE", "ELSEIF", "ELSEIFNOT", "END", "IF", "IFNOT", "RETURN", "GOTO" };
	const byte PLAIN = 255;		// an instruction that is no control word

	static BinaryWriter s_game;
	static BinaryWriter s_pack;
	static string s_folder;		// of the JSON file, where images are looked up
	static string[] s_languages;

	public static int Main(string[] args)
	{
		if (args.Length != 2)
		{
			Console.Error.WriteLine("usage: Editor GAME.json OUTPUT_FOLDER");
			return 2;
		}
		Build(args[0], args[1]);
		Console.WriteLine("wrote " + Path.Combine(args[1], "game.dat") + " and graphics.dat");
		return 0;
	}

	public static void Build(string jsonPath, string outputFolder)
	{
		s_folder = Path.GetDirectoryName(Path.GetFullPath(jsonPath));
		Directory.CreateDirectory(outputFolder);
		// a savegame follows the layout of the game it was written for
		File.Delete(Path.Combine(outputFolder, "savegame.dat"));
		// the sound and video files beside the description go with the game
		foreach (string folder in new[] { "sounds", "videos" })
		{
			if (!Directory.Exists(Path.Combine(s_folder, folder)) || Path.GetFullPath(outputFolder) == s_folder)
				continue;
			Directory.CreateDirectory(Path.Combine(outputFolder, folder));
			foreach (string file in Directory.GetFiles(Path.Combine(s_folder, folder)))
				File.Copy(file, Path.Combine(outputFolder, folder, Path.GetFileName(file)), true);
		}
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(jsonPath), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
		using (s_game = new BinaryWriter(File.Create(Path.Combine(outputFolder, "game.dat"))))
		using (s_pack = new BinaryWriter(File.Create(Path.Combine(outputFolder, "graphics.dat"))))
		{
			s_pack.Write(Encoding.ASCII.GetBytes("PACK"));	// offset 0 stays free for "none"
			WriteGame(doc.RootElement);
		}
	}

	static void WriteGame(JsonElement root)
	{
		List<string> languages = new List<string>();
		foreach (JsonElement e in Arr(root, "languages"))
			languages.Add(e.GetString());
		if (languages.Count == 0)
			languages.Add("EN");
		s_languages = languages.ToArray();
		Short(s_languages.Length);
		foreach (string language in s_languages)
			Str(language);
		Byte(Array.IndexOf(SUBTITLES, Get(root, "subtitle", "NORMAL")));

		WriteMap(root, "variables", v => Str(v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()));
		WriteMap(root, "colorFilters", v => Short(v.GetInt32()));

		WriteList(root, "boxes", b =>
		{
			Short(Get(b, "id", 0));
			Byte(Array.IndexOf(BOXES, Get(b, "type", "PUZZLE")));
			Bool(Get(b, "initSuccess", false));
			Short(Get(b, "initSuccessBox", 0));
			Str(Get(b, "cinematic", ""));
			Str(Get(b, "cinematicName", ""));
			WriteList(b, "sources", id => Short(id.GetInt32()));
			WriteList(b, "targets", id => Short(id.GetInt32()));
		});

		WriteList(root, "effects", e =>
		{
			Str(Get(e, "uid", ""));
			WriteList(e, "items", item =>
			{
				Str(Get(item, "type", ""));
				WriteMap(item, "params", v => Str(v.GetString()));
			});
		});

		WriteList(root, "objects", WriteObj);
		WriteList(root, "scenes", WriteScene);

		WriteList(root, "players", p =>
		{
			Str(Get(p, "uid", ""));
			Str(Get(p, "obj", ""));
			Bool(Get(p, "scroll", true));
			Bool(Get(p, "smooth", false));
			WriteList(p, "items", i => Str(i.GetString()));
		});

		WriteList(root, "dialogs", d =>
		{
			Str(Get(d, "uid", ""));
			WriteScript(d, "enter");
			WriteScript(d, "exit");
			WriteList(d, "defaultIfEmpty", id => Short(id.GetInt32()));
			WriteSentence(d.GetProperty("root"));
		});

		WriteList(root, "sounds", s =>
		{
			Byte(Array.IndexOf(SOUNDS, Get(s, "type", "SOUND")));
			Str(Get(s, "name", ""));
		});

		WriteList(root, "cinematics", c =>
		{
			Str(Get(c, "uid", ""));
			Str(Get(c, "video", ""));
			Short((int)Math.Round(Get(c, "ratio", 1.78) * 100));
			foreach (string language in s_languages)
			{
				JsonElement audio = PerLanguage(c, "audio", language);
				Str(audio.ValueKind == JsonValueKind.String ? audio.GetString() : "");
				JsonElement subs = PerLanguage(c, "subs", language);
				Short(subs.ValueKind == JsonValueKind.Array ? subs.GetArrayLength() : 0);
				foreach (JsonElement sub in Arr(subs))
				{
					s_game.Write(Get(sub, "start", 0));
					s_game.Write(Get(sub, "end", 0));
					Str(Get(sub, "text", ""));
				}
			}
		});

		JsonElement start = root.GetProperty("start");
		Str(Get(start, "scene", ""));
		Str(Get(start, "player", ""));
	}

	static void WriteObj(JsonElement o)
	{
		Str(Get(o, "uid", ""));
		Term(o, "title");
		Bool(Get(o, "disabled", false));
		Bool(Get(o, "bbox", false));
		bool hasIcon = o.TryGetProperty("icon", out JsonElement icon);
		Bool(hasIcon);
		if (hasIcon)
			Sprite(icon, 48, 48);
		int subObjCount = Arr(o, "subObjs").Count;
		WriteList(o, "subObjs", s =>
		{
			Str(Get(s, "name", ""));
			Term(s, "title");
		});
		WriteList(o, "anims", a =>
		{
			Str(Get(a, "name", ""));
			Short(Get(a, "fps", 10));
			Short(Get(a, "link", -1));
			Short(Get(a, "loop", 0));
			Short(Get(a, "rangeMin", 0));
			Short(Get(a, "rangeMax", 0));
			Short(Get(a, "rangeCount", 0));
			Byte(0);
			a.TryGetProperty("dirs", out JsonElement dirs);
			foreach (string dir in DIRS)
			{
				JsonElement frames = default;
				bool has = dirs.ValueKind == JsonValueKind.Object && dirs.TryGetProperty(dir, out frames);
				// a number stands for that many frames of the anim's own trim, with no art
				int count = !has ? 0 : frames.ValueKind == JsonValueKind.Number ? frames.GetInt32() : frames.GetArrayLength();
				Short(count);
				for (int i = 0; i < count; i++)
					WriteFrame(frames.ValueKind == JsonValueKind.Array ? frames[i] : a, subObjCount);
			}
		});
	}

	static void WriteFrame(JsonElement f, int subObjCount)
	{
		int[] trim = Ints(f, "trim", new[] { -16, -48, 32, 48 });
		Rect(trim);
		List<string> rows = new List<string>();
		foreach (JsonElement row in Arr(f, "mask"))
			rows.Add(row.GetString());
		if (rows.Count == 0)
		{
			s_game.Write(0);
			s_game.Write(0);
		}
		else
		{
			// one bit a pixel, row by row over the trim's width, highest bit first
			byte[] bits = new byte[(trim[2] * trim[3] + 7) / 8];
			for (int y = 0; y < rows.Count && y < trim[3]; y++)
			{
				for (int x = 0; x < rows[y].Length && x < trim[2]; x++)
				{
					int idx = y * trim[2] + x;
					if (rows[y][x] == '1')
						bits[idx / 8] |= (byte)(1 << (7 - idx % 8));
				}
			}
			s_game.Write(Append(bits));
			s_game.Write(bits.Length);
		}
		Sprite(f, trim[2], trim[3]);
		List<JsonElement> subRects = Arr(f, "subRects");
		for (int i = 0; i < subObjCount; i++)
			Rect(i < subRects.Count ? Ints(subRects[i]) : new int[4]);
	}

	static void WriteScene(JsonElement s)
	{
		Str(Get(s, "uid", ""));
		Str(Get(s, "song", ""));
		int width = Get(s, "width", 640), height = Get(s, "height", 480);
		Short(width);
		Short(height);
		Background(s.TryGetProperty("background", out JsonElement bg) ? bg : default, width, height);
		WriteLayers(s, "masks", 4, width, height);
		WriteLayers(s, "far", 2, width, height);
		Str(Get(s, "post", ""));
		Str(Get(s, "back", ""));

		WriteList(s, "objects", o =>
		{
			Str(Get(o, "obj", ""));
			Byte(Get(o, "visible", -1) + 1);
			Short(Get(o, "x", 0));
			Short(Get(o, "y", 0));
			Short(Get(o, "height3D", 0));
			int[] scale = Ints(o, "scale", new[] { 100, 100 });
			int[] zoom = Ints(o, "zoom", new[] { 100, 100 });
			Short(scale[0]); Short(scale[1]); Short(zoom[0]); Short(zoom[1]);
			int[] speed = Ints(o, "speed", new[] { 120, 80 });
			Short(speed[0]); Short(speed[1]);
			Str(Get(o, "stop", "STOP"));
			Str(Get(o, "talk", "TALK"));
			Str(Get(o, "walk", "WALK"));
			Str(Get(o, "anim", "STOP"));
			Byte(Array.IndexOf(DIRS, Get(o, "dir", "FRONT")) + 1);
			Str(Get(o, "flag", ""));
			WriteList(o, "sheets", WriteSheet);
			WriteList(o, "paths", p => WriteList(p, "spots", spot =>
			{
				Str(Get(spot, "name", ""));
				Short(Get(spot, "x", 0));
				Short(Get(spot, "y", 0));
				Short(Get(spot, "speed", 100));
				Short(Get(spot, "pause", 0));
			}));
		});

		WriteList(s, "labels", l =>
		{
			Str(Get(l, "name", ""));
			Rect(Ints(l, "rect", new int[4]));
			Term(l, "title");
			Bool(Get(l, "showTitle", true));
			Bool(Get(l, "forward", true));
		});
		WriteList(s, "doors", d =>
		{
			Str(Get(d, "name", ""));
			Rect(Ints(d, "rect", new int[4]));
			Term(d, "title");
		});
		WriteList(s, "events", e =>
		{
			Byte(Array.IndexOf(EVENTS, Get(e, "type", "NONE")));
			Str(Get(e, "p1", ""));
			Str(Get(e, "p2", ""));
			WriteScript(e, "script");
		});
		WriteList(s, "goals", g =>
		{
			Str(Get(g, "name", ""));
			WriteList(g, "states", state =>
			{
				Str(Get(state, "name", ""));
				WriteScript(state, "enter");
				WriteScript(state, "exit");
			});
		});
	}

	static void WriteLayers(JsonElement s, string name, int slots, int width, int height)
	{
		s.TryGetProperty(name, out JsonElement layers);
		for (int i = 0; i < slots; i++)
		{
			JsonElement layer = default;
			bool has = layers.ValueKind == JsonValueKind.Object && layers.TryGetProperty(((char)('A' + i)).ToString(), out layer);
			Bool(has);
			if (!has)
				continue;
			Background(layer, width, height);
			Bool(Get(layer, "visible", true));
			Short(Get(layer, "speed", 0));
			Str(Get(layer, "effect", ""));
		}
	}

	/// <summary>
	/// Every cell of "area" [col0, row0, col1, row1] plus the listed "cells", which may name a
	/// cell, make it an event cell or link it to the selection of an object.
	/// </summary>
	static void WriteSheet(JsonElement sheet)
	{
		SortedDictionary<(int, int), JsonElement> cells = new SortedDictionary<(int, int), JsonElement>();
		int[] area = Ints(sheet, "area", null);
		for (int row = area == null ? 0 : area[1]; area != null && row <= area[3]; row++)
			for (int col = area[0]; col <= area[2]; col++)
				cells[(row, col)] = default;
		foreach (JsonElement cell in Arr(sheet, "cells"))
			cells[(Get(cell, "row", 0), Get(cell, "col", 0))] = cell;
		Short(cells.Count);
		foreach (KeyValuePair<(int, int), JsonElement> cell in cells)
		{
			Short(cell.Key.Item2);
			Short(cell.Key.Item1);
			Bool(Get(cell.Value, "event", false));
			Str(Get(cell.Value, "name", ""));
			Str(Get(cell.Value, "selObj", ""));
			Str(Get(cell.Value, "selAnim", ""));
			Byte(Array.IndexOf(DIRS, Get(cell.Value, "selDir", "")) + 1);
		}
	}

	static void WriteSentence(JsonElement s)
	{
		Short(Get(s, "id", 0));
		Bool(Get(s, "choice", false));
		Bool(Get(s, "visible", true));
		Short(Get(s, "onShow", 0));
		Term(s, "text");
		Str(Get(s, "speaker", ""));
		foreach (string language in s_languages)
		{
			List<JsonElement> paths = Arr(PerLanguage(s, "voice", language));
			Short(paths.Count);
			foreach (JsonElement path in paths)
				Str(path.GetString());
		}
		WriteList(s, "shows", id => Short(id.GetInt32()));
		WriteList(s, "children", WriteSentence);
	}

	/// <summary>
	/// A script is a list of lines: a function and its parameters, or a control word (IF, IFNOT,
	/// ELSEIF, ELSEIFNOT, ELSE, END, RETURN). Parameters go by prefix: s: scene, o: object,
	/// d: dialog, p: player, sh: shader; anything else is an item, quoted with '' when it holds
	/// spaces or is empty. "box" names the scenario box the script belongs to.
	/// </summary>
	static void WriteScript(JsonElement parent, string name)
	{
		JsonElement script = default;
		bool has = parent.ValueKind == JsonValueKind.Object && parent.TryGetProperty(name, out script);
		List<JsonElement> lines = Arr(has && script.ValueKind == JsonValueKind.Object ? Prop(script, "lines") : script);
		Short(has && script.ValueKind == JsonValueKind.Object ? Get(script, "box", 0) : 0);

		List<Instruction> list = new List<Instruction>();
		Stack<List<int>> blocks = new Stack<List<int>>();
		foreach (JsonElement line in lines)
		{
			List<string> tokens = Tokens(line.GetString());
			Instruction ins = new Instruction();
			int command = Array.IndexOf(COMMANDS, tokens[0].ToUpperInvariant());
			if (command == -1)
			{
				ins.command = PLAIN;
			}
			else
			{
				ins.command = (byte)command;
				tokens.RemoveAt(0);
				if (COMMANDS[command] == "RETURN" || COMMANDS[command] == "GOTO")
				{
					ins.commandParam = tokens.Count > 0 ? tokens[0] : "";
					if (COMMANDS[command] == "GOTO")
						ins.firstGoto = int.Parse(ins.commandParam);
					tokens.Clear();
				}
				if (COMMANDS[command].StartsWith("ELSEIF"))
				{
					// the branch before an ELSEIF jumps over the rest of the block
					blocks.Peek().Add(list.Count);
					list.Add(new Instruction { command = (byte)Array.IndexOf(COMMANDS, "GOTO"), jumpsToEnd = true });
				}
				if (COMMANDS[command].StartsWith("IF"))
					blocks.Push(new List<int>());
				if (COMMANDS[command].StartsWith("IF") || COMMANDS[command].StartsWith("ELSE"))
					blocks.Peek().Add(list.Count);
				if (COMMANDS[command] == "END")
				{
					int end = list.Count;
					List<int> branches = blocks.Pop();
					for (int i = 0; i < branches.Count; i++)
					{
						Instruction branch = list[branches[i]];
						if (branch.jumpsToEnd)
						{
							branch.firstGoto = end + 1;
							continue;
						}
						string word = COMMANDS[branch.command];
						branch.firstGoto = branches[i] + 1;
						if (word == "ELSE")
						{
							branch.secondGoto = end + 1;
							continue;
						}
						// false goes to the next ELSEIF, past the next ELSE, or past the END
						int next = end + 1;
						for (int j = i + 1; j < branches.Count; j++)
						{
							Instruction other = list[branches[j]];
							if (other.jumpsToEnd)
								continue;
							next = COMMANDS[other.command] == "ELSE" ? branches[j] + 1 : branches[j];
							break;
						}
						branch.secondGoto = next;
					}
					ins.secondGoto = end + 1;
				}
			}
			if (tokens.Count > 0)
			{
				ins.function = tokens[0];
				for (int i = 1; i < tokens.Count; i++)
				{
					string token = tokens[i];
					int list_ = token.StartsWith("s:") ? 0 : token.StartsWith("o:") ? 1 : token.StartsWith("d:") ? 2 :
						token.StartsWith("p:") ? 3 : token.StartsWith("sh:") ? 4 : 5;
					if (token.Length > 0 && token[0] == (char)1)
					{
						list_ = 5;
						token = token.Substring(1);
					}
					else if (list_ < 5)
						token = token.Substring(token.IndexOf(':') + 1);
					ins.lists[list_].Add(token);
				}
			}
			list.Add(ins);
		}

		Short(list.Count);
		foreach (Instruction ins in list)
		{
			Short(ins.firstGoto);
			Short(ins.secondGoto);
			Byte(ins.command);
			Str(ins.commandParam);
			Str(ins.function);
			foreach (List<string> values in ins.lists)
			{
				Short(values.Count);
				foreach (string value in values)
					Str(value);
			}
		}
	}

	class Instruction
	{
		public int firstGoto, secondGoto;
		public byte command;
		public string commandParam = "", function = "";
		public bool jumpsToEnd;
		public List<string>[] lists = { new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>() };
	}

	/// <summary>
	/// Splits on spaces; '...' is one item, kept whole (marked so no prefix applies to it).
	/// </summary>
	static List<string> Tokens(string line)
	{
		List<string> tokens = new List<string>();
		int i = 0;
		while (i < line.Length)
		{
			if (line[i] == ' ')
			{
				i++;
				continue;
			}
			if (line[i] == '\'')
			{
				int end = line.IndexOf('\'', i + 1);
				if (end == -1)
					end = line.Length;
				tokens.Add("\u0001" + line.Substring(i + 1, end - i - 1));
				i = end + 1;
				continue;
			}
			int space = line.IndexOf(' ', i);
			if (space == -1)
				space = line.Length;
			tokens.Add(line.Substring(i, space - i));
			i = space;
		}
		return tokens;
	}

	// ---- pieces -------------------------------------------------------------------------------

	static void Background(JsonElement b, int width, int height)
	{
		int rows = Get(b, "rows", 1), cols = Get(b, "cols", 1);
		width = Get(b, "w", width);
		height = Get(b, "h", height);
		Short(rows);
		Short(cols);
		Short(width);
		Short(height);
		List<JsonElement> images = Arr(b, "images");
		for (int i = 0; i < rows * cols; i++)
			Sprite(i < images.Count ? images[i] : default, width / cols, height / rows);
	}

	/// <summary>
	/// An "image" file beside the JSON goes into the pack; without one the sprite is blank.
	/// </summary>
	static void Sprite(JsonElement e, int width, int height)
	{
		string image = e.ValueKind == JsonValueKind.String ? e.GetString() : Get(e, "image", "");
		if (image != "")
		{
			byte[] data = File.ReadAllBytes(Path.Combine(s_folder, image));
			s_game.Write(Append(data));
			s_game.Write(data.Length);
		}
		else
		{
			s_game.Write(0);
			s_game.Write(0);
		}
		Short(Get(e, "w", width));
		Short(Get(e, "h", height));
	}

	static int Append(byte[] data)
	{
		int offset = (int)s_pack.BaseStream.Position;
		s_pack.Write(data);
		return offset;
	}

	static void Term(JsonElement e, string name)
	{
		foreach (string language in s_languages)
		{
			JsonElement value = PerLanguage(e, name, language);
			Str(value.ValueKind == JsonValueKind.String ? value.GetString() : "");
		}
	}

	/// <summary>
	/// A value given once for every language, or as an object by language.
	/// </summary>
	static JsonElement PerLanguage(JsonElement e, string name, string language)
	{
		JsonElement value = Prop(e, name);
		if (value.ValueKind == JsonValueKind.Object)
			return Prop(value, language);
		return value;
	}

	static void WriteList(JsonElement e, string name, Action<JsonElement> write)
	{
		List<JsonElement> items = Arr(e, name);
		Short(items.Count);
		foreach (JsonElement item in items)
			write(item);
	}

	static void WriteMap(JsonElement e, string name, Action<JsonElement> write)
	{
		JsonElement map = Prop(e, name);
		List<JsonProperty> properties = new List<JsonProperty>();
		if (map.ValueKind == JsonValueKind.Object)
			properties.AddRange(map.EnumerateObject());
		Short(properties.Count);
		foreach (JsonProperty property in properties)
		{
			Str(property.Name);
			write(property.Value);
		}
	}

	static JsonElement Prop(JsonElement e, string name)
	{
		return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out JsonElement value) ? value : default;
	}

	static List<JsonElement> Arr(JsonElement e, string name)
	{
		return Arr(Prop(e, name));
	}

	static List<JsonElement> Arr(JsonElement e)
	{
		List<JsonElement> items = new List<JsonElement>();
		if (e.ValueKind == JsonValueKind.Array)
			items.AddRange(e.EnumerateArray());
		return items;
	}

	static string Get(JsonElement e, string name, string def)
	{
		JsonElement value = Prop(e, name);
		return value.ValueKind == JsonValueKind.String ? value.GetString() : def;
	}

	static int Get(JsonElement e, string name, int def)
	{
		JsonElement value = Prop(e, name);
		return value.ValueKind == JsonValueKind.Number ? value.GetInt32() : def;
	}

	static double Get(JsonElement e, string name, double def)
	{
		JsonElement value = Prop(e, name);
		return value.ValueKind == JsonValueKind.Number ? value.GetDouble() : def;
	}

	static bool Get(JsonElement e, string name, bool def)
	{
		JsonElement value = Prop(e, name);
		return value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False ? value.GetBoolean() : def;
	}

	static int[] Ints(JsonElement e, string name, int[] def)
	{
		JsonElement value = Prop(e, name);
		return value.ValueKind == JsonValueKind.Array ? Ints(value) : def;
	}

	static int[] Ints(JsonElement e)
	{
		return Arr(e).ConvertAll(v => v.GetInt32()).ToArray();
	}

	static void Rect(int[] rc)
	{
		for (int i = 0; i < 4; i++)
			Short(rc[i]);
	}

	static void Short(int value) { s_game.Write((short)value); }
	static void Byte(int value) { s_game.Write((byte)value); }
	static void Bool(bool value) { s_game.Write((byte)(value ? 1 : 0)); }

	static void Str(string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value);
		Short(bytes.Length);
		s_game.Write(bytes);
	}
}
