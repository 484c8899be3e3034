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
}
