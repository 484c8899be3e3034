/*
 * Each test runs one example file, variables, scenario, scenes or goals, and checks its alert list
 * in order. It then reads the global game G.m_game to confirm the state those scripts left behind.
 * Where a bare instruction is run by hand, its boolean result tells whether it was accepted.
 */
using Xunit;

public class ScriptFamilyTests
{
	[Fact]
	public void VariablesAndLanguagesAnswerInAlertsAndTexts()
	{
		string output = TestGame.Run(TestGame.Example("variables.json"), "wait 0.1");
		Assert.Equal(new[] { "add gives 12", "sub, mul, div and mod give 3", "random stays in 2..2",
			"add on an unset variable sets it", "an unset variable is empty", "set with one parameter is refused",
			"text in EN", "audio not in FR" }, TestGame.Alerts(output));
		Assert.Contains("\nadd gives 12", output);			// Debug.Log beside the alert
		Assert.Equal("Score: 3", G.m_game.FindObject("sign").m_title.Get());

		// The text-language option is set before textLanguage runs, so the instruction works
		// against a non-default language index.
		G.m_game.m_optionLanguageText = 1;
		Assert.True(TestGame.Script(TestGame.Ins("textLanguage", "fr")).m_instructions[0].Run());
		// Without a language parameter the instruction is refused and returns false.
		Assert.False(TestGame.Script(TestGame.Ins("textLanguage")).m_instructions[0].Run());
	}

	[Fact]
	public void ScenarioEntersBoxesAndRefusesThoseNotEntered()
	{
		string output = TestGame.Run(TestGame.Example("scenario.json"), "wait 0.5");
		// The failure alerts carry the box numbers they concern, such as "#2/1," for destiny box
		// 2.
		Assert.Equal(new[] { "success failed (box not started) #1/", "destiny failed (box not started) #2/1,",
			"box 1 is resolving", "box 1 is resolved", "destiny 2 is entered", "destiny 2 chose box 4",
			"box 3 stays closed", "destiny 6 chose one box", "a box solved at start plays no sound" }, TestGame.Alerts(output));
		Assert.Contains("success ok #1", output);
		Scenario scenario = G.m_game.m_scenario;
		// Destiny 6 keeps exactly one target, and that target box is the one marked as entered.
		Assert.Single(scenario.FindBox(6).m_targets);
		Assert.True(scenario.FindBox(scenario.FindBox(6).m_targets[0].m_id).m_enter);
		Assert.False(scenario.FindBox(3).m_enter);
	}

	[Fact]
	public void ScenesJumpFadeAndRaiseTheirEvents()
	{
		string output = TestGame.Run(TestGame.Example("scenes.json"), "wait 1.3");
		Assert.Equal(new[] { "entered the office", "isScene takes a list", "full black: dusk" }, TestGame.Alerts(output));
		Assert.Equal(1, G.m_game.m_fade);						// the jump's fade is on its way to black
		Assert.Equal("office", G.m_game.GetScene().m_uid);

		// A second run starts from scratch with a longer wait, so the first three alerts repeat
		// before the later ones.
		output = TestGame.Run(TestGame.Example("scenes.json"), "wait 2.5");
		Assert.Equal(new[] { "entered the office", "isScene takes a list", "full black: dusk", "leaving the office",
			"on the street", "came from the office", "back in the office from the street" }, TestGame.Alerts(output));
		Assert.Equal("street", G.m_game.m_scenes[G.m_game.m_iOldScene].m_uid);
	}

	[Fact]
	public void TitlesTakeTheSubThatScriptsSet()
	{
		TestGame.Run(TestGame.Example("scenes.json"));
		Scene office = G.m_game.FindScene("office");
		// Titles are read straight after a run with no wait, so the subs must already be set by
		// scripts that run at start.
		Assert.Equal("Closed", office.FindLabel("sign").m_title.Get());
		Assert.Equal("Locked", office.FindDoor("exit").m_title.Get());
		Assert.Equal("Old desk", G.m_game.FindObject("desk").m_title.Get());
	}

	[Fact]
	public void GoalsChangeStateAtOnceAndAfterTheirDelays()
	{
		string output = TestGame.Run(TestGame.Example("goals.json"), "wait 0.2");
		Assert.Equal(new[] { "lamp not started", "lamp off", "state is off", "lamp on", "lamp on: exit", "lamp broken",
			"lamp on", "lamp on: exit", "lamp off", "off until the delay" }, TestGame.Alerts(output));
		Goal lamp = G.m_game.GetScene().FindGoal("lamp");
		Assert.Equal("off", lamp.GetStateName());

		TestGame.Host.Wait(0.4f);
		// After its delay the goal returns to state -1, the same value it held before it was
		// started.
		Assert.Equal(-1, lamp.m_state);
	}
}
