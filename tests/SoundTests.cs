/*
 * Runs the sounds.json example and checks the audio state over simulated time: the bell plays, a
 * song takes the scene song's place and ramps its volume, and then everything stops. It also
 * covers cinematic boxes, the loading screen freezing the game, and scene jumps stopping the
 * replacing song. Assertions read the AudioSource of each Sound directly, and some steps are
 * driven by hand through PrePlay, Stop and Host.Frame.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SoundTests
{
	[Fact]
	public void SoundsAndSongsPlayRampAndStop()
	{
		TestGame.Run(TestGame.Example("sounds.json"), "wait 0.2");
		Game game = G.m_game;
		Sound bell = game.FindSound("bell.wav"), song = game.FindSound("song.wav");
		// Sounds are found by file name, and the scene song is a separate object from song.wav.
		Assert.True(bell.m_audioSource.isPlaying);
		Assert.False(game.m_sceneSong.m_audioSource.isPlaying);		// playSong took the scene song's place
		Assert.Equal(song, game.m_currentSceneSong);
		Assert.InRange(song.m_audioSource.volume, 0.2f, 0.5f);			// on its way up over half a second

		TestGame.Host.Wait(1.2f);										// setSongVolume 40 over 0.5 s
		Assert.Equal(0.4f, song.m_audioSource.volume, 3);
		Assert.True(song.m_audioSource.isPlaying);
		TestGame.Host.Wait(0.8f);										// stopSong fades out over 0.3 s
		Assert.Null(game.m_currentSceneSong);
		Assert.False(song.m_audioSource.isPlaying);
		Assert.False(bell.m_audioSource.isPlaying);

		bell.PrePlay(1f);												// a pending load that Stop cancels
		bell.Stop();
		TestGame.Host.Frame();
		Assert.False(bell.m_audioSource.isPlaying);
		// The file loader being idle shows that Stop removed the queued load instead of leaving it
		// pending.
		Assert.False(G.m_fileBehavior.IsBusy());
	}

	[Fact]
	public void CinematicBoxesPlayToTheirEndOrAreSkippedOrSucceedAtOnce()
	{
		string output = TestGame.Run(TestGame.Example("sounds.json"), "wait 2.2");
		CinematicPlayer player = G.m_game.m_cinematicPlayer;
		Assert.True(player.IsActive());
		// 104 + 272 + 104 = 480, so the cinematic area fills the 640 width and sits in the middle
		// of a 480-high screen.
		Assert.Equal(new Rectangle(0, 104, 640, 272), player.m_rc);
		Assert.Equal("Long ago, in a hall far away", player.m_cinematic.FindText(player.m_time).m_text);
		float time = player.m_time;
		TestGame.Host.Wait(1.3f);										// the intro ends; the second showing starts
		Assert.True(G.m_game.m_scenario.FindBox(1).m_success);
		Assert.True(G.m_game.m_scenario.FindBox(2).m_enter);
		Assert.Equal(3, player.m_box.m_id);

		// A fresh run waits into the second showing, then the click skips it, and the last six
		// alerts are checked.
		List<string> alerts = TestGame.Alerts(TestGame.Run(TestGame.Example("sounds.json"), "wait 3.7", "click 320 240", "wait 0.5"));
		Assert.Equal(new[] { "the intro ended", "its box succeeded", "the second showing was skipped", "a missing cinematic succeeds at once",
			"a cinematic without audio succeeds at once", "a video that cannot load succeeds" }, alerts.GetRange(alerts.Count - 6, 6));
		Assert.False(G.m_game.m_cinematicPlayer.IsActive());
	}

	[Fact]
	public void ALongLoadShowsTheLoadingScreenAndHoldsTheGame()
	{
		TestGame.Run(TestGame.Example("sounds.json"), "wait 0.2");
		// A hand-made item on the loader's queue, with its timer set to 0.6 s, puts the game into
		// a long load.
		FileItem item = new FileItem();
		item.m_sound = G.m_game.FindSound("bell.wav");
		G.m_fileBehavior.m_items.Add(item);
		G.m_fileBehavior.m_time = 0.6f;
		// The elapsed time of the first scene's first delay is recorded so the test can check that
		// the frame does not advance it.
		float fadeTime = G.m_game.m_scenes[0].m_delays[0].m_elapsed;
		// The third hosted behaviour is treated as the camera, and its Update and OnPostRender are
		// private, so they are called through reflection.
		MonoBehaviour camera = TestGame.Host.m_behaviours[2];
		foreach (string method in new[] { "Update", "OnPostRender" })
			camera.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(camera, null);
		// An unchanged elapsed time shows the game did not advance while the loading screen was
		// up.
		Assert.Equal(fadeTime, G.m_game.m_scenes[0].m_delays[0].m_elapsed);
	}

	[Fact]
	public void AJumpStopsTheSongPlayedInTheSceneSongsPlace()
	{
		TestGame.Run(TestGame.Example("sounds.json"), "wait 0.2");
		G.m_game.ChangeScene("tower", true);
		TestGame.Host.Wait(0.2f);
		Assert.False(G.m_game.FindSound("song.wav").m_audioSource.isPlaying);
		Assert.True(G.m_game.m_sceneSong.m_audioSource.isPlaying);
	}

	[Fact]
	public void ASceneSongStartsAtItsOwnVolumeDuringARamp()
	{
		TestGame.Run(TestGame.Example("sounds.json"), "wait 0.2");
		G.m_game.ChangeScene("cellar", true);					// it fades a song in and jumps to the tower
		TestGame.Host.Wait(0.3f);
		Assert.Equal("tower", G.m_game.GetScene().m_uid);
		// The scene song starts at full volume even though the cellar's song ramp was still
		// running when the jump happened.
		Assert.Equal(1f, G.m_game.m_sceneSong.m_audioSource.volume);
		Assert.False(G.m_game.FindSound("song.wav").m_audioSource.isPlaying);
		Assert.True(G.m_game.m_sceneSong.m_audioSource.isPlaying);
	}

	[Fact]
	public void ACinematicWhoseAudioFailsToLoadPlaysNoOlderClip()
	{
		TestGame.Run(TestGame.Example("sounds.json"), "wait 2.2");	// the intro plays song.wav
		// A box built in code names a cinematic, "mute", whose audio is expected to fail to load.
		Box box = new Box();
		box.m_cinematic = "mute";
		G.m_game.m_cinematicPlayer.PrePlay(box);
		TestGame.Host.Wait(0.2f);
		Assert.True(G.m_game.m_cinematicPlayer.IsActive());
		// The player stays active, but the clip left over from the intro must not be playing.
		Assert.False(G.m_game.m_cinematicPlayer.m_sound.m_audioSource.isPlaying);
	}
}
