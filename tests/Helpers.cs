using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// G is static: the tests run one after the other
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	static TestGame()
	{
		Host.s_rethrow = true;			// a test fails when the game throws
	}

	/// <summary>
	/// A bare game in memory, with its languages and nothing loaded.
	/// </summary>
	public static Game New(params string[] languages)
	{
		G.Initialize(640, 480);
		G.m_game.m_languages = (languages.Length == 0) ? new[] { "EN" } : languages;
		return G.m_game;
	}

	public static Instruction Ins(string function, params string[] items)
	{
		Instruction instruction = new Instruction();
		instruction.m_command = (Instruction.COMMAND)255;
		instruction.m_function = function;
		instruction.m_paramScenes = new string[0];
		instruction.m_paramObjects = new string[0];
		instruction.m_paramDialogs = new string[0];
		instruction.m_paramPlayers = new string[0];
		instruction.m_paramShaders = new string[0];
		instruction.m_paramItems = items;
		return instruction;
	}

	public static Script Script(params Instruction[] instructions)
	{
		Script script = new Script();
		script.m_instructions = instructions;
		foreach (Instruction instruction in instructions)
			instruction.m_script = script;
		return script;
	}

	public static string Var(string name)
	{
		Variable variable = G.m_game.FindVariable(name);
		return (variable == null) ? null : variable.m_value;
	}

	/// <summary>
	/// Writes the JSON game with stubs/Editor and runs it in example/Host with the commands;
	/// returns what it printed. The host stays in Host for a look at the game afterwards.
	/// </summary>
	public static string Run(string json, params string[] commands)
	{
		string folder = Path.Combine(Path.GetTempPath(), "adventure-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "game.json"), json);
		// the example's sounds and videos lie beside the description
		foreach (string media in new[] { "sounds", "videos" })
		{
			Directory.CreateDirectory(Path.Combine(folder, media));
			foreach (string file in Directory.GetFiles(Path.Combine("..", "..", "..", "..", "example", media)))
				File.Copy(file, Path.Combine(folder, media, Path.GetFileName(file)));
		}
		Editor.Build(Path.Combine(folder, "game.json"), folder);
		return RunAgain(folder, commands);
	}

	/// <summary>
	/// A game description of example/.
	/// </summary>
	public static string Example(string name)
	{
		return File.ReadAllText(Path.Combine("..", "..", "..", "..", "example", name));
	}

	public static string Folder;
	public static Host Host;

	/// <summary>
	/// Runs the game already written in folder again, as a new start of the program.
	/// </summary>
	public static string RunAgain(string folder, params string[] commands)
	{
		Folder = folder;
		TextWriter old = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Host = new Host(folder, folder);
			foreach (string command in commands)
				Assert.True(Host.Command(command), command);
			Host.Call("OnApplicationQuit");
		}
		finally
		{
			Console.SetOut(old);
		}
		return output.ToString();
	}

	/// <summary>
	/// The alerts the run printed, in order.
	/// </summary>
	public static List<string> Alerts(string output)
	{
		List<string> alerts = new List<string>();
		foreach (string line in output.Split('\n'))
		{
			if (line.StartsWith("alert: "))
				alerts.Add(line.Substring(7).TrimEnd('\r'));
		}
		return alerts;
	}
}
