/*
 * Holds everything read from the game file and drives each frame of play. LoadContent fills the
 * arrays in file order, then Start or DeserializeSavegame picks the player and enters a scene.
 * Each frame, OnUpdate advances cinematics, fades, the scenario and song volume, then the scene,
 * the dialog and the flying icons, and routes a mouse click through OnClick. OnPostRender draws
 * the scene, bar, dialog, fade and cinematic into a temporary target and copies it into the
 * previous one. Scenes and players are tracked by index, and each scene change rebinds every
 * player's scene object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The loaded game and its state: scenes, objects, players, dialogs, scenario, sounds and
/// cinematics, with the frame's update and drawing.
/// </summary>
public class Game
{
	public Rectangle m_rcView;
	public float m_elapsed;			// seconds of this frame
	public Font m_font;
	public string[] m_languages = new string[0];
	public int m_optionLanguageText;
	public int m_optionLanguageAudio;
	public SUBTITLE m_optionSubtitle = SUBTITLE.NORMAL;
	public List<Variable> m_variables = new List<Variable>();
	public Scenario m_scenario = new Scenario();
	public Effect[] m_effects = new Effect[0];
	public Obj[] m_objects = new Obj[0];
	public Scene[] m_scenes = new Scene[0];
	/// <summary>
	/// m_iScene is an index into m_scenes and stays -1 while no scene is current. m_iOldScene keeps
	/// the scene left last and is saved with the game.
	/// </summary>
	public int m_iScene = -1;
	public int m_iOldScene = -1;
	public Player[] m_players = new Player[0];
	public int m_iPlayer = -1;
	/// <summary>
	/// m_dump is saved after the players, as one more inventory.
	/// </summary>
	public Player m_dump = new Player();
	public string[] m_barPlayers = new string[0];
	public Dialog[] m_dialogs = new Dialog[0];
	public List<Sound> m_sounds = new List<Sound>();
	public Cinematic[] m_cinematics = new Cinematic[0];
	public CinematicPlayer m_cinematicPlayer = new CinematicPlayer();
	/// <summary>
	/// StopAllSounds stops m_sceneSong. The song that PlaySong starts is tracked separately in
	/// m_currentSceneSong.
	/// </summary>
	public Sound m_sceneSong = new Sound(Sound.TYPE.SONG);
	public Sound m_currentSceneSong;
	/// <summary>
	/// These fields describe a volume ramp on the current song, from m_songVolumeFrom to
	/// m_songVolumeTo over m_songVolumeDuration seconds. A duration of 0 means no ramp is running.
	/// </summary>
	public float m_songVolumeFrom;
	public float m_songVolumeTo;
	public float m_songVolumeTime;
	public float m_songVolumeDuration;
	/// <summary>
	/// This is set while a fade-out ramp runs, so the song stops once the ramp reaches its target.
	/// </summary>
	public bool m_songStopAtEnd;
	public Dictionary<string, int> m_colorFilterNames = new Dictionary<string, int>();
	public Texture m_colorFilterTexture;
	public int m_fade;				// 1 in, 2 wait, 3 out, 0 none
	public bool m_fadeJump;
	public string m_fadeName = string.Empty;
	public float m_fadeInDuration;
	public float m_fadeWaitDuration;
	public float m_fadeOutDuration;
	public float m_fadeTime;
	public Material m_materialFade;
	public MenuDialog m_menuDialog = new MenuDialog();
	public List<Taker> m_takers = new List<Taker>();
	public bool m_barVisible;
	/// <summary>
	/// The same value is both the bar's height and the width of each slot, in view pixels.
	/// </summary>
	public int m_itemHeight = 48;
	public bool m_locked;
	public bool m_inventoryLocked;
	public bool m_lockedByAnimEvent;
	/// <summary>
	/// The inventory item held for use on the next click's target. Most clicks clear it, and so do
	/// scene and player changes.
	/// </summary>
	public Obj m_cursorObj;
	public SubObj m_lastEventSubObj;
	public bool m_touchInventoryIconAlwaysVisible;
	public string m_startScene = string.Empty;
	public string m_startPlayer = string.Empty;

	public Game()
	{
		m_materialFade = new Material(GetShader(SHADER.FADE));
		m_materialFade.color = Color.black;
	}

	public Shader GetShader(SHADER shader)
	{
		// Shaders are looked up by the enum value's name.
		return Shader.Find(shader.ToString());
	}

	public string GetTextLanguage()
	{
		// An out-of-range language option gives an empty language.
		return (m_optionLanguageText < m_languages.Length) ? m_languages[m_optionLanguageText] : string.Empty;
	}

	public string GetAudioLanguage()
	{
		return (m_optionLanguageAudio < m_languages.Length) ? m_languages[m_optionLanguageAudio] : string.Empty;
	}

	public void Log(string text)
	{
		Debug.Log(text);
	}

	// ---- finders ------------------------------------------------------------------------------

	public Scene FindScene(string uid)
	{
		// Each finder compares case-insensitively and returns the first match, or null when there
		// is none.
		for (int i = 0; i < m_scenes.Length; i++)
		{
			if (String.Compare(m_scenes[i].m_uid, uid, true) == 0)
				return m_scenes[i];
		}
		return null;
	}

	public Obj FindObject(string uid)
	{
		for (int i = 0; i < m_objects.Length; i++)
		{
			if (String.Compare(m_objects[i].m_uid, uid, true) == 0)
				return m_objects[i];
		}
		return null;
	}

	/// <summary>
	/// An empty scene uid means the current scene.
	/// </summary>
	public SceneObj FindSceneObject(string sceneUid, string objUid)
	{
		Scene scene = (sceneUid == string.Empty) ? GetScene() : FindScene(sceneUid);
		return (scene == null) ? null : scene.FindObject(objUid);
	}

	public Effect FindEffect(string uid)
	{
		// An empty uid means no effect, which is how the optional effect slots of a scene are
		// read.
		if (uid == string.Empty)
			return null;
		for (int i = 0; i < m_effects.Length; i++)
		{
			if (String.Compare(m_effects[i].m_uid, uid, true) == 0)
				return m_effects[i];
		}
		return null;
	}

	public Variable FindVariable(string name)
	{
		for (int i = 0; i < m_variables.Count; i++)
		{
			if (String.Compare(m_variables[i].m_name, name, true) == 0)
				return m_variables[i];
		}
		return null;
	}

	public Dialog FindDialog(string uid)
	{
		for (int i = 0; i < m_dialogs.Length; i++)
		{
			if (String.Compare(m_dialogs[i].m_uid, uid, true) == 0)
				return m_dialogs[i];
		}
		return null;
	}

	public Player FindPlayer(string uid)
	{
		for (int i = 0; i < m_players.Length; i++)
		{
			if (String.Compare(m_players[i].m_uid, uid, true) == 0)
				return m_players[i];
		}
		return null;
	}

	public Sound FindSound(string name)
	{
		for (int i = 0; i < m_sounds.Count; i++)
		{
			if (String.Compare(m_sounds[i].m_name, name, true) == 0)
				return m_sounds[i];
		}
		return null;
	}

	public Cinematic FindCinematic(string uid)
	{
		for (int i = 0; i < m_cinematics.Length; i++)
		{
			if (String.Compare(m_cinematics[i].m_uid, uid, true) == 0)
				return m_cinematics[i];
		}
		return null;
	}

	public Scene GetScene()
	{
		return (m_iScene == -1) ? null : m_scenes[m_iScene];
	}

	public Player GetPlayer()
	{
		return (m_iPlayer == -1) ? null : m_players[m_iPlayer];
	}

	/// <summary>
	/// The inventory that belongs to no player.
	/// </summary>
	public Player GetDump()
	{
		return m_dump;
	}

	// ---- scenes, objects, players -------------------------------------------------------------

	public void Start()
	{
		// The player is set first. With no scene current yet, ChangePlayer raises no SWITCH, and
		// ChangeScene then binds the player's scene object.
		ChangePlayer(m_startPlayer);
		ChangeScene(m_startScene, true);
	}

	/// <summary>
	/// EXIT on the old scene, old End, new Begin, the players' scene objects rebound, then ENTER
	/// on the new scene. Both events pass the scene's own uid.
	/// </summary>
	public void ChangeScene(string uid, bool runScripts)
	{
		Scene scene = FindScene(uid);
		// An unknown uid changes nothing and raises no event.
		if (scene == null)
			return;

		Scene old = GetScene();
		if (old != null)
		{
			if (runScripts)
				old.CallEvents(UserEvent.EXIT, old.m_uid, String.Empty);
			// End is given the scene that is about to begin.
			old.End(scene);
			// m_iOldScene changes only when a scene is actually left, so it stays -1 until the
			// first change from one scene to another.
			m_iOldScene = m_iScene;
		}
		m_iScene = Array.IndexOf(m_scenes, scene);
		m_cursorObj = null;
		scene.UpdateResolution();
		scene.Begin();
		for (int i = 0; i < m_players.Length; i++)
			m_players[i].m_sceneObj = (m_players[i].m_obj == null) ? null : scene.FindObject(m_players[i].m_obj);
		if (runScripts)
			scene.CallEvents(UserEvent.ENTER, scene.m_uid, String.Empty);
	}

	/// <summary>
	/// An empty scene uid shows or hides the object in every scene. A killed object is never
	/// shown again.
	/// </summary>
	public void ShowObject(string sceneUid, string objUid, bool show)
	{
		for (int i = 0; i < m_scenes.Length; i++)
		{
			if (sceneUid != string.Empty && String.Compare(m_scenes[i].m_uid, sceneUid, true) != 0)
				continue;
			SceneObj sceneObj = m_scenes[i].FindObject(objUid);
			// Only scenes that hold the object are written, with m_visible set to 1 or 0.
			if (sceneObj != null)
				sceneObj.m_visible = (show && !sceneObj.m_obj.m_killed) ? 1 : 0;
		}
	}

	public void ChangePlayer(string uid)
	{
		Player player = FindPlayer(uid);
		if (player == null)
			return;
		m_iPlayer = Array.IndexOf(m_players, player);
		m_cursorObj = null;
		Scene scene = GetScene();
		if (scene == null)
			return;
		player.m_sceneObj = (player.m_obj == null) ? null : scene.FindObject(player.m_obj);
		scene.RevertScroll();
		scene.CallEvents(UserEvent.SWITCH, player.m_uid, String.Empty);
	}

	/// <summary>
	/// The players whose icons the inventory bar shows, to switch between them.
	/// </summary>
	public void ChangeInventoryBar(string[] players)
	{
		m_barPlayers = players;
	}

	/// <summary>
	/// The taken object's icon flies for a second into its slot of the bar.
	/// </summary>
	public void AddTakerFx(Obj obj)
	{
		Taker taker = new Taker();
		taker.m_obj = obj;
		taker.m_time = 1f;
		Player player = obj.GetPlayer();
		// The icon's target slot is the object's place among its player's items, or the first slot
		// when the object has no player.
		taker.m_x = (player == null) ? 0 : player.m_items.IndexOf(obj);
		taker.m_y = 0;
		m_takers.Add(taker);
	}

	public void OnSelect(Obj obj, SubObj subObj)
	{
		m_lastEventSubObj = subObj;
		// This needs a current scene, because GetScene() is used directly.
		GetScene().CallEvents(UserEvent.SELECT, obj.m_uid, String.Empty);
	}

	public void OnSelectEx(Obj obj, SubObj subObj)
	{
		m_lastEventSubObj = subObj;
		GetScene().CallEvents(UserEvent.SELECTEX, obj.m_uid, String.Empty);
	}

	public void OnCinematic(string name)
	{
		Scene scene = GetScene();
		if (scene != null)
			scene.CallEvents(UserEvent.CINEMATIC, name, String.Empty);
	}

	public void ShowDialog(string uid, int index)
	{
		Dialog dialog = FindDialog(uid);
		if (dialog != null && GetScene() != null)
			m_menuDialog.Show(dialog, index);
	}

	public void HideDialog()
	{
		m_menuDialog.Hide();
	}

	// ---- sound --------------------------------------------------------------------------------

	/// <summary>
	/// Plays a song in place of the current one, its volume ramping up over fadeIn seconds.
	/// </summary>
	public bool PlaySong(string name, float fadeIn)
	{
		Sound song = FindSound(name);
		// Only a known sound of type SONG plays. Anything else returns false and leaves the
		// current song playing.
		if (song == null || song.m_type != Sound.TYPE.SONG)
			return false;
		// The previous song stops at once, without a fade.
		StopCurrentSong(0f);
		m_currentSceneSong = song;
		// With a fade-in the song starts silent and ramps to 1: a fadeIn of 2 seconds raises the
		// volume by about 0.017 per frame at 30 frames a second.
		song.PrePlay((fadeIn > 0f) ? 0f : 1f);
		m_songStopAtEnd = false;
		if (fadeIn > 0f)
			SetCurrentSongVolume(1f, fadeIn);
		return true;
	}

	public void StopCurrentSong(float fadeOut)
	{
		if (m_currentSceneSong == null)
			return;
		if (fadeOut > 0f)
		{
			SetCurrentSongVolume(0f, fadeOut);
			// This is set after SetCurrentSongVolume, because that call clears it.
			m_songStopAtEnd = true;
			return;
		}
		m_currentSceneSong.Stop();
		m_currentSceneSong = null;
		m_songVolumeDuration = 0f;
	}

	public void SetCurrentSongVolume(float volume, float time)
	{
		if (m_currentSceneSong == null)
			return;
		m_songStopAtEnd = false;
		m_songVolumeFrom = m_currentSceneSong.m_volume;
		m_songVolumeTo = volume;
		m_songVolumeTime = 0f;
		m_songVolumeDuration = time;
		// A zero or negative time sets the volume at once, and the duration it leaves keeps
		// UpdateSongVolume idle.
		if (time <= 0f)
			m_currentSceneSong.m_audioSource.volume = m_currentSceneSong.m_volume = volume;
	}

	private void UpdateSongVolume()
	{
		if (m_currentSceneSong == null || m_songVolumeDuration <= 0f)
			return;
		m_songVolumeTime += m_elapsed;
		// Ramping from 0.2 to 1 over 2 seconds, after 0.5 seconds t is 0.25 and the volume is 0.4.
		float t = G.Clamp(m_songVolumeTime / m_songVolumeDuration);
		m_currentSceneSong.m_audioSource.volume = m_currentSceneSong.m_volume = m_songVolumeFrom + (m_songVolumeTo - m_songVolumeFrom) * t;
		if (t < 1f)
			return;
		m_songVolumeDuration = 0f;
		// A ramp started by StopCurrentSong ends by stopping the song for good.
		if (m_songStopAtEnd)
			StopCurrentSong(0f);
	}

	public void StopAllSounds()
	{
		for (int i = 0; i < m_sounds.Count; i++)
			m_sounds[i].Stop();
		// The scene song is stopped besides the listed sounds, and so is the current song.
		m_sceneSong.Stop();
		StopCurrentSong(0f);
	}

	// ---- frame --------------------------------------------------------------------------------

	public void OnUpdate()
	{
		m_elapsed = Time.deltaTime;
		// The click is read once so that every part of this frame sees the same click.
		bool click = Input.GetMouseButtonDown(0);

		// These four run even during a cinematic, so fades, the scenario and song ramps keep their
		// timing while it plays.
		m_cinematicPlayer.OnUpdate();
		UpdateFade();
		m_scenario.OnUpdate();
		UpdateSongVolume();

		// While a cinematic is active, the scene, the dialog and the flying icons freeze, and a
		// click only skips the cinematic.
		if (m_cinematicPlayer.IsActive())
		{
			if (click)
				m_cinematicPlayer.Skip();
			return;
		}

		Scene scene = GetScene();
		if (scene != null)
			scene.OnUpdate();

		// The dialog state is read before the dialog updates, so a dialog that closes this frame
		// still blocks this frame's click.
		bool talking = m_menuDialog.IsActive();
		if (talking)
			m_menuDialog.OnUpdate();

		for (int i = 0; i < m_takers.Count; i++)
		{
			m_takers[i].m_time -= m_elapsed;
			// i-- keeps the index on the next taker after a removal.
			if (m_takers[i].m_time <= 0f)
				m_takers.RemoveAt(i--);
		}

		// Clicks reach the scene only when no dialog is shown and nothing locks input.
		// mousePosition counts y from the bottom, so it is flipped to view pixels counted from the
		// top.
		if (click && !talking && !m_locked && !m_lockedByAnimEvent && GetScene() != null)
			OnClick((int)Input.mousePosition.x, m_rcView.height - (int)Input.mousePosition.y);
	}

	/// <summary>
	/// At full black a jump changes scene, any other fade raises FADE with its name.
	/// </summary>
	private void UpdateFade()
	{
		if (m_fade == 0)
			return;
		// Time left over at a state change is dropped, because m_fadeTime restarts from 0.
		m_fadeTime += m_elapsed;
		switch (m_fade)
		{
		case 1:
			if (m_fadeTime < m_fadeInDuration)
				break;
			m_fadeTime = 0f;
			m_fade = 2;
			// The jump happens at full black, so the scene change is hidden. The wait state
			// follows either way.
			if (m_fadeJump)
				ChangeScene(m_fadeName, true);
			else if (GetScene() != null)
				GetScene().CallEvents(UserEvent.FADE, m_fadeName, String.Empty);
			break;
		case 2:
			if (m_fadeTime < m_fadeWaitDuration)
				break;
			m_fadeTime = 0f;
			m_fade = 3;
			break;
		case 3:
			// The end of the out state ends the fade, and GetFadeAlpha returns 0 again.
			if (m_fadeTime >= m_fadeOutDuration)
				m_fade = 0;
			break;
		}
	}

	public float GetFadeAlpha()
	{
		switch (m_fade)
		{
		// Zero durations give the end value instead of dividing by zero. With a fade-in of 0.5
		// seconds, 0.25 seconds in gives an alpha of 0.5.
		case 1: return (m_fadeInDuration <= 0f) ? 1f : G.Clamp(m_fadeTime / m_fadeInDuration);
		case 2: return 1f;
		case 3: return (m_fadeOutDuration <= 0f) ? 0f : 1f - G.Clamp(m_fadeTime / m_fadeOutDuration);
		}
		return 0f;
	}

	/// <summary>
	/// A click, in view pixels: the inventory bar, then a forward label, an object, a back label,
	/// a door, else the scene itself, where the player walks.
	/// </summary>
	public void OnClick(int x, int y)
	{
		// OnClick is called only while a scene is current, as OnUpdate checks before calling it.
		Scene scene = GetScene();
		Player player = GetPlayer();
		SceneObj playerObj = (player == null) ? null : player.m_sceneObj;

		// the bottom strip opens the bar; on the open bar a click picks an item or a player
		if (y >= m_rcView.height - m_itemHeight && !m_inventoryLocked)
		{
			// The first click on the strip only opens the bar.
			if (!m_barVisible)
			{
				m_barVisible = true;
				return;
			}
			// Items fill slots from the left and bar players fill them from the right, as
			// DrawInventoryBar draws them. In a 640-wide view, x = 100 is item slot 2 and x = 630
			// is player slot (639 - 630) / 48 = 0. An item slot wins when both exist.
			int slot = x / m_itemHeight;
			int playerSlot = (m_rcView.width - 1 - x) / m_itemHeight;
			if (player != null && slot < player.m_items.Count)
				m_cursorObj = player.m_items[slot];
			else if (playerSlot < m_barPlayers.Length)
				ChangePlayer(m_barPlayers[playerSlot]);
			return;
		}
		// With the inventory locked, the strip falls through to the scene like any other click.
		m_barVisible = false;

		// the scene is drawn zoomed: the tests take the unzoomed point under the click
		int xDoc = scene.ToZoomDocCoordsX(x);
		int yDoc = scene.ToZoomDocCoordsY(y);
		int xView = scene.ToViewCoordsX(xDoc);
		int yView = scene.ToViewCoordsY(yDoc);

		// A forward label is tried before objects and hides them.
		SceneLabel label = scene.HitTestLabel(xView, yView, true);
		SceneObj sceneObj = (label == null) ? scene.HitTestObject(xView, yView, true) : null;
		if (sceneObj != null)
		{
			SubObj subObj = scene.HitTestSubObject(sceneObj, xView, yView);
			// Holding an item turns the click into USE with the item and the clicked object, and
			// the held item is dropped.
			if (m_cursorObj != null)
			{
				m_lastEventSubObj = subObj;
				Obj item = m_cursorObj;
				m_cursorObj = null;
				scene.CallEvents(UserEvent.USE, item.m_uid, sceneObj.m_obj.m_uid);
				return;
			}
			// When the player has a cell linked for selecting this object, the player walks there
			// with a message carrying the anim and direction given on that cell. Otherwise the
			// player stops and SELECT is raised at once.
			SceneCell linkedCell = (playerObj == null) ? null : playerObj.FindLinkedCellForSelect(sceneObj.m_obj);
			if (linkedCell == null)
			{
				if (playerObj != null)
					playerObj.Stop();
				OnSelect(sceneObj.m_obj, subObj);
				return;
			}
			Message message = new Message();
			message.m_type = 1;
			message.m_player = player;
			message.m_sceneObj = sceneObj;
			message.m_subObj = subObj;
			// player is not null here, because playerObj came from it.
			message.m_anim = player.m_obj.FindAnim(linkedCell.m_linkSelObj_anim);
			message.m_dir = linkedCell.m_linkSelObj_dir;
			message.m_state = 1;
			playerObj.WalkTo(linkedCell.GetX(), linkedCell.GetY(), message);
			return;
		}

		// Back labels are tried after objects, so an object standing in front of one takes the
		// click.
		if (label == null)
			label = scene.HitTestLabel(xView, yView, false);
		if (label != null)
		{
			Obj item = m_cursorObj;
			m_cursorObj = null;
			if (item != null)
				scene.OnUseLabel(item, label);
			else
				scene.OnLabel(label);
			return;
		}

		SceneDoor door = scene.HitTestDoor(xView, yView);
		if (door != null)
		{
			m_cursorObj = null;
			scene.OnDoor(door);
			return;
		}

		m_cursorObj = null;
		scene.OnClick();
		// scene.OnClick may change the scene, so the walk is ordered only while the same scene is
		// still current.
		if (playerObj != null && GetScene() == scene)
			playerObj.WalkTo(xDoc, yDoc, null);
		// a player who walks takes the view along; else the view scrolls toward the click's side
		if (scene.m_hasScrolling)
		{
			// A non-empty walk list after WalkTo means the player is moving.
			if (playerObj != null && playerObj.m_walk.Count > 0)
				scene.RevertScroll();
			else
				scene.StartScroll(xDoc, x >= m_rcView.width / 2);
		}
	}

	public void OnPostRender()
	{
		Scene scene = GetScene();
		// Everything is drawn into a view-sized temporary target, and the previous target is kept
		// so the result can be drawn into it at the end.
		RenderTexture old = G.SetRT(G.CreateRT());
		G.ClearOpaqueRT();
		if (scene != null)
		{
			scene.OnDraw();
			scene.OnDrawTexts();
		}
		DrawInventoryBar();
		m_menuDialog.OnDraw();
		// The fade covers the scene, the bar and the dialog, but not the cinematic, which is drawn
		// after it.
		if (m_fade != 0)
			G.m_device.DrawSprite(m_materialFade, m_rcView, GetFadeAlpha());
		m_cinematicPlayer.OnDraw();
		// Scene.OnDraw may have moved drawing to another target: the active one is drawn
		RenderTexture rt = G.SetRT(old);
		G.m_device.DrawView(rt, null);
		// The target that was drawn is the one released, whichever target that is.
		G.ReleaseRT(rt);
	}

	private void DrawInventoryBar()
	{
		Player player = GetPlayer();
		int top = m_rcView.height - m_itemHeight;
		if (m_barVisible)
		{
			// An opaque black strip is drawn behind the slots.
			G.m_device.DrawSprite(G.m_materialClearOpaque, new Rectangle(0, top, m_rcView.width, m_itemHeight), 1f);
			for (int i = 0; player != null && i < player.m_items.Count; i++)
				DrawIcon(player.m_items[i], new Rectangle(i * m_itemHeight, top, m_itemHeight, m_itemHeight));
			for (int i = 0; i < m_barPlayers.Length; i++)
			{
				Player other = FindPlayer(m_barPlayers[i]);
				if (other != null && other.m_obj != null)
					DrawIcon(other.m_obj, new Rectangle(m_rcView.width - (i + 1) * m_itemHeight, top, m_itemHeight, m_itemHeight));
			}
		}
		else if (m_touchInventoryIconAlwaysVisible && player != null && player.m_obj != null)
		{
			// With the bar closed, only the current player's icon shows, in the first slot.
			DrawIcon(player.m_obj, new Rectangle(0, top, m_itemHeight, m_itemHeight));
		}

		// takers fly from where the object stood to their slot
		Scene scene = GetScene();
		for (int i = 0; i < m_takers.Count; i++)
		{
			SceneObj sceneObj = (scene == null) ? null : scene.FindObject(m_takers[i].m_obj);
			// An object that is not in the current scene flies from the centre of the view.
			Point from = (sceneObj == null) ? new Point(m_rcView.width / 2, m_rcView.height / 2) : sceneObj.m_rcTrim.Center();
			// t goes from 0 to 1 as the taker's second runs out. Flying from x = 320 to the centre
			// of slot 2 at 2 × 48 + 24 = 120, t = 0.5 puts the icon at 220.
			float t = 1f - m_takers[i].m_time;
			int x = G.Lerp(t, from.x, m_takers[i].m_x * m_itemHeight + m_itemHeight / 2);
			int y = G.Lerp(t, from.y, top + m_takers[i].m_y * m_itemHeight + m_itemHeight / 2);
			DrawIcon(m_takers[i].m_obj, new Rectangle(x - m_itemHeight / 2, y - m_itemHeight / 2, m_itemHeight, m_itemHeight));
		}
	}

	private void DrawIcon(Obj obj, Rectangle rc)
	{
		if (obj.m_icon != null && obj.m_icon.m_material != null)
			G.m_device.DrawSprite(obj.m_icon.m_material, rc, 1f);
	}

	// ---- game file ----------------------------------------------------------------------------

	/// <summary>
	/// Reads the game file: languages, variables, colour filters, scenario boxes, effects,
	/// objects, scenes, players, dialogs, sounds, cinematics and the start.
	/// </summary>
	public void LoadContent(Asset asset)
	{
		// The file is read strictly in this order, with no tags, so any change here must match the
		// file. Languages come first because terms, voices and cinematic tracks each hold one
		// entry per language.
		m_languages = new string[asset.ReadShort()];
		for (int i = 0; i < m_languages.Length; i++)
			m_languages[i] = asset.ReadString();
		m_optionSubtitle = (SUBTITLE)asset.ReadByte();

		int count = asset.ReadShort();
		for (int i = 0; i < count; i++)
		{
			Variable variable = new Variable();
			variable.m_name = asset.ReadString();
			variable.m_value = asset.ReadString();
			m_variables.Add(variable);
		}

		count = asset.ReadShort();
		for (int i = 0; i < count; i++)
			m_colorFilterNames[asset.ReadString()] = asset.ReadShort();
		m_colorFilterTexture = new Texture2D(256, 256);

		m_scenario.m_boxes = new Box[asset.ReadShort()];
		// Links are kept as ids at first, in two arrays per box, because a box can link to one
		// that is read later. The second loop resolves them once all the boxes exist.
		int[][] links = new int[m_scenario.m_boxes.Length * 2][];
		for (int i = 0; i < m_scenario.m_boxes.Length; i++)
		{
			Box box = new Box();
			box.m_id = asset.ReadShort();
			box.m_type = (Box.TYPE)asset.ReadByte();
			box.m_initSuccess = asset.ReadBool();
			box.m_initSuccessBox = asset.ReadShort();
			box.m_cinematic = asset.ReadString();
			box.m_cinematicName = asset.ReadString();
			// A box marked init-success starts out both entered and succeeded.
			box.m_enter = box.m_success = box.m_initSuccess;
			links[i * 2] = ReadShorts(asset);
			links[i * 2 + 1] = ReadShorts(asset);
			m_scenario.m_boxes[i] = box;
		}
		for (int i = 0; i < m_scenario.m_boxes.Length; i++)
		{
			// Array.ConvertAll maps each id through FindBox to the linked box.
			m_scenario.m_boxes[i].m_sources = Array.ConvertAll(links[i * 2], id => m_scenario.FindBox(id));
			m_scenario.m_boxes[i].m_targets = Array.ConvertAll(links[i * 2 + 1], id => m_scenario.FindBox(id));
		}

		// Effects, and then objects, are read before scenes and players, because those look them
		// up by uid.
		m_effects = new Effect[asset.ReadShort()];
		for (int i = 0; i < m_effects.Length; i++)
		{
			m_effects[i] = new Effect();
			m_effects[i].m_uid = asset.ReadString();
			m_effects[i].LoadContent(asset);
		}

		m_objects = new Obj[asset.ReadShort()];
		for (int i = 0; i < m_objects.Length; i++)
			m_objects[i] = ReadObj(asset);

		m_scenes = new Scene[asset.ReadShort()];
		for (int i = 0; i < m_scenes.Length; i++)
			m_scenes[i] = ReadScene(asset);

		m_players = new Player[asset.ReadShort()];
		for (int i = 0; i < m_players.Length; i++)
		{
			Player player = new Player();
			player.m_uid = asset.ReadString();
			// Players name their object and their items by uid, and these are found among the
			// objects read above.
			player.m_obj = FindObject(asset.ReadString());
			player.m_hasScroll = asset.ReadBool();
			player.m_hasSmooth = asset.ReadBool();
			count = asset.ReadShort();
			for (int j = 0; j < count; j++)
				player.AddItem(FindObject(asset.ReadString()));
			m_players[i] = player;
		}

		m_dialogs = new Dialog[asset.ReadShort()];
		for (int i = 0; i < m_dialogs.Length; i++)
		{
			Dialog dialog = new Dialog();
			dialog.m_uid = asset.ReadString();
			// Dialog scripts carry no goal.
			dialog.m_scriptEnter = ReadScript(asset, null);
			dialog.m_scriptExit = ReadScript(asset, null);
			dialog.m_defaultIfEmptyIDs = ReadShorts(asset);
			dialog.m_root = ReadSentence(asset);
			m_dialogs[i] = dialog;
		}

		count = asset.ReadShort();
		for (int i = 0; i < count; i++)
		{
			Sound sound = new Sound((Sound.TYPE)asset.ReadByte());
			sound.m_name = asset.ReadString();
			m_sounds.Add(sound);
		}

		m_cinematics = new Cinematic[asset.ReadShort()];
		for (int i = 0; i < m_cinematics.Length; i++)
		{
			Cinematic cinematic = new Cinematic();
			cinematic.m_uid = asset.ReadString();
			cinematic.m_videoFile = asset.ReadString();
			// The ratio is stored in hundredths, and subtitle times are stored in milliseconds.
			cinematic.m_ratio = asset.ReadShort() / 100f;
			cinematic.m_audioFiles = new string[m_languages.Length];
			cinematic.m_subs = new List<CinematicText>[m_languages.Length];
			for (int l = 0; l < m_languages.Length; l++)
			{
				cinematic.m_audioFiles[l] = asset.ReadString();
				cinematic.m_subs[l] = new List<CinematicText>();
				count = asset.ReadShort();
				for (int j = 0; j < count; j++)
				{
					CinematicText text = new CinematicText();
					text.m_start = asset.ReadInt() / 1000f;
					text.m_end = asset.ReadInt() / 1000f;
					text.m_text = asset.ReadString();
					cinematic.m_subs[l].Add(text);
				}
			}
			m_cinematics[i] = cinematic;
		}

		m_startScene = asset.ReadString();
		m_startPlayer = asset.ReadString();

		// inventory icons stay loaded for the whole game
		Asset graphics = G.OpenAsset(G.m_pathGraphics);
		// Icons begin even when the graphics pack fails to open, and are then given a null asset.
		for (int i = 0; i < m_objects.Length; i++)
		{
			if (m_objects[i].m_icon != null)
				m_objects[i].m_icon.Begin(graphics);
		}
		if (graphics != null)
			graphics.Close();
	}

	private int[] ReadShorts(Asset asset)
	{
		int[] values = new int[asset.ReadShort()];
		for (int i = 0; i < values.Length; i++)
			values[i] = asset.ReadShort();
		return values;
	}

	private Term ReadTerm(Asset asset)
	{
		Term term = new Term();
		// One string is read per language, in language order.
		for (int i = 0; i < m_languages.Length; i++)
			term.m_values[i] = asset.ReadString();
		return term;
	}

	private Rectangle ReadRect(Asset asset)
	{
		// The fields are read as x, y, width and height, from left to right.
		return new Rectangle(asset.ReadShort(), asset.ReadShort(), asset.ReadShort(), asset.ReadShort());
	}

	/// <summary>
	/// A script is preceded by the id of the box it belongs to, 0 none.
	/// </summary>
	private Script ReadScript(Asset asset, Goal goal)
	{
		Script script = new Script();
		// Boxes are read before anything that holds scripts, so this lookup can find them.
		script.m_box = m_scenario.FindBox(asset.ReadShort());
		script.m_goal = goal;
		script.LoadContent(asset);
		return script;
	}

	private Sprite ReadSprite(Asset asset)
	{
		Sprite sprite = new Sprite();
		sprite.m_offset = asset.ReadInt();
		sprite.m_size = asset.ReadInt();
		sprite.m_width = asset.ReadShort();
		sprite.m_height = asset.ReadShort();
		return sprite;
	}

	private BackgroundSprite ReadBackground(Asset asset)
	{
		BackgroundSprite background = new BackgroundSprite();
		background.m_rowCount = asset.ReadShort();
		background.m_colCount = asset.ReadShort();
		background.m_width = asset.ReadShort();
		background.m_height = asset.ReadShort();
		// Tiles are stored row-major, the order in which Device.DrawSprite indexes them.
		background.m_sprites = new Sprite[background.m_rowCount * background.m_colCount];
		for (int i = 0; i < background.m_sprites.Length; i++)
			background.m_sprites[i] = ReadSprite(asset);
		return background;
	}

	private Obj ReadObj(Asset asset)
	{
		Obj obj = new Obj();
		obj.m_uid = asset.ReadString();
		obj.m_title = ReadTerm(asset);
		obj.m_disabled = asset.ReadBool();
		obj.m_bboxDetection = asset.ReadBool();
		obj.m_icon = asset.ReadBool() ? ReadSprite(asset) : null;
		obj.m_subObjs = new SubObj[asset.ReadShort()];
		for (int i = 0; i < obj.m_subObjs.Length; i++)
		{
			SubObj subObj = new SubObj();
			subObj.m_obj = obj;
			subObj.m_name = asset.ReadString();
			subObj.m_title = ReadTerm(asset);
			obj.m_subObjs[i] = subObj;
		}
		obj.m_anims = new Anim[asset.ReadShort()];
		for (int i = 0; i < obj.m_anims.Length; i++)
		{
			Anim anim = new Anim();
			anim.m_name = asset.ReadString();
			anim.m_fps = asset.ReadShort();
			anim.m_linkFrame = asset.ReadShort();
			anim.m_loopCount = asset.ReadShort();
			anim.m_loopRangeMin = asset.ReadShort();
			anim.m_loopRangeMax = asset.ReadShort();
			anim.m_loopRangeCount = asset.ReadShort();
			anim.m_profile = (PROFILE)asset.ReadByte();
			anim.m_dirs = new AnimDir[AnimDir.COUNT];
			anim.m_sprites = new List<Sprite>();
			for (int d = 0; d < AnimDir.COUNT; d++)
			{
				AnimDir dir = new AnimDir();
				dir.m_id = d;
				// Directions may have different frame counts. m_frameCount keeps the largest, and
				// the default direction is the first one that has frames.
				dir.m_frames = new Frame[asset.ReadShort()];
				for (int f = 0; f < dir.m_frames.Length; f++)
				{
					Frame frame = new Frame();
					frame.m_index = f;
					frame.m_rcTrim = ReadRect(asset);
					Mask mask = new Mask();
					mask.m_offset = asset.ReadInt();
					mask.m_size = asset.ReadInt();
					// A mask offset of 0 means the frame has no mask.
					frame.m_mask = (mask.m_offset == 0) ? null : mask;
					frame.m_sprite = ReadSprite(asset);
					anim.m_sprites.Add(frame.m_sprite);
					// Each frame holds one rectangle per sub-object.
					frame.m_subObjRects = new Rectangle[obj.m_subObjs.Length];
					for (int s = 0; s < obj.m_subObjs.Length; s++)
						frame.m_subObjRects[s] = ReadRect(asset);
					dir.m_frames[f] = frame;
				}
				anim.m_frameCount = Math.Max(anim.m_frameCount, dir.m_frames.Length);
				if (anim.m_defaultDir == null && dir.m_frames.Length > 0)
					anim.m_defaultDir = dir;
				anim.m_dirs[d] = dir;
			}
			obj.m_anims[i] = anim;
		}
		return obj;
	}

	private Scene ReadScene(Asset asset)
	{
		Scene scene = new Scene();
		scene.m_uid = asset.ReadString();
		scene.m_song = asset.ReadString();
		scene.m_width = asset.ReadShort();
		scene.m_height = asset.ReadShort();
		// Cells are 16 pixels and the count rounds up: a width of 100 gives 7 columns.
		scene.m_colCount = (scene.m_width + 15) / 16;
		scene.m_rowCount = (scene.m_height + 15) / 16;
		scene.m_background = ReadBackground(asset);
		// There are four mask layers and two far layers. Each one is read only when its flag byte
		// is set, and an absent layer is left untouched.
		for (int i = 0; i < 4; i++)
		{
			if (!asset.ReadBool())
				continue;
			scene.m_masks[i] = ReadBackground(asset);
			scene.m_maskVisibles[i] = asset.ReadBool();
			scene.m_maskSpeeds[i] = asset.ReadShort() / 100f;
			scene.m_maskEffects[i] = FindEffect(asset.ReadString());
		}
		for (int i = 0; i < 2; i++)
		{
			if (!asset.ReadBool())
				continue;
			scene.m_farBacks[i] = ReadBackground(asset);
			scene.m_farVisibles[i] = asset.ReadBool();
			scene.m_farSpeeds[i] = asset.ReadShort() / 100f;
			scene.m_farEffects[i] = FindEffect(asset.ReadString());
		}
		scene.m_postEffect = FindEffect(asset.ReadString());
		scene.m_backEffect = FindEffect(asset.ReadString());

		scene.m_objects = new SceneObj[asset.ReadShort()];
		for (int i = 0; i < scene.m_objects.Length; i++)
			scene.m_objects[i] = ReadSceneObj(asset, scene);
		scene.m_sortedObjects = new SceneObj[scene.m_objects.Length];

		scene.m_labels = new SceneLabel[asset.ReadShort()];
		for (int i = 0; i < scene.m_labels.Length; i++)
		{
			SceneLabel label = new SceneLabel();
			label.m_scene = scene;
			label.m_name = asset.ReadString();
			label.m_x = asset.ReadShort();
			label.m_y = asset.ReadShort();
			label.m_width = asset.ReadShort();
			label.m_height = asset.ReadShort();
			label.m_title = ReadTerm(asset);
			label.m_showTitle = asset.ReadBool();
			label.m_forward = asset.ReadBool();
			scene.m_labels[i] = label;
		}

		scene.m_doors = new SceneDoor[asset.ReadShort()];
		for (int i = 0; i < scene.m_doors.Length; i++)
		{
			SceneDoor door = new SceneDoor();
			door.m_scene = scene;
			door.m_name = asset.ReadString();
			door.m_x = asset.ReadShort();
			door.m_y = asset.ReadShort();
			door.m_width = asset.ReadShort();
			door.m_height = asset.ReadShort();
			door.m_title = ReadTerm(asset);
			scene.m_doors[i] = door;
		}

		scene.m_events = new UserEvent[asset.ReadShort()];
		for (int i = 0; i < scene.m_events.Length; i++)
		{
			UserEvent userEvent = new UserEvent();
			userEvent.m_type = asset.ReadByte();
			userEvent.m_param1 = asset.ReadString();
			userEvent.m_param2 = asset.ReadString();
			userEvent.m_script = ReadScript(asset, null);
			scene.m_events[i] = userEvent;
		}

		scene.m_goals = new Goal[asset.ReadShort()];
		for (int i = 0; i < scene.m_goals.Length; i++)
		{
			Goal goal = new Goal();
			goal.m_name = asset.ReadString();
			goal.m_state = -1;
			goal.m_states = new GoalState[asset.ReadShort()];
			for (int j = 0; j < goal.m_states.Length; j++)
			{
				GoalState state = new GoalState();
				state.m_name = asset.ReadString();
				// Goal state scripts keep their goal, unlike event and dialog scripts.
				state.m_enter = ReadScript(asset, goal);
				state.m_exit = ReadScript(asset, goal);
				goal.m_states[j] = state;
			}
			scene.m_goals[i] = goal;
		}

		// the voice-over object says what no object of the scene says
		SceneObj voiceOver = new SceneObj();
		voiceOver.m_scene = scene;
		voiceOver.m_obj = new Obj();
		voiceOver.m_obj.m_title = new Term();
		voiceOver.Keep();
		scene.m_voiceOverObj = voiceOver;

		// Reset runs last, once every part of the scene exists.
		scene.Reset();
		return scene;
	}

	private SceneObj ReadSceneObj(Asset asset, Scene scene)
	{
		SceneObj sceneObj = new SceneObj();
		sceneObj.m_scene = scene;
		sceneObj.m_obj = FindObject(asset.ReadString());
		// m_visible and m_dir are stored one higher, so a byte of 0 in the file reads as -1.
		sceneObj.m_visible = asset.ReadByte() - 1;
		// Positions are kept in thousandths of a pixel.
		sceneObj.m_x1K = asset.ReadShort() * 1000;
		sceneObj.m_y1K = asset.ReadShort() * 1000;
		sceneObj.m_height3D = asset.ReadShort();
		sceneObj.m_scaleTop = asset.ReadShort() / 100f;
		sceneObj.m_scaleBottom = asset.ReadShort() / 100f;
		sceneObj.m_zoomTop = asset.ReadShort() / 100f;
		sceneObj.m_zoomBottom = asset.ReadShort() / 100f;
		sceneObj.m_speedX = asset.ReadShort();
		sceneObj.m_speedY = asset.ReadShort();
		sceneObj.m_defaultStopAnim = asset.ReadString();
		sceneObj.m_defaultTalkAnim = asset.ReadString();
		sceneObj.m_defaultWalkAnim = asset.ReadString();
		// The starting anim is looked up on the object found above, so that object must exist.
		sceneObj.m_anim = sceneObj.m_obj.FindAnim(asset.ReadString());
		sceneObj.m_dir = asset.ReadByte() - 1;
		sceneObj.m_flag = asset.ReadString();

		int count = asset.ReadShort();
		for (int i = 0; i < count; i++)
		{
			Sheet sheet = new Sheet();
			sheet.m_cells = new SceneCell[asset.ReadShort()];
			List<SceneCell> eventCells = new List<SceneCell>();
			for (int j = 0; j < sheet.m_cells.Length; j++)
			{
				SceneCell cell = new SceneCell();
				cell.m_col = asset.ReadShort();
				cell.m_row = asset.ReadShort();
				cell.m_isEvent = asset.ReadBool();
				cell.m_name = asset.ReadString();
				cell.m_linkSelObj_obj = asset.ReadString();
				cell.m_linkSelObj_anim = asset.ReadString();
				cell.m_linkSelObj_dir = (sbyte)(asset.ReadByte() - 1);
				// Event cells are also collected separately for the sheet's m_eventCells.
				if (cell.m_isEvent)
					eventCells.Add(cell);
				sheet.m_cells[j] = cell;
			}
			sheet.m_eventCells = eventCells.ToArray();
			// The router is built only after all of the sheet's cells have been read.
			sheet.m_router = new Router(sheet);
			sceneObj.m_sheets[i] = sheet;
		}

		count = asset.ReadShort();
		for (int i = 0; i < count; i++)
		{
			SpotPath path = new SpotPath();
			path.m_spots = new Spot[asset.ReadShort()];
			for (int j = 0; j < path.m_spots.Length; j++)
			{
				Spot spot = new Spot();
				spot.m_name = asset.ReadString();
				spot.m_x = asset.ReadShort();
				spot.m_y = asset.ReadShort();
				spot.m_speed = asset.ReadShort();
				// Spot pauses are stored in milliseconds.
				spot.m_pause = asset.ReadShort() / 1000f;
				path.m_spots[j] = spot;
			}
			sceneObj.m_paths[i] = path;
		}

		sceneObj.Keep();
		return sceneObj;
	}

	private Sentence ReadSentence(Asset asset)
	{
		Sentence sentence = new Sentence();
		sentence.m_id = asset.ReadShort();
		sentence.m_choice = asset.ReadBool();
		sentence.m_visible = sentence.m_curVisible = asset.ReadBool();
		sentence.m_onShow = asset.ReadShort();
		sentence.m_text = ReadTerm(asset);
		sentence.m_speaker = asset.ReadString();
		sentence.m_voice = new SentenceVoice();
		for (int l = 0; l < m_languages.Length; l++)
		{
			int count = asset.ReadShort();
			for (int i = 0; i < count; i++)
				sentence.m_voice.m_paths[l].Add(asset.ReadString());
		}
		sentence.m_shows = ReadShorts(asset);
		sentence.m_children = new Sentence[asset.ReadShort()];
		// Children follow their parent depth first, so the whole dialog tree is read by one
		// recursive call.
		for (int i = 0; i < sentence.m_children.Length; i++)
			sentence.m_children[i] = ReadSentence(asset);
		return sentence;
	}

	// ---- savegame -----------------------------------------------------------------------------

	public void SaveGame()
	{
		// File.Create replaces any earlier savegame.
		using (FileStream stream = File.Create(G.m_pathSavegame))
			SerializeSavegame(stream);
	}

	/// <summary>
	/// Variables, boxes, objects, players and inventories, the current and old scene, each scene
	/// and each dialog; DeserializeSavegame reads them back in the same order.
	/// </summary>
	public void SerializeSavegame(Stream stream)
	{
		// Numbers are written as strings, and DeserializeSavegame parses them back with
		// Int32.Parse. The layout has no tags, so the two methods must keep exactly the same
		// order.
		G.WriteString(stream, m_variables.Count.ToString());
		for (int i = 0; i < m_variables.Count; i++)
		{
			G.WriteString(stream, m_variables[i].m_name);
			G.WriteString(stream, m_variables[i].m_value);
		}
		for (int i = 0; i < m_scenario.m_boxes.Length; i++)
		{
			Box box = m_scenario.m_boxes[i];
			G.WriteBool(stream, box.m_enter);
			G.WriteBool(stream, box.m_success);
			// Targets are saved because DeserializeSavegame replaces each box's targets with the
			// saved ones.
			G.WriteString(stream, box.m_targets.Length.ToString());
			for (int j = 0; j < box.m_targets.Length; j++)
				G.WriteString(stream, box.m_targets[j].m_id.ToString());
		}
		for (int i = 0; i < m_objects.Length; i++)
		{
			G.WriteBool(stream, m_objects[i].m_killed);
			G.WriteString(stream, m_objects[i].m_title.m_sub.ToString());
		}
		// The loop runs one past the players so that m_dump is saved last.
		for (int i = 0; i <= m_players.Length; i++)
		{
			Player player = (i < m_players.Length) ? m_players[i] : m_dump;
			G.WriteString(stream, (player.m_obj == null) ? string.Empty : player.m_obj.m_uid);
			G.WriteBool(stream, player.m_hasScroll);
			G.WriteString(stream, player.m_items.Count.ToString());
			for (int j = 0; j < player.m_items.Count; j++)
				G.WriteString(stream, player.m_items[j].m_uid);
		}
		G.WriteString(stream, (GetPlayer() == null) ? string.Empty : GetPlayer().m_uid);
		// An empty bar joins to an empty string, which the reader turns back into an empty array
		// rather than an array holding one empty name.
		G.WriteString(stream, String.Join(",", m_barPlayers));
		// With no scene current yet, the start scene is saved instead.
		G.WriteString(stream, (GetScene() == null) ? m_startScene : GetScene().m_uid);
		G.WriteString(stream, m_iOldScene.ToString());
		for (int i = 0; i < m_scenes.Length; i++)
			m_scenes[i].SerializeSavegame(stream);
		for (int i = 0; i < m_dialogs.Length; i++)
			m_dialogs[i].SerializeSavegame(stream);
	}

	/// <summary>
	/// From the reset state of the scenes and dialogs, reads what SerializeSavegame wrote and
	/// enters the saved scene.
	/// </summary>
	public void DeserializeSavegame(Asset asset)
	{
		// Scenes and dialogs are reset first, because their readers restore the saved state on top
		// of that reset state.
		for (int i = 0; i < m_scenes.Length; i++)
			m_scenes[i].Reset();
		for (int i = 0; i < m_dialogs.Length; i++)
			m_dialogs[i].Reset();

		m_variables.Clear();
		int count = Int32.Parse(asset.ReadString());
		for (int i = 0; i < count; i++)
		{
			Variable variable = new Variable();
			variable.m_name = asset.ReadString();
			variable.m_value = asset.ReadString();
			m_variables.Add(variable);
		}
		for (int i = 0; i < m_scenario.m_boxes.Length; i++)
		{
			Box box = m_scenario.m_boxes[i];
			box.m_enter = asset.ReadBool();
			box.m_success = asset.ReadBool();
			box.m_targets = new Box[Int32.Parse(asset.ReadString())];
			for (int j = 0; j < box.m_targets.Length; j++)
				box.m_targets[j] = m_scenario.FindBox(Int32.Parse(asset.ReadString()));
		}
		for (int i = 0; i < m_objects.Length; i++)
		{
			m_objects[i].m_killed = asset.ReadBool();
			m_objects[i].m_title.m_sub = Int32.Parse(asset.ReadString());
		}
		for (int i = 0; i <= m_players.Length; i++)
		{
			Player player = (i < m_players.Length) ? m_players[i] : m_dump;
			player.m_obj = FindObject(asset.ReadString());
			player.m_hasScroll = asset.ReadBool();
			// Items are cleared so that the saved inventory replaces the one loaded from the game
			// file.
			player.m_items.Clear();
			count = Int32.Parse(asset.ReadString());
			for (int j = 0; j < count; j++)
				player.AddItem(FindObject(asset.ReadString()));
		}
		string playerUid = asset.ReadString();
		string barPlayers = asset.ReadString();
		m_barPlayers = (barPlayers == string.Empty) ? new string[0] : barPlayers.Split(',');
		string sceneUid = asset.ReadString();
		m_iOldScene = Int32.Parse(asset.ReadString());		// before ENTER, which may ask for it
		for (int i = 0; i < m_scenes.Length; i++)
			m_scenes[i].DeserializeSavegame(asset);
		for (int i = 0; i < m_dialogs.Length; i++)
			m_dialogs[i].DeserializeSavegame(asset);

		// The player is set before the scene, so ChangeScene binds the saved player's scene object
		// and ENTER sees it.
		ChangePlayer(playerUid);
		ChangeScene(sceneUid, true);
	}
}
