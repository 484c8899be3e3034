/*
 * Plays savegame.json with the command list from example/savegame.txt, which must write
 * savegame.dat into the test folder. A second run from that folder is then expected to resume in
 * the saved scene, with the previous scene, player, mask and object visibility, and variables all
 * restored.
 */
using System.IO;
using Xunit;

public class SavegameTests
{
	[Fact]
	public void TheNextRunStartsInTheSavedSceneWithTheSavedState()
	{
		// The path climbs four folders up from the test binaries to reach the repository's example
		// folder.
		string[] commands = File.ReadAllLines(Path.Combine("..", "..", "..", "..", "example", "savegame.txt"));
		Assert.Equal(new[] { "first visit to the attic" }, TestGame.Alerts(TestGame.Run(TestGame.Example("savegame.json"), commands)));
		Assert.True(File.Exists(Path.Combine(TestGame.Folder, "savegame.dat")));

		// RunAgain reuses the same folder, so it picks up the savegame written by the first run.
		string output = TestGame.RunAgain(TestGame.Folder, "wait 0.1");
		Assert.Equal(new[] { "back in the attic", "the variable is kept", "ann still has the lamp", "the note was read", "it came from home" },
			TestGame.Alerts(output));
		Game game = G.m_game;
		Assert.Equal("attic", game.GetScene().m_uid);
		Assert.Equal("home", game.m_scenes[game.m_iOldScene].m_uid);
		Assert.Equal("ann", game.GetPlayer().m_uid);
		Assert.False(game.GetScene().m_masks[0].IsVisible());
		Assert.Equal(0, game.FindScene("home").FindObject("lamp").m_visible);
		Assert.Equal("2", TestGame.Var("visits"));
	}
}
