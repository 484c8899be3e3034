// Does Unity's part for the example: makes the behaviours and calls their Unity methods as Unity
// does (Awake, Start, then every frame Update and OnPostRender, OnApplicationQuit at the end), at
// a fixed 30 frames a second. Commands come from standard input: "click X Y" (view pixels, from
// the top left) and "wait SECONDS".
// Usage: Host CONTENT_FOLDER [SAVE_FOLDER]
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class Host
{
	public const float FRAME = 1f / 30f;

	public MonoBehaviour[] m_behaviours;
	// as Unity does, what a behaviour throws is logged and the game goes on; the tests rethrow it
	public static bool s_rethrow;

	public Host(string content, string save)
	{
		Application.streamingAssetsPath = content;
		Application.persistentDataPath = save;
		Screen.width = 640;
		Screen.height = 480;
		Time.time = 0f;
		Time.deltaTime = FRAME;
		Input.s_buttonsDown.Clear();
		// FileBehavior wakes first: the game it loads queues its scene song at once
		m_behaviours = new MonoBehaviour[] { new FileBehavior(), new InitBehavior(), new CameraBehavior() };
		Call("Awake");
		Call("Start");
	}

	public void Call(string method)
	{
		foreach (MonoBehaviour behaviour in m_behaviours)
		{
			MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				if (info != null)
					info.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				if (s_rethrow)
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				Console.Error.WriteLine(e.InnerException);
			}
		}
	}

	public void Frame()
	{
		Time.time += FRAME;
		Call("Update");
		Call("OnPostRender");
		Input.s_buttonsDown.Clear();
	}

	public void Wait(float seconds)
	{
		for (int i = 0; i < (int)Math.Round(seconds / FRAME); i++)
			Frame();
	}

	public void Click(int x, int y)
	{
		Input.mousePosition = new Vector2(x, Screen.height - y);
		Input.s_buttonsDown.Add(0);
		Frame();
	}

	/// <summary>
	/// Runs one command line; false when it is not one.
	/// </summary>
	public bool Command(string line)
	{
		string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 3 && words[0] == "click")
			Click(int.Parse(words[1]), int.Parse(words[2]));
		else if (words.Length == 2 && words[0] == "wait")
			Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
		else
			return words.Length == 0;
		return true;
	}

	public static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.Error.WriteLine("usage: Host CONTENT_FOLDER [SAVE_FOLDER] < commands");
			return 2;
		}
		Host host = new Host(args[0], args.Length > 1 ? args[1] : args[0]);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!host.Command(line))
				Console.Error.WriteLine("unknown command: " + line);
		}
		host.Call("OnApplicationQuit");
		return 0;
	}
}
