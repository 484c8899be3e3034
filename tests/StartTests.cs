/*
 * Plays the sample game.json and checks that it alerts in the hall, jumps to the garden and
 * records the hall as the previous scene. The second test edits the JSON text so that a delay
 * script throws, and checks that the error reaches Console.Error while the game still raises its
 * normal alerts.
 */
using System;
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void SampleGameAlertsInTheHallThenJumpsToTheGarden()
	{
		string output = TestGame.Run(TestGame.Example("game.json"), "wait 2");
		Assert.Equal(new[] { "Welcome to the hall", "Now in the garden" }, TestGame.Alerts(output));
		Assert.Equal("garden", G.m_game.GetScene().m_uid);
		Assert.Equal("hall", G.m_game.m_scenes[G.m_game.m_iOldScene].m_uid);
	}

	[Fact]
	public void AScriptErrorIsLoggedAndTheGameGoesOn()
	{
		// The string replacements add an "oops" delay of 500 and a DELAY event that runs "fade
		// dusk soon", and the test expects this to raise a FormatException.
		string json = TestGame.Example("game.json").Replace("\"delay leave 1000\"", "\"delay oops 500\", \"delay leave 1000\"")
			.Replace("[ \"jump s:garden\" ] }", "[ \"jump s:garden\" ] }, { \"type\": \"DELAY\", \"p1\": \"oops\", \"script\": [ \"fade dusk soon\" ] }");
		TextWriter old = Console.Error;
		StringWriter error = new StringWriter();
		Console.SetError(error);
		// With rethrow off, the host logs the error instead of throwing, and the finally block
		// turns it back on and restores stderr for the other tests.
		Host.s_rethrow = false;
		try
		{
			Assert.Equal(new[] { "Welcome to the hall", "Now in the garden" }, TestGame.Alerts(TestGame.Run(json, "wait 2")));
		}
		finally
		{
			Host.s_rethrow = true;
			Console.SetError(old);
		}
		Assert.Contains("FormatException", error.ToString());
	}
}
