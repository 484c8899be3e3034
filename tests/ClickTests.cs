/*
 * Drives the clicks.json example through the host with click and wait commands, then checks the
 * alerts the run printed and the state left in G.m_game. Each Run call writes and starts the game
 * anew, so the alert lists of separate calls never mix. TestGame.Host stays on the last game, so a
 * test can go on with Wait and Click after Run returns.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class ClickTests
{
	static List<string> Run(params string[] commands)
	{
		// Keeps only the lines printed with the alert prefix, in order, so each list compared
		// below holds only the example's alert texts.
		return TestGame.Alerts(TestGame.Run(TestGame.Example("clicks.json"), commands));
	}

	[Fact]
	public void ClicksSelectThroughMasksSubObjectsAndLinkedCells()
	{
		// Four clicks give six alerts; the last click, at y 265, ends on the chest's lid, which
		// the next assertion checks by the sub-object's name.
		Assert.Equal(new[] { "ann plays", "a click on the floor", "key selected", "ann has the key", "a click on the floor", "the chest lid" },
			Run("click 305 290", "click 295 290", "click 450 290", "click 450 265"));
		Assert.Equal("lid", G.m_game.m_lastEventSubObj.m_name);
		Assert.Single(G.m_game.m_takers);					// the key's icon flies to the bar

		// A new Run starts over, so only this click's alerts are checked; the walk's alert is not
		// there yet, and only after the host waits 1.5 seconds does the player stand at x 456,
		// facing right.
		List<string> alerts = Run("click 500 380");			// ann walks to the clerk's linked cell first
		Assert.DoesNotContain("ann walked to the clerk", alerts);
		TestGame.Host.Wait(1.5f);
		Assert.Equal(456, G.m_game.GetPlayer().m_sceneObj.GetX());
		Assert.Equal(AnimDir.RIGHT, G.m_game.GetPlayer().m_sceneObj.m_dir);
	}

	[Fact]
	public void BarItemsAreUsedOnObjectsAndLabelsAndOtherClicksReachLabelsDoorsAndTheFloor()
	{
		// GetRange(3, 5) skips the first three alerts and compares the next five; the last alert
		// comes from the final click at 600 300, after the one-second wait.
		List<string> alerts = Run("click 295 290", "click 620 470", "click 20 460", "click 450 265",
			"click 620 470", "click 20 460", "click 50 20", "click 50 20", "click 620 200", "wait 1", "click 600 300");
		Assert.Equal(new[] { "key used on the chest", "key used on the window", "the window", "the exit door", "unlocked" },
			alerts.GetRange(3, 5));
		Assert.Equal("a click on the floor", alerts[alerts.Count - 1]);
		// Afterwards no item hangs on the cursor and the bar is hidden.
		Assert.Null(G.m_game.m_cursorObj);
		Assert.False(G.m_game.m_barVisible);
	}

	[Fact]
	public void PlayerAndInventoryInstructions()
	{
		// The commands are the lines of example/clicks.txt, found four folders up from the test's
		// working folder; only the last seven alerts are compared.
		List<string> alerts = Run(File.ReadAllLines(Path.Combine("..", "..", "..", "..", "example", "clicks.txt")));
		Assert.Equal(new[] { "selectEx: the chest lid", "the key went to the dump", "bob took the key",
			"a click on the floor", "bob takes over", "bob is on the street", "the view scrolls toward the click" },
			alerts.GetRange(alerts.Count - 7, 7));
		Player bob = G.m_game.GetPlayer();
		Assert.Equal("bob", bob.m_uid);
		Assert.Equal(G.m_game.FindObject("clerk"), bob.m_obj);
		Assert.True(bob.m_hasScroll);
		Assert.False(G.m_game.FindPlayer("ann").m_hasScroll);
		Assert.Contains(G.m_game.FindObject("key"), G.m_game.GetDump().m_items);
		Assert.Equal(600, G.m_game.GetScene().m_scroll);		// the click at x 600 came to the view's left edge
	}

	[Fact]
	public void LocksKeepClicksFromTheSceneAndTheBar()
	{
		// the door locks the game and the inventory: no CLICK, no bar
		Assert.Equal(new[] { "ann plays", "the exit door" }, Run("click 620 200", "click 305 290", "click 620 470"));
		Assert.False(G.m_game.m_barVisible);

		TestGame.Host.Wait(1f);
		// Setting the flag by hand shows that it alone keeps the click at 620 470 from opening the
		// bar: the same click opens it once the flag is cleared.
		G.m_game.m_lockedByAnimEvent = true;
		TestGame.Host.Click(620, 470);
		Assert.False(G.m_game.m_barVisible);
		G.m_game.m_lockedByAnimEvent = false;
		TestGame.Host.Click(620, 470);
		Assert.True(G.m_game.m_barVisible);
	}

	[Fact]
	public void ForwardLabelsComeBeforeObjectsAndADoorDropsTheItem()
	{
		// Index 1 is the second alert, the one after the game's first alert; at 500 355 the sign's
		// label comes ahead of the clerk beneath it.
		Assert.Equal("the sign over the clerk", Run("click 500 355")[1]);
		// An item picked from the bar and then used on a door at 220 120 leaves nothing on the
		// cursor.
		Run("click 295 290", "click 620 470", "click 20 460", "click 220 120");
		Assert.Null(G.m_game.m_cursorObj);
	}

	[Fact]
	public void ClicksInAZoomedSceneHitWhatIsDrawn()
	{
		// at zoom 2 the view shows the scene's middle, twice as large
		string json = TestGame.Example("clicks.json").Replace("\"speed\": [300, 200],", "\"speed\": [300, 200], \"zoom\": [200, 200],");
		Assert.Equal(new[] { "ann plays", "a click on the floor", "key selected", "ann has the key", "a click on the floor" },
			TestGame.Alerts(TestGame.Run(json, "click 295 290", "click 270 340", "click 320 400", "wait 2")));
		SceneObj ann = G.m_game.GetPlayer().m_sceneObj;
		// With the view's centre at (320, 240) and zoom 2, the click at 320 400 lies 160 pixels
		// below the centre and 80 scene pixels below the scene's middle, which fits the asserted
		// 320, 320.
		Assert.Equal(320, ann.GetX());
		Assert.Equal(320, ann.GetY());
	}
}
