/*
 * Builds scripts, terms, goals and user events by hand in a bare game from TestGame.New and checks
 * how they run. One script is written as bytes in the layout Script.LoadContent reads. Every check
 * reads variables back through TestGame.Var after set and add instructions have run.
 */
using System.IO;
using System.Text;
using Xunit;

public class CoreTests
{
	// writes one instruction the way Script.LoadContent reads it
	static void Write(BinaryWriter w, int firstGoto, int secondGoto, int command, string function, params string[] items)
	{
		// Each instruction is two shorts of jump targets, a command byte, an empty string, the
		// function name, five lists written as zero counts, then the item count and the items.
		w.Write((short)firstGoto);
		w.Write((short)secondGoto);
		w.Write((byte)command);
		WriteString(w, "");
		WriteString(w, function);
		for (int list = 0; list < 5; list++)
			w.Write((short)0);
		w.Write((short)items.Length);
		foreach (string item in items)
			WriteString(w, item);
	}

	static void WriteString(BinaryWriter w, string s)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(s);
		// The byte count is cast to short, so this helper only suits strings of at most 32767
		// UTF-8 bytes.
		w.Write((short)bytes.Length);
		w.Write(bytes);
	}

	[Fact]
	public void ScriptLoadedFromBytesRunsIfElseEnd()
	{
		TestGame.New();
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		// set n 5 / IF var n 5 / add n 2 / ELSE / set n 0 / END / add n 1
		w.Write((short)7);
		// Command 255 marks a plain function call, the same value Ins gives its instructions.
		Write(w, 0, 0, 255, "set", "n", "5");
		// The IF points at index 2, the add right after it, and at index 4, the set after ELSE;
		// ELSE and END both point at index 6, the final add. With n at 5 the true branch gives 5 +
		// 2 + 1 = 8.
		Write(w, 2, 4, (int)Instruction.COMMAND.IF, "var", "n", "5");
		Write(w, 0, 0, 255, "add", "n", "2");
		Write(w, 0, 6, (int)Instruction.COMMAND.ELSE, "");
		Write(w, 0, 0, 255, "set", "n", "0");
		Write(w, 0, 6, (int)Instruction.COMMAND.END, "");
		Write(w, 0, 0, 255, "add", "n", "1");
		// Rewinds the stream so LoadContent reads from the first byte.
		stream.Position = 0;

		Script script = new Script();
		script.LoadContent(new Asset(stream));
		Assert.Equal(0, script.Run());
		Assert.Equal("8", TestGame.Var("n"));

		// the false branch: var fails, so ELSE's part runs
		script.m_instructions[0].m_paramItems[1] = "4";
		// The change makes the first instruction set n to 4, so the IF's test var n 5 fails; set n
		// 0 and the last add leave 1.
		script.Run();
		Assert.Equal("1", TestGame.Var("n"));
	}

	[Fact]
	public void TermExpandsVariablesObjectsAndSubs()
	{
		Game game = TestGame.New();
		Obj key = new Obj();
		key.m_uid = "key";
		key.m_title = new Term();
		// The key's title has two subs split by '|'; its m_sub picks the one that [key] expands
		// to.
		key.m_title.m_values[0] = "golden key|old key";
		game.m_objects = new[] { key };
		TestGame.Script(TestGame.Ins("set", "who", "Ann")).Run();

		Term term = new Term();
		// {who} becomes the variable's value and [key] the key object's title; {nobody} names no
		// variable and stays as written; '|' splits the subs that m_sub picks, and 0 is the text
		// before it.
		term.m_values[0] = "{who} has the [key] and {nobody}|{who} lost it";
		Assert.Equal("Ann has the golden key and {nobody}", term.Get());
		term.m_sub = 1;
		Assert.Equal("Ann lost it", term.Get());
		key.m_title.m_sub = 1;
		term.m_sub = 0;
		Assert.Equal("Ann has the old key and {nobody}", term.Get());
	}
}

/// <summary>
/// Every enter, exit or event script adds to a variable, so the values read back show which scripts
/// ran and how often.
/// </summary>
public class GoalAndEventTests
{
	static GoalState State(string name)
	{
		GoalState state = new GoalState();
		state.m_name = name;
		state.m_enter = TestGame.Script(TestGame.Ins("add", "enter_" + name, "1"));
		state.m_exit = TestGame.Script(TestGame.Ins("add", "exit_" + name, "1"));
		return state;
	}

	[Fact]
	public void GoalStatesRunTheirEnterAndExitScripts()
	{
		TestGame.New();
		Goal goal = new Goal();
		goal.m_name = "door";
		goal.m_states = new[] { State("closed"), State("open") };
		goal.Begin();

		goal.ToState(1);						// not started: nothing happens
		Assert.Null(TestGame.Var("enter_open"));

		goal.StartGoal();
		Assert.Equal("closed", goal.GetStateName());
		Assert.Equal("1", TestGame.Var("enter_closed"));

		goal.NextState();
		Assert.Equal("open", goal.GetStateName());
		Assert.Equal("1", TestGame.Var("exit_closed"));
		Assert.Equal("1", TestGame.Var("enter_open"));

		goal.NextState();						// past the last state the goal ends
		Assert.Equal(-1, goal.m_state);
		Assert.Equal("1", TestGame.Var("exit_open"));
		// enter_closed stays at 1: leaving the last state runs its exit script but enters no state
		// again.
		Assert.Equal("1", TestGame.Var("enter_closed"));
	}

	static UserEvent Event(string param1, string param2, string mark)
	{
		UserEvent userEvent = new UserEvent();
		userEvent.m_type = UserEvent.USE;
		userEvent.m_param1 = param1;
		userEvent.m_param2 = param2;
		userEvent.m_script = TestGame.Script(TestGame.Ins("add", "ran", mark));
		return userEvent;
	}

	[Fact]
	public void CallEventsTriesExactThenParam2WildcardThenBoth()
	{
		TestGame.New();
		Scene scene = new Scene();
		// The events add 100, 10 and 1 to ran, so the total shows which matched. key/door matches
		// both exact entries, whatever their case, for 2; key/box adds 10 through the param2
		// wildcard; coin/box adds 100 through the event with both wildcards.
		scene.m_events = new[] { Event("*", "*", "100"), Event("key", "*", "10"), Event("key", "door", "1"), Event("KEY", "DOOR", "1") };

		TestGame.Script(TestGame.Ins("set", "ran", "0")).Run();
		Assert.True(scene.CallEvents(UserEvent.USE, "key", "door"));
		Assert.Equal("2", TestGame.Var("ran"));		// both exact matches, case ignored, nothing else

		Assert.True(scene.CallEvents(UserEvent.USE, "key", "box"));
		Assert.Equal("12", TestGame.Var("ran"));

		Assert.True(scene.CallEvents(UserEvent.USE, "coin", "box"));
		Assert.Equal("112", TestGame.Var("ran"));

		// No event has the SELECT type, so nothing matches and nothing is added.
		Assert.False(scene.CallEvents(UserEvent.SELECT, "key", "door"));
		// a match found by an earlier call keeps the wildcards out
		Assert.False(scene.CallEvents(UserEvent.USE, "coin", "box", true));
		Assert.Equal("112", TestGame.Var("ran"));
	}
}
