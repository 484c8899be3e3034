/*
 * Runs one game screen: layered backgrounds, sorted objects, labels, doors, user events, goals and
 * timed delays, with horizontal scrolling and a player-driven zoom. Reset restores the authored
 * layer visibility and effects. Begin loads sprites from the graphics asset and starts effects and
 * goals, and End stops them. Each frame OnUpdate advances scrolling, zoom, delays and objects and
 * then re-sorts by depth, and OnDraw paints far layers, background, sprites and masks back to
 * front. Scene space maps to view space through m_rc and m_scroll, and the zoom methods add m_zoom
 * around the view center. Saving and loading must read and write fields in the same order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class Scene
{
	/// <summary>
	/// Authored visibility of the two far layers, which Reset applies; the index matches
	/// m_farBacks, m_farSpeeds and m_farEffects.
	/// </summary>
	public bool[] m_farVisibles = new bool[2];
	/// <summary>
	/// Authored visibility of the four masks, which Reset applies; the index matches m_masks,
	/// m_maskSpeeds, m_maskEffects and the fade arrays.
	/// </summary>
	public bool[] m_maskVisibles = new bool[4];
	public string m_uid;
	public string m_song;
	public BackgroundSprite m_background;
	/// <summary>
	/// Foreground layers drawn over the sprites; slots may be null. They are drawn from index 3
	/// down to 0, so index 0 ends on top.
	/// </summary>
	public BackgroundSprite[] m_masks = new BackgroundSprite[4];
	/// <summary>
	/// Far layers behind the main background, drawn index 1 first, so index 0 lies over index 1;
	/// slots may be null.
	/// </summary>
	public BackgroundSprite[] m_farBacks = new BackgroundSprite[2];
	/// <summary>
	/// Authored effects. Reset copies them into the m_cur fields, and only those copies are begun,
	/// ended, drawn and saved.
	/// </summary>
	public Effect m_postEffect;
	public Effect m_backEffect;
	public Effect[] m_maskEffects = new Effect[4];
	public Effect[] m_farEffects = new Effect[2];
	public SceneObj m_voiceOverObj;
	public SceneObj[] m_objects;
	public SceneLabel[] m_labels;
	public SceneDoor[] m_doors;
	public UserEvent[] m_events;
	public Goal[] m_goals;
	/// <summary>
	/// Per-layer scroll factor: 0 stretches the layer's extra width over the scroll range, and any
	/// other value shifts the layer by m_scroll times the factor.
	/// </summary>
	public float[] m_maskSpeeds = new float[4];
	public float[] m_farSpeeds = new float[2];
	public int m_width;
	public int m_height;
	public int m_colCount;
	public int m_rowCount;
	/// <summary>
	/// m_rcAll keeps the full scene width, while m_rc is clipped to the view width when the scene
	/// is wider than the view.
	/// </summary>
	public Rectangle m_rcAll;
	public Rectangle m_rc;
	/// <summary>
	/// Current scale used by the zoom transforms. m_zoomTrg is its target, and 0 in m_zoomTrg makes
	/// the next UpdateZoom snap instead of easing.
	/// </summary>
	public float m_zoom;
	public float m_zoomTrg;
	/// <summary>
	/// Half the extra width and height of the zoomed view, subtracted so that scaling stays
	/// centered.
	/// </summary>
	public int m_xZoom;
	public int m_yZoom;
	public Rectangle m_rcZoom;
	public bool m_hasScrolling;
	/// <summary>
	/// Horizontal scroll in pixels, subtracted from scene x in ToViewCoordsX; it stays 0 unless
	/// m_hasScrolling is set.
	/// </summary>
	public int m_scroll;
	/// <summary>
	/// -1 centers on the player at the next update, 0 follows the player, 1 eases toward a
	/// StartScroll target, and 2 eases back to the player-centered scroll.
	/// </summary>
	public int m_scrollLerpState = -1;
	/// <summary>
	/// Progress of an eased scroll, from 0 to 1.
	/// </summary>
	public float m_scrollLerpScale;
	public int m_scrollLerpStart;
	public int m_scrollLerpEnd;
	/// <summary>
	/// Pending timers, advanced in OnUpdate, removed when they expire, and cleared in End.
	/// </summary>
	public List<Delay> m_delays = new List<Delay>();
	/// <summary>
	/// The objects ordered by ascending m_z + m_height3D, kept by UpdateZIndex. They are drawn in
	/// this order and hit-tested from the end, so a later entry is on top.
	/// </summary>
	public SceneObj[] m_sortedObjects;
	public Effect m_curPostEffect;
	public Effect[] m_curMaskEffects = new Effect[4];
	public Effect m_curBackEffect;
	public Effect[] m_curFarEffects = new Effect[2];
	/// <summary>
	/// Per-mask fade state: a positive direction fades in, a negative one fades out, and 0 means no
	/// fade. Time is advanced in OnDraw up to the duration.
	/// </summary>
	public float[] m_fadeMaskDirs = new float[4];
	public float[] m_fadeMaskTimes = new float[4];
	public float[] m_fadeMaskDurations = new float[4];

	public Scene()
	{
	}

	public void UpdateResolution()
	{
		// A scene narrower than the view is centered, e.g. view 1280 and scene 1000 give x = 140.
		// A wider one starts at 0, is clipped to the view width, and turns scrolling on.
		m_rc.x = (m_width < G.m_game.m_rcView.width) ? (G.m_game.m_rcView.width - m_width) / 2 : 0;
		m_rc.y = 0;
		m_rc.width = m_width;
		m_rc.height = m_height;
		m_rcAll = m_rc;
		if (m_rc.width > G.m_game.m_rcView.width)
		{
			m_rc.width = G.m_game.m_rcView.width;
			m_hasScrolling = true;
		}
		else
		{
			m_hasScrolling = false;
		}
		m_scroll = 0;
		m_scrollLerpState = 0;
	}

	public void Reset()
	{
		// End runs first so that effects, sprites and goals are stopped before the authored state
		// is copied back.
		End();

		m_curPostEffect = m_postEffect;
		for (int i = 0; i < 4; i++)
		{
			if (m_masks[i] != null) m_masks[i].SetVisible(m_maskVisibles[i]);
			m_curMaskEffects[i] = m_maskEffects[i];
			// Any fade still in progress is cancelled, and the mask keeps the visibility just set.
			m_fadeMaskDirs[i] = 0f;
		}

		m_curBackEffect = m_backEffect;
		for (int i = 0; i < 2; i++)
		{
			if (m_farBacks[i] != null) m_farBacks[i].SetVisible(m_farVisibles[i]);
			m_curFarEffects[i] = m_farEffects[i];
		}

		for (int i = 0; i < m_labels.Length; i++)
		{
			m_labels[i].Reset();
		}

		for (int i = 0; i < m_doors.Length; i++)
		{
			m_doors[i].Reset();
		}

		for (int i = 0; i < m_objects.Length; i++)
		{
			m_objects[i].Reset();
		}

		m_voiceOverObj.Reset();
	}

	public void SerializeSavegame(Stream stream)
	{
		// Layout: post effect uid, then a visibility bool and effect uid for each of the 4 masks,
		// then the back effect uid, then a bool and uid for each of the 2 far layers, then every
		// object. An absent effect is written as String.Empty. DeserializeSavegame reads in
		// exactly this order.
		G.WriteString(stream, (m_curPostEffect == null) ? String.Empty : m_curPostEffect.m_uid);
		for (int i = 0; i < 4; i++)
		{
			G.WriteBool(stream, (m_masks[i] == null) ? false : m_masks[i].IsVisible());
			G.WriteString(stream, (m_curMaskEffects[i] == null) ? String.Empty : m_curMaskEffects[i].m_uid);
		}
		G.WriteString(stream, (m_curBackEffect == null) ? String.Empty : m_curBackEffect.m_uid);
		for (int i = 0; i < 2; i++)
		{
			G.WriteBool(stream, (m_farBacks[i] == null) ? false : m_farBacks[i].IsVisible());
			G.WriteString(stream, (m_curFarEffects[i] == null) ? String.Empty : m_curFarEffects[i].m_uid);
		}

		for (int i = 0; i < m_objects.Length; i++)
		{
			m_objects[i].SerializeSavegame(stream);
		}
	}

	public void DeserializeSavegame(Asset asset)
	{
		m_curPostEffect = G.m_game.FindEffect(asset.ReadString());
		for (int i = 0; i < 4; i++)
		{
			// The bool is read even for an empty slot, so that the following fields stay aligned
			// with what SerializeSavegame wrote.
			if (m_masks[i] != null) m_masks[i].SetVisible(asset.ReadBool());
			else asset.ReadBool();
			m_curMaskEffects[i] = G.m_game.FindEffect(asset.ReadString());
		}
		m_curBackEffect = G.m_game.FindEffect(asset.ReadString());
		for (int i = 0; i < 2; i++)
		{
			if (m_farBacks[i] != null) m_farBacks[i].SetVisible(asset.ReadBool());
			else asset.ReadBool();
			m_curFarEffects[i] = G.m_game.FindEffect(asset.ReadString());
		}

		for (int i = 0; i < m_objects.Length; i++)
		{
			m_objects[i].DeserializeSavegame(asset);
		}
	}

	public void Begin()
	{
		// Without the graphics asset Begin returns at once, and no song, effect, sprite or goal is
		// started.
		Asset asset = G.OpenAsset(G.m_pathGraphics);
		if (asset == null) return;

		if (m_song != String.Empty)
		{
			G.m_game.StopCurrentSong(0f);		// the song played before it stops, and its ramp ends
			// The shared scene song object is renamed and prepared, then recorded as the current
			// scene song; End stops it only when m_song is non-empty.
			G.m_game.m_sceneSong.m_name = m_song;
			G.m_game.m_sceneSong.PrePlay(1f);
			G.m_game.m_currentSceneSong = G.m_game.m_sceneSong;
		}

		if (m_curPostEffect != null)
		{
			m_curPostEffect.Begin();
		}
		for (int i = 0; i < 4; i++)
		{
			if (m_curMaskEffects[i] != null)
			{
				m_curMaskEffects[i].Begin();
			}
		}

		if (m_curBackEffect != null)
		{
			m_curBackEffect.Begin();
		}
		for (int i = 0; i < 2; i++)
		{
			if (m_curFarEffects[i] != null)
			{
				m_curFarEffects[i].Begin();
			}
		}

		m_background.Begin(asset);
		for (int i = 0; i < 4; i++)
		{
			if (m_masks[i] != null)
			{
				m_masks[i].Begin(asset);
			}
		}
		for (int i = 0; i < 2; i++)
		{
			if (m_farBacks[i] != null)
			{
				m_farBacks[i].Begin(asset);
			}
		}

		for (int i = 0; i < m_objects.Length; i++)
		{
			m_objects[i].Begin(asset);
		}

		m_voiceOverObj.Begin(asset);

		// Runs after every object and the voice-over have been loaded from the asset: objects
		// whose m_visible is -1 are passed to ShowObject with this scene's uid.
		for (int i = 0; i < m_objects.Length; i++)
		{
			if (m_objects[i].m_visible == -1)
			{
				G.m_game.ShowObject(m_uid, m_objects[i].m_obj.m_uid, true);
			}
		}

		for (int i = 0; i < m_goals.Length; i++)
		{
			m_goals[i].Begin();
		}

		// Builds the depth order before the first draw or hit test uses m_sortedObjects.
		UpdateZIndex();

		asset.Close();

		// State -1 makes the first UpdateScrolling center on the player, and m_zoomTrg 0 makes the
		// first UpdateZoom snap to the player's depth zoom.
		m_scrollLerpState = -1;
		m_zoom = 1f;
		m_zoomTrg = 0f;
		m_xZoom = 0;
		m_yZoom = 0;
	}

	public void End(Scene nextScene = null)
	{
		for (int i = 0; i < m_goals.Length; i++)
		{
			m_goals[i].End();
		}

		if (m_curPostEffect != null)
		{
			m_curPostEffect.End();
		}
		for (int i = 0; i < 4; i++)
		{
			if (m_curMaskEffects[i] != null)
			{
				m_curMaskEffects[i].End();
			}
		}

		if (m_curBackEffect != null)
		{
			m_curBackEffect.End();
		}
		for (int i = 0; i < 2; i++)
		{
			if (m_curFarEffects[i] != null)
			{
				m_curFarEffects[i].End();
			}
		}

		// Pending timers are dropped, so a delay started in this scene never fires later.
		m_delays.Clear();

		m_background.End();
		for (int i = 0; i < 4; i++)
		{
			if (m_masks[i] != null)
			{
				m_masks[i].End();
			}
		}
		for (int i = 0; i < 2; i++)
		{
			if (m_farBacks[i] != null)
			{
				m_farBacks[i].End();
			}
		}

		for (int i = 0; i < m_objects.Length; i++)
		{
			// Each object is given the scene that follows, which may be null, for example when
			// Reset calls End.
			m_objects[i].End(nextScene);
		}

		m_voiceOverObj.End(nextScene);

		// The shared scene song, or a song played in its place, is stopped only when this scene
		// set one in Begin.
		if (m_song != String.Empty)
		{
			G.m_game.m_sceneSong.Stop();
			G.m_game.StopCurrentSong(0f);
		}
	}

	public SceneObj FindObject(string uid)
	{
		// Linear, case-insensitive search on the object's uid. The first match wins, and the
		// result is null when nothing matches. FindDoor, FindLabel and FindGoal use the same
		// search on m_name.
		for (int i = 0; i < m_objects.Length; i++)
		{
			if (String.Compare(m_objects[i].m_obj.m_uid, uid, true) == 0)
			{
				return m_objects[i];
			}
		}
		return null;
	}

	public SceneObj FindObject(Obj obj)
	{
		// Matches by reference, not by uid.
		for (int i = 0; i < m_objects.Length; i++)
		{
			if (m_objects[i].m_obj == obj)
			{
				return m_objects[i];
			}
		}
		return null;
	}

	public SceneDoor FindDoor(string name)
	{
		for (int i = 0; i < m_doors.Length; i++)
		{
			if (String.Compare(m_doors[i].m_name, name, true) == 0)
			{
				return m_doors[i];
			}
		}
		return null;
	}

	public SceneLabel FindLabel(string name)
	{
		for (int i = 0; i < m_labels.Length; i++)
		{
			if (String.Compare(m_labels[i].m_name, name, true) == 0)
			{
				return m_labels[i];
			}
		}
		return null;
	}

	public Goal FindGoal(string name)
	{
		for (int i = 0; i < m_goals.Length; i++)
		{
			if (String.Compare(m_goals[i].m_name, name, true) == 0)
			{
				return m_goals[i];
			}
		}
		return null;
	}

	public SceneObj HitTestObject(int xView, int yView, bool excludePlayer)
	{
		// loop from bottom to top to get the first item that collide
		if (!G.m_game.m_rcView.Contains(xView, yView))
		{
			return null;
		}

		// While the bar is visible, points lower than m_rc.height minus m_itemHeight fall on the
		// bar and hit nothing. HitTestLabel and HitTestDoor use the same rule.
		if (G.m_game.m_barVisible && (yView > m_rc.height - G.m_game.m_itemHeight)) return null;

		Player player = G.m_game.GetPlayer();

		// m_sortedObjects ascends by depth, so walking from the last index reaches the topmost
		// drawn object first.
		for (int i = m_sortedObjects.Length - 1; i >= 0; --i)
		{
			SceneObj sceneObj = m_sortedObjects[i];

			// show only visible objects
			if (sceneObj.m_visible != 1)
			{
				continue;
			}

			// exclude player
			if (excludePlayer && player != null && sceneObj == player.m_sceneObj)
			{
				continue;
			}

			bool isDisabled = sceneObj.m_obj.m_disabled;
			bool hasTitle = (sceneObj.m_obj.m_title.Get().Length > 0);
			bool hasSubObj = (sceneObj.m_obj.m_subObjs.Length > 0);
			
			// A disabled object, or one with an empty title, can be hit only through one of its
			// sub-object rectangles; otherwise it is skipped.
			if (isDisabled || !hasTitle)
			{
				// objects without title and disabled object are not clickable
				if (!hasSubObj)
				{
					continue;
				}
				if (HitTestSubObject(sceneObj, xView, yView) == null)
				{
					continue;
				}
				return sceneObj;
			}

			// For a titled object a sub-object hit wins first. Then the trimmed rectangle is
			// tested, and, unless m_bboxDetection is set, the frame's mask is tested too.
			if (hasSubObj && HitTestSubObject(sceneObj, xView, yView) != null)
			{
				return sceneObj;
			}

			// check if mouse has collision with obj rectangle
			if (!sceneObj.m_rcTrim.Contains(xView, yView))
			{
				continue;
			}
			else if (!sceneObj.m_obj.m_bboxDetection)
			{
				// check collision with collision map
				Frame frame = sceneObj.GetCurFrame();
				if (frame == null || frame.m_mask == null)
				{
					continue;
				}

				// offset
				int xColMap = xView - sceneObj.m_rcTrim.x;
				int yColMap = yView - sceneObj.m_rcTrim.y;

				// revert zoom to calc coordinates in collision map
				xColMap = (int)(xColMap / sceneObj.m_scale);
				yColMap = (int)(yColMap / sceneObj.m_scale);

				// Row-major pixel index into the mask, one bit per pixel with the high bit first.
				// E.g. idx 19 reads byte 2 and tests bit 7 − 3 = 4 (0x10). An index past the
				// buffer skips the bit test, so the rectangle hit stands.
				int idx = yColMap * frame.m_rcTrim.width + xColMap;
				if (idx >= 0 && (idx / 8) < frame.m_mask.m_buffer.Length)
				{
					byte mask = frame.m_mask.m_buffer[idx / 8];
					if ((mask & (1 << (7 - idx % 8))) == 0)
					{
						continue;
					}
				}
			}

			return sceneObj;
		}
		return null;
	}

	public SubObj HitTestSubObject(SceneObj sceneObj, int xView, int yView)
	{
		if (sceneObj == null || sceneObj.m_obj.m_subObjs.Length == 0)
		{
			return null;
		}

		Frame frame = sceneObj.GetCurFrame();
		if (frame == null)
		{
			return null;
		}

		// offset
		int xColMap = xView - sceneObj.m_rcTrim.x;
		int yColMap = yView - sceneObj.m_rcTrim.y;

		// revert zoom to calc coordinates in collision map
		xColMap = (int)(xColMap / sceneObj.m_scale);
		yColMap = (int)(yColMap / sceneObj.m_scale);

		for (int i = 0; i < sceneObj.m_obj.m_subObjs.Length; i++)
		{
			// m_subObjRects is indexed like m_subObjs. Right and bottom edges are exclusive, and
			// the first rectangle that contains the point wins.
			if (xColMap >= frame.m_subObjRects[i].x &&
				yColMap >= frame.m_subObjRects[i].y &&
				xColMap < frame.m_subObjRects[i].Right() &&
				yColMap < frame.m_subObjRects[i].Bottom())
			{
				return sceneObj.m_obj.m_subObjs[i];
			}
		}
		return null;
	}

	public SceneLabel HitTestLabel(int xView, int yView, bool forward)
	{
		if (!G.m_game.m_rcView.Contains(xView, yView))
		{
			return null;
		}

		if (G.m_game.m_barVisible && (yView > m_rc.height - G.m_game.m_itemHeight)) return null;

		// The first label in array order wins. It must match the forward flag and contain the
		// point, and a label whose title text is empty is never a target.
		for (int i = 0; i < m_labels.Length; i++)
		{
			if (m_labels[i].m_forward == forward &&
				m_labels[i].m_rc.Contains(xView, yView) &&
				m_labels[i].m_title.Get() != String.Empty)
			{
				return m_labels[i];
			}
		}
		return null;
	}

	public SceneDoor HitTestDoor(int xView, int yView)
	{
		if (!G.m_game.m_rcView.Contains(xView, yView))
		{
			return null;
		}

		if (G.m_game.m_barVisible && (yView > m_rc.height - G.m_game.m_itemHeight)) return null;

		// The first door in array order whose view rectangle, refreshed by SceneDoor.Update,
		// contains the point and whose title is non-empty.
		for (int i = 0; i < m_doors.Length; i++)
		{
			if (m_doors[i].m_rc.Contains(xView, yView) &&
				m_doors[i].m_title.Get() != String.Empty)
			{
				return m_doors[i];
			}
		}
		return null;
	}

	public int ToViewCoordsX(int x)
	{
		return (m_rc.x + x) - m_scroll;
	}

	public int ToViewCoordsY(int y)
	{
		return (m_rc.y + y);
	}

	public void ToViewCoords(ref Point pt)
	{
		pt.x = ToViewCoordsX(pt.x);
		pt.y = ToViewCoordsY(pt.y);
	}

	public void ToViewCoords(ref Rectangle rc)
	{
		// Only the position is moved; width and height are left as they are.
		rc.x = ToViewCoordsX(rc.x);
		rc.y = ToViewCoordsY(rc.y);
	}

	public int ToDocCoordsX(int x)
	{
		return (x - m_rc.x) + m_scroll;
	}

	public int ToDocCoordsY(int y)
	{
		return (y - m_rc.y);
	}

	public void ToDocCoords(ref Point pt)
	{
		pt.x = ToDocCoordsX(pt.x);
		pt.y = ToDocCoordsY(pt.y);
	}

	public void ToDocCoords(ref Rectangle rc)
	{
		rc.x = ToDocCoordsX(rc.x);
		rc.y = ToDocCoordsY(rc.y);
	}

	public int ToZoomViewCoordsX(int x)
	{
		// Scroll is removed first, the result is scaled, and m_xZoom is subtracted, so scaling
		// happens around the view center. E.g. zoom 1.5 and view width 1000 give m_xZoom 250, and
		// scene x 500 stays at 500.
		x = x - m_scroll;
		x = (int)(x * m_zoom);
		x = x + m_rc.x - m_xZoom;
		return x;
	}

	public int ToZoomViewCoordsY(int y)
	{
		y = (int)(y * m_zoom);
		y = y + m_rc.y - m_yZoom;
		return y;
	}

	public int ToZoomDocCoordsX(int x)
	{
		// Inverse of ToZoomViewCoordsX. The int truncations can make a round trip differ by a
		// pixel.
		x = x - (m_rc.x - m_xZoom);
		x = (int)(x / m_zoom);
		x = x + m_scroll;
		return x;
	}

	public int ToZoomDocCoordsY(int y)
	{
		y = y - (m_rc.y - m_yZoom);
		y = (int)(y / m_zoom);
		return y;
	}

	public int FastIndex(int z, int length)
	{
		// Binary search over the first length entries of m_sortedObjects, keyed on m_z +
		// m_height3D. It returns the insertion index that keeps ascending order, e.g. keys
		// [10,20,30] with z 25 give 2. An equal key returns that entry's index, so the new item
		// goes before it.
		int iLow = 0, iHigh = length;
		while (iHigh - iLow > 0)
		{
			int iMid = (iLow + iHigh) / 2;
			int zMid = m_sortedObjects[iMid].m_z + m_sortedObjects[iMid].m_height3D;
			if (z == zMid) return iMid;
			else if (z < zMid) iHigh = iMid;
			else iLow = iMid + 1;
		}
		if (iLow >= length) return length;
		if (z < m_sortedObjects[iLow].m_z + m_sortedObjects[iLow].m_height3D) return iLow;
		return iLow + 1;
	}

	public void RemoveDelays(Goal goal)
	{
		// remove delays by goal name
		for (int i = 0; i < m_delays.Count; i++)
		{
			// Matching is by name only and case-insensitive, so every delay named after the goal
			// is removed, whatever its type.
			if (String.Compare(m_delays[i].m_name, goal.m_name, true) == 0)
			{
				m_delays.RemoveAt(i);
				// Stepping back after RemoveAt keeps the entry that moved into slot i from being
				// skipped.
				--i;
			}
		}
	}

	public void StartScroll(int x, bool leftSide)
	{
		// Starts an eased scroll from the current position to the clamped CalcScroll target;
		// UpdateScrolling advances it.
		m_scrollLerpState = 1;
		m_scrollLerpScale = 0f;
		m_scrollLerpStart = m_scroll;
		m_scrollLerpEnd = CalcScroll(x, leftSide);
	}

	public void RevertScroll()
	{
		Player player = G.m_game.GetPlayer();
		// Acts only when the player has an object and m_hasScroll is set; otherwise the scroll
		// state is left alone.
		if (player != null && player.m_sceneObj != null && player.m_hasScroll)
		{
			int scroll = CalcCenterScroll(player.m_sceneObj.GetX());
			if (scroll == m_scroll)
			{
				// scrolling has ended
				m_scrollLerpState = 0;
			}
			else if (!(m_scrollLerpState == 2 && scroll == m_scrollLerpEnd))
			{
				m_scrollLerpState = 2;
				m_scrollLerpScale = 0f;
				m_scrollLerpStart = m_scroll;
				m_scrollLerpEnd = scroll;
			}
		}
	}

	public int CalcScroll(int x, bool leftSide)
	{
		// x is clamped to [0, m_width] scene pixels.
		if (x < 0)
		{
			x = 0;
		}
		else if (x > m_width)
		{
			x = m_width;
		}

		int scroll = m_scroll;
		// m_scroll is zeroed for the two conversions, so they give unscrolled view positions, and
		// it is restored right after.
		m_scroll = 0;

		int xView = ToViewCoordsX(x);
		int rightEdgeView = ToViewCoordsX(m_width);

		m_scroll = scroll;

		// leftSide puts x at the view's left edge, otherwise at its right edge. The result is
		// clamped to the valid scroll range. E.g. scene 2000 and view 1280 with x 1500 give 720
		// (clamped) or 220.
		int scrollStart = xView;
		if (!leftSide)
		{
			scrollStart -= G.m_game.m_rcView.width;
		}

		if (scrollStart < 0)
		{
			scrollStart = 0;
		}
		else if (scrollStart > (rightEdgeView - G.m_game.m_rcView.width))
		{
			scrollStart = (rightEdgeView - G.m_game.m_rcView.width);
		}

		return scrollStart;
	}

	public int CalcCenterScroll(int x)
	{
		int scroll = m_scroll;
		m_scroll = 0;

		int xView = ToViewCoordsX(x);
		int rightEdgeView = ToViewCoordsX(m_width);

		m_scroll = scroll;

		// Puts x in the middle of the view, clamped like CalcScroll. E.g. view 1280 and x 1000
		// give 360, while x 100 gives 0.
		int scrollStart = xView - (G.m_game.m_rcView.width / 2);

		if (scrollStart < 0)
		{
			scrollStart = 0;
		}
		else if (scrollStart > (rightEdgeView - G.m_game.m_rcView.width))
		{
			scrollStart = (rightEdgeView - G.m_game.m_rcView.width);
		}

		return scrollStart;
	}

	public void OnClick()
	{
		// The On methods only pick the event type and parameters; CallEvents finds and runs the
		// matching scripts.
		CallEvents(UserEvent.CLICK, m_uid, String.Empty);
	}

	public void OnLabel(SceneLabel label)
	{
		CallEvents(UserEvent.LABEL, label.m_name, String.Empty);
	}

	public void OnUseLabel(Obj obj, SceneLabel label)
	{
		CallEvents(UserEvent.USELABEL, obj.m_uid, label.m_name);
	}

	public void OnDoor(SceneDoor door)
	{
		CallEvents(UserEvent.DOOR, door.m_name, String.Empty);
	}

	public void OnPost(Obj obj, string name)
	{
		CallEvents(UserEvent.POST, obj.m_uid, name);
	}

	// call the user event based on its name
	// return true if the user event was found
	public bool CallEvents(int type, string param1, string param2, bool alreadyFound = false, Variable result = null)
	{
		// Up to three passes: exact param1 and param2 (case-insensitive), then param1 with param2
		// "*", then both "*". A later pass runs only if earlier passes found nothing and
		// alreadyFound is false. result starts at "0" and takes each nonzero script return, so the
		// last nonzero one wins.
		if (result != null) result.m_value = "0";
		bool found = false;
		// find exact match
		for (int i = 0; i < m_events.Length; i++)
		{
			// check event type
			if (m_events[i].m_type == type)
			{
				// check user event parameter1
				if (String.Compare(m_events[i].m_param1, param1, true) == 0)
				{
					// check user event parameter2
					if (String.Compare(m_events[i].m_param2, param2, true) == 0)
					{
						found = true;
						// Every matching event in a pass runs, not just the first.
						int r = m_events[i].m_script.Run();
						if (result != null & r != 0) result.m_value = r.ToString();
					}
				}
			}
		}
		// if exact match was not found this time or in previous calls, try wildcards
		if (!found && !alreadyFound)
		{
			// find match where param2 is wildcard
			for (int i = 0; i < m_events.Length; i++)
			{
				// check event type
				if (m_events[i].m_type == type)
				{
					// check user event parameter1
					if (String.Compare(m_events[i].m_param1, param1, true) == 0)
					{
						// check if event is wildcard parameter2
						if (m_events[i].m_param2 == "*")
						{
							found = true;
							int r = m_events[i].m_script.Run();
							if (result != null & r != 0) result.m_value = r.ToString();
						}
					}
				}
			}
			if (!found)
			{
				// find matches where param1 and param2 are wildcards
				for (int i = 0; i < m_events.Length; i++)
				{
					// check event type
					if (m_events[i].m_type == type)
					{
						// check if event is wildcard parameter1
						if (m_events[i].m_param1 == "*")
						{
							// check if event is wildcard parameter2
							if (m_events[i].m_param2 == "*")
							{
								found = true;
								int r = m_events[i].m_script.Run();
								if (result != null & r != 0) result.m_value = r.ToString();
							}
						}
					}
				}
			}
		}
		return found;
	}

	public void UpdateZIndex()
	{
		// Insertion sort: each object from m_objects is placed into the already sorted prefix.
		// E.g. keys [30,10,20] become 30; then 10,30; then 10,20,30. m_zindex is rewritten for
		// every entry that moves. m_sortedObjects needs at least m_objects.Length slots.
		for (int i = 0; i < m_objects.Length; i++)
		{
			// where the object should be
			int iNew = FastIndex(m_objects[i].m_z + m_objects[i].m_height3D, i);

			// shift sorted items right
			if (iNew != i)
			{
				for (int j = i; j > iNew; j--)
				{
					m_sortedObjects[j] = m_sortedObjects[j - 1];
					m_sortedObjects[j].m_zindex = j;
				}
			}

			m_sortedObjects[iNew] = m_objects[i];
			m_sortedObjects[iNew].m_zindex = iNew;
		}
	}

	public void UpdateZoom()
	{
		Player player = G.m_game.GetPlayer();

		if (player == null || player.m_sceneObj == null)
		{
			return;
		}

		// get zoom parameter of the scene object
		float zoom = player.m_sceneObj.GetDepthZoom(player.m_sceneObj.GetY());

		// Easing needs a nonzero target and the player's m_hasSmooth; the zoom moves 0.05 per unit
		// of m_elapsed without overshooting. Otherwise, and on the first call after Begin, it
		// snaps.
		if (m_zoomTrg != 0f && player.m_hasSmooth)
		{
			float changePerSeconds = 0.05f;
			float change = changePerSeconds * G.m_game.m_elapsed;

			m_zoomTrg = zoom;
			if (Mathf.Abs(m_zoomTrg - m_zoom) < 0.0001f)
			{
				m_zoom = m_zoomTrg;
			}
			else if (m_zoom < m_zoomTrg)
			{
				m_zoom += change;
				if (m_zoom > m_zoomTrg)
				{
					m_zoom = m_zoomTrg;
				}
			}
			else
			{
				m_zoom -= change;
				if (m_zoom < m_zoomTrg)
				{
					m_zoom = m_zoomTrg;
				}
			}
		}
		else
		{
			m_zoom = zoom;
			m_zoomTrg = zoom;
		}

		// scene zoom or unzoom
		if (m_zoom == 1f)
		{
			// Setting the target to 1 makes later calls ease instead of snap.
			m_zoomTrg = 1f;
			m_xZoom = 0;
			m_yZoom = 0;
		}
		else
		{
			Rectangle rcView = G.m_game.m_rcView;
			float wZoom = rcView.width * m_zoom;
			float hZoom = rcView.height * m_zoom;

			m_rcZoom.width = (int)Mathf.Round(wZoom);
			m_rcZoom.height = (int)Mathf.Round(hZoom);
			// E.g. view 1280x720 and zoom 1.25 give 1600x900, offsets 160 and 90, and m_rcZoom
			// starting at the view origin minus those offsets.
			m_xZoom = (int)Mathf.Round((wZoom - rcView.width) / 2);
			m_yZoom = (int)Mathf.Round((hZoom - rcView.height) / 2);

			// scene will be scaled and possibly translated out of the view
			// we have to translate it back to view
			m_rcZoom.x = rcView.x - m_xZoom;
			m_rcZoom.y = rcView.y - m_yZoom;
		}
	}

	public void UpdateScrolling()
	{
		// Only scenes wider than the view scroll, and only while the player has an object with
		// m_hasScroll.
		if (!m_hasScrolling)
		{
			return;
		}

		Player player = G.m_game.GetPlayer();

		// localize player on scene
		if (player == null || player.m_sceneObj == null || !player.m_hasScroll)
		{
			return;
		}

		switch (m_scrollLerpState)
		{
		case -1: // begin scrolling
			m_scrollLerpState = 0;
			m_scroll = CalcCenterScroll(player.m_sceneObj.GetX());
			break;
		case 0: // no scrolling manual or automatic
			if (player.m_hasSmooth)
			{
				// adjust scroll to match object movement
				float sin = Mathf.Abs(Mathf.Sin(player.m_sceneObj.m_angleWalk));
				float cos = Mathf.Abs(Mathf.Cos(player.m_sceneObj.m_angleWalk));
				float totalSpeed = sin + cos;
				float scaleSin = sin / totalSpeed;
				float scaleCos = cos / totalSpeed;
				float difEndTime = (
						(player.m_sceneObj.m_speedX * scaleSin) +
						(player.m_sceneObj.m_speedY * scaleCos)
					) * player.m_sceneObj.m_scale;

				difEndTime *= 0.7f;

				int centerScroll = CalcCenterScroll(player.m_sceneObj.GetX());
				if (m_scroll < centerScroll)
				{
					// move scroll to right or forward
					m_scroll += (int)(difEndTime * G.m_game.m_elapsed);
					if (m_scroll > centerScroll)
					{
						m_scroll = centerScroll;
					}
				}
				else
				{
					// move scroll to left or backward
					m_scroll -= (int)(difEndTime * G.m_game.m_elapsed);
					if (m_scroll < centerScroll)
					{
						m_scroll = centerScroll;
					}
				}
			}
			else
			{
				// normal movement
				m_scroll = CalcCenterScroll(player.m_sceneObj.GetX());
			}
			break;
		case 1: // scroll to the position of the click
			// Progress rises by m_elapsed and is capped at 1. Passing it through sin(t·π/2) eases
			// out: t 0.5 already gives about 0.71. Nothing in this switch leaves state 1.
			m_scrollLerpScale += G.m_game.m_elapsed * 1f;
			if (m_scrollLerpScale > 1f)
			{
				m_scrollLerpScale = 1f;
			}
			m_scroll = G.Lerp(Mathf.Sin(m_scrollLerpScale * Mathf.PI * 0.5f), m_scrollLerpStart, m_scrollLerpEnd);
			break;
		case 2: // scroll to the center
			// Called first so that a moved player retargets the ease before this frame's step.
			RevertScroll(); // check if player moved since we started revert scrolling
			m_scrollLerpScale += G.m_game.m_elapsed * 1f;
			if (m_scrollLerpScale > 1f)
			{
				m_scrollLerpScale = 1f;
			}
			m_scroll = G.Lerp(Mathf.Sin(m_scrollLerpScale * Mathf.PI * 0.5f), m_scrollLerpStart, m_scrollLerpEnd);
			if (m_scrollLerpScale == 1f)
			{
				// revert scrolling movement finished
				m_scrollLerpState = 0;
			}
			break;
		}
	}

	public void OnUpdate()
	{
		UpdateScrolling();
		UpdateZoom();

		List<Delay> delays = null;

		// update timers
		for (int i = 0; i < m_delays.Count; i++)
		{
			m_delays[i].m_elapsed += G.m_game.m_elapsed;
			if (m_delays[i].m_elapsed >= m_delays[i].m_duration)
			{
				if (delays == null)
				{
					delays = new List<Delay>();
				}
				delays.Add(m_delays[i]);
				m_delays.RemoveAt(i);
				--i;
			}
		}

		// call scene events and update states
		if (delays != null)
		{
			for (int i = 0; i < delays.Count; i++)
			{
				switch (delays[i].m_type)
				{
				case Delay.EVENT:
					// call the scene event again to continue the code after the wait command
					CallEvents(UserEvent.DELAY, delays[i].m_name, String.Empty);
					break;
				case Delay.GOAL:
					// update goal state
					Goal goal = FindGoal(delays[i].m_name);
					if (goal != null)
					{
						if (goal.m_state != -1)
						{
							// The goal changes state only if it still exists, its state is not -1,
							// and it is still in the state the delay expected; otherwise the delay
							// is dropped.
							if (goal.m_state == delays[i].m_iCurGoalState)
							{
								goal.ToState(delays[i].m_iNewGoalState);
							}
						}
					}
					break;
				}
			}
		}

		for (int i = 0; i < m_labels.Length; i++)
		{
			m_labels[i].Update();
		}

		for (int i = 0; i < m_doors.Length; i++)
		{
			m_doors[i].Update();
		}

		for (int i = 0; i < m_objects.Length; i++)
		{
			m_objects[i].Update();
		}

		m_voiceOverObj.Update();

		// Rectangles are refreshed only after every object and the voice-over have updated. The
		// depth order is then rebuilt from the new positions.
		for (int i = 0; i < m_objects.Length; i++)
		{
			m_objects[i].UpdateRect();
		}

		UpdateZIndex();
	}

	// draw scene
	public void OnDraw()
	{
		Rectangle rcBg = m_rcAll;
		int x = rcBg.x;
		// Fraction of the scroll range already used, 0 at the left edge and 1 at the right; a
		// layer with speed 0 uses it to stretch its own extra width over the same range. When the
		// scene does not scroll, m_rcAll.width equals m_rc.width and the fraction stays 0.
		float scrollBar = m_hasScrolling ? (float)m_scroll / (float)(m_rcAll.width - m_rc.width) : 0f;

		// draw backgrounds
		for (int i = 1; i >= 0; --i)
		{
			if (m_farBacks[i] != null && m_farBacks[i].IsVisible())
			{
				Rectangle rcFar = rcBg;
				rcFar.height = m_rc.height;
				// Layer width follows the sprite's aspect ratio at the scene height, e.g. 512x256
				// at height 720 gives 1440. With speed 0.5 and scroll 400 the layer shifts by 200
				// pixels.
				rcFar.width = (int)(((float)m_farBacks[i].m_width / (float)m_farBacks[i].m_height) * rcFar.height);
				if (m_farSpeeds[i] == 0f)
				{
					rcFar.x = x - (int)((rcFar.width - m_rc.width) * scrollBar);
				}
				else
				{
					rcFar.x = x - (int)(m_scroll * m_farSpeeds[i]);
				}
				// Copies are tiled to the right until they pass the right edge of m_rcAll.
				while (rcFar.x < m_rcAll.Right())
				{
					G.m_device.DrawSprite(m_farBacks[i], rcFar, m_curFarEffects[i]);
					rcFar.x += rcFar.width;
				}
			}
		}
		rcBg.x = x - m_scroll;
		G.m_device.DrawSprite(m_background, rcBg, m_curBackEffect);

		// draw sprites
		for (int i = 0; i < m_sortedObjects.Length; i++)
		{
			m_sortedObjects[i].OnDraw();
		}

		// draw masks
		for (int i = 3; i >= 0; --i)
		{
			if (m_masks[i] != null && m_masks[i].IsVisible())
			{
				float interpTime = 1f;
				if (m_fadeMaskDirs[i] != 0f)
				{
					// stil transiting
					m_fadeMaskTimes[i] += G.m_game.m_elapsed;
					// Fade time advances here in drawing and is capped at the duration. E.g. 0.5
					// of 2 gives alpha 0.25 when fading in and 0.75 when fading out.
					if (m_fadeMaskTimes[i] >= m_fadeMaskDurations[i])
					{
						m_fadeMaskTimes[i] = m_fadeMaskDurations[i];
					}
					if (m_fadeMaskDirs[i] > 0f)
					{
						// fade in
						interpTime = m_fadeMaskTimes[i] / m_fadeMaskDurations[i];
						if (interpTime >= 1f)
						{
							// end fade in
							m_fadeMaskDirs[i] = 0f;
						}
					}
					else
					{
						// fade out
						interpTime = 1f - (m_fadeMaskTimes[i] / m_fadeMaskDurations[i]);
						if (interpTime <= 0f)
						{
							// end fade out
							m_fadeMaskDirs[i] = 0f;
							// A finished fade-out hides the mask, so it is skipped from the next
							// frame on.
							m_masks[i].SetVisible(false);
						}
					}
				}
				// The alpha is written on every frame, so a mask that no fade runs on is opaque.
				for (int j = 0; j < m_masks[i].GetCount(); j++)
				{
					// set opacity
					m_masks[i].m_sprites[j].m_material.color = new Color(1f, 1f, 1f,
						G.Interp(G.Clamp(interpTime), 0f, 1f, true, true)
					);
				}
				Rectangle rcMask = rcBg;
				rcMask.height = m_rc.height;
				// Sized, placed and tiled the same way as the far layers.
				rcMask.width = (int)(((float)m_masks[i].m_width / (float)m_masks[i].m_height) * rcMask.height);
				if (m_maskSpeeds[i] == 0f)
				{
					rcMask.x = x - (int)((rcMask.width - m_rc.width) * scrollBar);
				}
				else
				{
					rcMask.x = x - (int)(m_scroll * m_maskSpeeds[i]);
				}
				while (rcMask.x < m_rcAll.Right())
				{
					G.m_device.DrawSprite(m_masks[i], rcMask, m_curMaskEffects[i]);
					rcMask.x += rcMask.width;
				}
			}
		}

		if (m_zoom != 1f)
		{
			// m_rcZoom from UpdateZoom is the view scaled by m_zoom and shifted by half the extra
			// size, so the drawn image grows around the view center.
			RenderTexture texture = G.CreateRT();

			// change rendering to our texture
			RenderTexture last = G.SetRT(texture);

			// copy content of current buffer to a image to be zoomed
			G.m_materialOpaque.mainTexture = last;
			G.m_device.DrawSprite(G.m_materialOpaque, m_rcZoom, 1f);

			G.m_materialOpaque.mainTexture = null;
			G.ReleaseRT(last);
		}

		// The post effect runs after the zoom pass, so it covers the zoomed image.
		if (m_curPostEffect != null)
		{
			// change rendering to our texture
			RenderTexture texture = G.CreateRT();
			RenderTexture last = G.SetRT(texture);

			// draw current rendering texture with effect
			G.m_device.DrawView(last, m_curPostEffect);

			// restore rendering texture
			G.ReleaseRT(last);
		}

		// clear excedent area
		if (m_rc.x > 0)
		{
			// An odd leftover pixel goes to the right border. E.g. view 1280 and scene 1001 give
			// 139 on the left and 140 on the right, which matches m_rc.x.
			int widthBorder = G.m_game.m_rcView.width - m_rc.width;
			int leftBorder = widthBorder / 2;
			int rightBorder = (widthBorder / 2) + (widthBorder % 2);
			G.m_device.DrawSprite(G.m_materialClearOpaque, new Rectangle(0, 0, leftBorder, G.m_game.m_rcView.height), 1f);
			G.m_device.DrawSprite(G.m_materialClearOpaque, new Rectangle(G.m_game.m_rcView.width - rightBorder, 0, rightBorder, G.m_game.m_rcView.height), 1f);
		}
	}

	public void OnDrawTexts()
	{
		// Labels come first, then speech in depth order, and the voice-over last, so its text lies
		// above all others.
		for (int i = 0; i < m_labels.Length; i++)
		{
			m_labels[i].OnDraw();
		}

		// draw character texts above everything
		for (int i = 0; i < m_sortedObjects.Length; i++)
		{
			m_sortedObjects[i].OnDrawSay();
		}

		m_voiceOverObj.OnDrawSay();
	}
}

/// <summary>
/// A timer in Scene.m_delays. It fires when m_elapsed reaches m_duration: EVENT re-runs the DELAY
/// user events named m_name, and GOAL moves the goal named m_name from m_iCurGoalState to
/// m_iNewGoalState.
/// </summary>
public class Delay
{
	public const int EVENT = 1;
	public const int GOAL = 2;

	public int m_type;
	public float m_duration;
	public float m_elapsed;
	public string m_name;
	/// <summary>
	/// Both stay -1 unless set elsewhere; a GOAL delay acts only when the goal's state equals
	/// m_iCurGoalState.
	/// </summary>
	public int m_iCurGoalState = -1;
	public int m_iNewGoalState = -1;

	public Delay(int type, float duration, string name)
	{
		m_type = type;
		m_duration = duration;
		m_name = name;
	}
}

public class SceneCell
{
	// sprite at the current cell
	public SceneObj m_sceneObj;
	public int m_col;
	public int m_row;
	// event on tile
	public bool m_isEvent;
	public int m_iBridge;
	public int m_iBridgeBack;
	// object name
	public string m_name;

	// link scene object selection
	public string m_linkSelObj_obj;
	public int m_linkSelObj_puzzle;
	public string m_linkSelObj_anim;
	public sbyte m_linkSelObj_dir;
	// link scene label selection
	public string m_linkSelLabel_label;
	public int m_linkSelLabel_puzzle;
	public string m_linkSelLabel_anim;
	public sbyte m_linkSelLabel_dir;
	// link scene door selection
	public string m_linkSelDoor_door;
	public int m_linkSelDoor_puzzle;
	public string m_linkSelDoor_anim;
	public sbyte m_linkSelDoor_dir;

	// link scene object with object use on it
	public string m_linkUse_objA;
	public string m_linkUse_objB;
	public int m_linkUse_puzzle;
	public string m_linkUse_anim;
	public sbyte m_linkUse_dir;

	// scene label with use object
	public string m_linkUseLabel_obj;
	public string m_linkUseLabel_label;
	public int m_linkUseLabel_puzzle;
	public string m_linkUseLabel_anim;
	public sbyte m_linkUseLabel_dir;

	// walk animations
	public bool[] m_walkAnimDirs = new bool[AnimDir.COUNT];

	public SceneCell()
	{
	}

	public int GetX()
	{
		// Cells are 16 pixels wide, and the result is the cell center, e.g. column 3 gives 56.
		return (m_col * 16) + 8;
	}

	public int GetY()
	{
		return (m_row * 16) + 8;
	}
}

public class SceneDoor
{
	public Scene m_scene;
	public string m_name;
	public int m_x;
	public int m_y;
	public int m_width;
	public int m_height;
	public Term m_title;
	public Rectangle m_rc;

	public SceneDoor()
	{
	}

	public void Reset()
	{
		m_title.m_sub = 0;
	}

	/// <summary>
	/// m_rc is rebuilt from the stored scene-space values each time before ToViewCoords changes it
	/// in place, so scrolling is never applied twice.
	/// </summary>
	public void Update()
	{
		m_rc.x = m_x;
		m_rc.y = m_y;
		m_rc.width = m_width;
		m_rc.height = m_height;
		m_scene.ToViewCoords(ref m_rc);
	}
}
