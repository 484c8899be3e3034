/*
 * Checks dialogs in two ways: through the dialogs.json example, driven by the lines of
 * example/dialogs.txt, and through Dialog.MutualShow on sentences and a box built by hand. The
 * first test runs the first command alone to look at the barman's speech and voice, then sends the
 * next commands to the same host. It then runs the whole file anew and compares the last eight
 * alerts and the sentences' visited flags.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class DialogTests
{
	[Fact]
	public void TalkSaysParagraphsOnClicksThenThePickedChoiceAndEnds()
	{
		string[] commands = File.ReadAllLines(Path.Combine("..", "..", "..", "..", "example", "dialogs.txt"));
		TestGame.Run(TestGame.Example("dialogs.json"), commands[0]);
		MenuDialog menu = G.m_game.m_menuDialog;
		SceneObj barman = G.m_game.GetScene().FindObject("barman");
		Assert.Equal("Hello.", barman.m_sayText);
		Assert.Equal("TALK", barman.GetCurAnim().m_name);
		Assert.Equal("hello.wav", menu.m_voice.m_name);
		Assert.True(menu.m_voice.m_audioSource.isPlaying);

		// Each further command moves the talk to the next paragraph; after the third one the say
		// text is empty and the menu lists its choices.
		TestGame.Host.Command(commands[1]);
		Assert.Equal("What will it be?", barman.m_sayText);
		Assert.Equal(1, menu.m_indexParagraph);
		TestGame.Host.Command(commands[2]);
		Assert.Equal(3, menu.m_choices.Count);					// the refused secret is shown all the same
		Assert.Equal(string.Empty, barman.m_sayText);

		List<string> alerts = TestGame.Alerts(TestGame.Run(TestGame.Example("dialogs.json"), commands));
		Assert.Equal(new[] { "the chat ends", "ann asked for a drink", "ann did not say goodbye", "news can be asked",
			"the news choice solved box 2", "the secret shows now", "and solves box 3", "the secret is hidden again" },
			alerts.GetRange(alerts.Count - 8, 8));
		Assert.False(G.m_game.m_menuDialog.IsActive());
		Dialog chat = G.m_game.FindDialog("chat");
		Assert.True(chat.FindSentence(7).m_visited);
		Assert.False(chat.FindSentence(6).m_visited);
	}

	/// <summary>
	/// A choice sentence that starts with its current visibility equal to its loaded one and that
	/// lists the ids of the sentences it shows.
	/// </summary>
	static Sentence Sentence(int id, bool visible, params int[] shows)
	{
		Sentence sentence = new Sentence();
		sentence.m_id = id;
		sentence.m_choice = true;
		sentence.m_visible = sentence.m_curVisible = visible;
		sentence.m_shows = shows;
		sentence.m_text = new Term();
		return sentence;
	}

	[Fact]
	public void MutualShowWaitsForEverySentenceThatShowsAndForItsBox()
	{
		Game game = TestGame.New();
		Box box = new Box();
		box.m_id = 4;
		box.m_sources = new Box[0];
		game.m_scenario.m_boxes = new[] { box };
		Dialog dialog = new Dialog();
		dialog.m_root = Sentence(1, true);
		Sentence a = Sentence(2, true, 5), b = Sentence(3, true, 5), shown = Sentence(5, false);
		// Sentence 5 starts hidden, is shown by both 2 and 3, and waits on the box with id 4.
		shown.m_onShow = 4;
		dialog.m_root.m_children = new[] { a, b, shown };

		a.m_visited = true;
		dialog.MutualShow(5);
		Assert.False(shown.m_curVisible);						// b shows it too and is not said yet

		b.m_visited = true;
		dialog.MutualShow(5);
		Assert.False(shown.m_curVisible);						// its box is not entered
		Assert.True(shown.IsWaitingSuccess());

		// Once the box is entered, the third call shows sentence 5 and marks the box a success.
		box.m_enter = true;
		dialog.MutualShow(5);
		Assert.True(shown.m_curVisible);
		Assert.True(box.m_success);

		// Reset hides the sentence again and clears the visited flags.
		dialog.Reset();
		Assert.False(shown.m_curVisible);
		Assert.False(a.m_visited);
	}

	[Fact]
	public void WithNoChoiceLeftEveryVisibleDefaultIsOffered()
	{
		TestGame.Run(TestGame.Example("dialogs.json"));
		G.m_game.ShowDialog("quick", 4);						// no choice follows "Nothing."
		TestGame.Host.Click(320, 240);
		MenuDialog menu = G.m_game.m_menuDialog;
		Assert.Equal(2, menu.m_choices.Count);
		// A click at 50 455 picks the choice that leads to sentence 3.
		TestGame.Host.Click(50, 455);
		Assert.Equal(3, menu.m_sentence.m_id);
	}
}
