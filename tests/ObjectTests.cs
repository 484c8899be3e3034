/*
 * Runs the objects.json example for different spans of simulated time and checks the scene objects
 * afterwards: visibility and kill flags, animations and their link frame, walks and paths, depth
 * scaling, art loading and reset. Each test starts a fresh run and then reads the global game
 * G.m_game, so the Find helper only works once a run has built the current scene. Alerts are
 * compared by position. The first test takes indexes 0 to 5, the second takes 6 to 11, and the
 * walk test takes everything from 11 on, so these tests depend on the example raising its alerts
 * in a fixed order.
 */
using System.Collections.Generic;
using Xunit;

public class ObjectTests
{
	/// <summary>
	/// Looks up the uid in the scene that is current in the global game, so it returns objects from
	/// the most recent run only.
	/// </summary>
	static SceneObj Find(string uid)
	{
		return G.m_game.GetScene().FindObject(uid);
	}

	[Fact]
	public void VisibilityKillAndFlags()
	{
		List<string> alerts = TestGame.Alerts(TestGame.Run(TestGame.Example("objects.json")));
		// GetRange throws if fewer than six alerts were raised, so a missing start-up alert fails
		// here rather than at the comparison.
		Assert.Equal(new[] { "ball shown at begin", "ghost hidden", "ghost shown", "ball hidden", "a killed ghost stays hidden",
			"cat is sleepy" }, alerts.GetRange(0, 6));
		Assert.Equal(0, Find("ghost").m_visible);
		// The scene object only records visibility, while the game-wide lookup of the same uid
		// carries the killed flag.
		Assert.True(G.m_game.FindObject("ghost").m_killed);
	}

	[Fact]
	public void AnimsDirectionsAndTheLinkFrame()
	{
		List<string> alerts = TestGame.Alerts(TestGame.Run(TestGame.Example("objects.json"), "wait 0.2"));
		Assert.Equal(new[] { "cat sits by default", "stop ends the walk", "hero faces left", "hero looks right at the cat",
			"hero waves", "the wave starts at frame 0" }, alerts.GetRange(6, 6));
		Assert.True(G.m_game.m_lockedByAnimEvent);			// until the wave's link frame
		Assert.Equal(2, Find("hero").GetCurFrame().m_index);

		// Another 0.2 s carries the wave past its link frame, and the test expects the lock to
		// clear and the greet goal to reach "done".
		TestGame.Host.Wait(0.2f);
		Assert.False(G.m_game.m_lockedByAnimEvent);
		Assert.Equal("done", G.m_game.GetScene().FindGoal("greet").GetStateName());
		TestGame.Host.Wait(0.3f);							// played once, it holds its last frame
		Assert.Equal(5, Find("hero").GetCurFrame().m_index);
	}

	[Fact]
	public void WalksRaiseCellEventsPostAndArrive()
	{
		List<string> alerts = TestGame.Alerts(TestGame.Run(TestGame.Example("objects.json"), "wait 6"));
		// The cat's path raises its own alerts alongside the hero's, so they are removed and only
		// the hero's sequence is compared from index 11.
		alerts.RemoveAll(a => a.StartsWith("cat "));
		Assert.Equal(new[] { "the wave ended on its last frame", "hero steps in the puddle", "hero leaves the puddle",
			"hero posted arrived at the door", "hero stands on the door cell", "sheet 1 has no door cell",
			"hero steps in the puddle", "hero leaves the puddle", "the walk arrived and moved the trip on",
			"hero looks at the cat", "move puts the hero on the door cell" }, alerts.GetRange(11, alerts.Count - 11));
		SceneObj hero = Find("hero");
		// 488 is the x the hero holds on the door cell, reused as the starting point in the speed
		// test.
		Assert.Equal(488, hero.GetX());
		Assert.Null(hero.m_message);
		Assert.Equal("STOP", hero.GetCurAnim().m_name);
	}

	[Fact]
	public void PathsWalkSpotToSpotPauseAndStop()
	{
		string output = TestGame.Run(TestGame.Example("objects.json"), "wait 1.1");
		SceneObj cat = Find("cat");
		Assert.True(cat.m_pathStarted);
		Assert.Equal("WALK", cat.GetCurAnim().m_name);
		// The range leaves out 300, where the cat later stops, so the cat must still be mid-walk
		// at 1.1 s.
		Assert.InRange(cat.GetX(), 301, 419);

		Script pause = TestGame.Script(TestGame.Ins("pausePath"));
		// The target object is set on the parsed instruction directly instead of being passed as a
		// parameter.
		pause.m_instructions[0].m_paramObjects = new[] { "cat" };
		pause.Run();
		int x = cat.GetX();
		TestGame.Host.Wait(0.5f);
		// An unchanged x after half a second shows the pause froze the path and did not just slow
		// it.
		Assert.Equal(x, cat.GetX());
		pause.Run();										// a second pause resumes

		TestGame.Host.Wait(1.5f);
		Assert.False(cat.m_pathStarted);					// stopped at A by its SPOT script
		Assert.Equal(300, cat.GetX());
	}

	[Fact]
	public void DepthScalesZoomsAndOrdersObjects()
	{
		TestGame.Run(TestGame.Example("objects.json"), "wait 0.1");
		Scene scene = G.m_game.GetScene();
		SceneObj hero = Find("hero");
		// This 0.925 depth scale also sets the walk speed used in AWalkKeepsItsSpeedOverEveryCell.
		Assert.Equal(0.925f, hero.m_scale, 3);
		Assert.Equal(1.17f, scene.m_zoom, 3);
		Assert.Equal(hero, scene.m_sortedObjects[1]);		// cat 350, hero 408, ball and ghost 420
		Assert.Equal(Find("cat"), scene.m_sortedObjects[0]);
		Assert.Equal(0, scene.m_scroll);					// the scene scrolls after the player
		Assert.True(scene.m_hasScrolling);
	}

	[Fact]
	public void BeginLoadsArtEndFreesItAndResetRestores()
	{
		TestGame.Run(TestGame.Example("objects.json"), "wait 1");
		SceneObj ball = Find("ball");
		Assert.NotNull(ball.GetCurFrame().m_sprite.m_material);
		Scene yard = G.m_game.GetScene();
		// Ending the scene must drop the sprite's material that was loaded at begin.
		yard.End(null);
		Assert.Null(ball.GetCurFrame().m_sprite.m_material);

		yard.Reset();
		// Reset brings back -1, the starting visibility value, which is not the same as 0 for an
		// explicitly hidden object.
		Assert.Equal(-1, ball.m_visible);
		Assert.Equal(104, yard.FindObject("hero").GetX());
		Assert.Equal(string.Empty, yard.FindObject("cat").m_flag);
		Assert.Equal("STOP", yard.FindObject("cat").GetCurAnim().m_name);
	}

	[Fact]
	public void AWalkKeepsItsSpeedOverEveryCell()
	{
		TestGame.Run(TestGame.Example("objects.json"), "wait 6");
		SceneObj hero = Find("hero");
		hero.WalkTo(104, 408, null);						// from the door, at 300 * 0.925 px a second
		TestGame.Host.Wait(1.2f);
		// 300 × 0.925 = 277.5 px a second, times 1.2 s = 333 px, so from 488 the hero should be
		// near x 155, and the range 150..160 allows 5 px either way.
		Assert.InRange(hero.GetX(), 488 - 338, 488 - 328);
	}

	[Fact]
	public void APostWithAnEmptyCellNamePlaysInPlace()
	{
		TestGame.Run(TestGame.Example("objects.json"), "wait 6");
		// The second parameter is the cell name, left empty so the wave plays where the hero
		// stands.
		Script post = TestGame.Script(TestGame.Ins("post", "waved", "", "WAVE", "FRONT", "2"));
		post.m_instructions[0].m_paramObjects = new[] { "hero" };
		post.Run();
		Assert.Equal("WAVE", Find("hero").GetCurAnim().m_name);

		Instruction named = TestGame.Ins("post", "nodded");		// the post name alone
		named.m_paramObjects = new[] { "hero" };
		// Run is called on the bare instruction, with no Script around it, and it reports success
		// as true.
		Assert.True(named.Run());
		Assert.Equal("nodded", Find("hero").m_message.m_post);
	}
}
