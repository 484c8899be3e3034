using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One object placed in one scene: where it stands, what it plays, where it walks, and what it
/// does when it arrives.
/// </summary>
public class SceneObj
{
	public Obj m_obj;
	public Scene m_scene;
	public int m_visible;			// -1 show at Begin, 0 hidden, 1 shown
	public int m_x1K;				// position in thousandths of a pixel
	public int m_y1K;
	public int m_z;
	public int m_height3D;
	public int m_zindex;
	public Rectangle m_rcTrim;		// view rectangle of the current frame
	public float m_scale = 1f;
	public float m_scaleTop = 1f;	// depth settings: at the top and the bottom of the scene
	public float m_scaleBottom = 1f;
	public float m_zoomTop = 1f;
	public float m_zoomBottom = 1f;
	public int m_speedX;			// pixels a second
	public int m_speedY;
	public float m_angleWalk;
	public string m_flag = string.Empty;
	public Anim m_anim;
	public int m_dir = -1;
	public int m_iFrame;
	public float m_frameTime;
	public int m_loop;
	public int m_rangeLoop;
	public bool m_animEnded;
	public bool m_animLooped;
	public string m_defaultStopAnim = "STOP";
	public string m_defaultTalkAnim = "TALK";
	public string m_defaultWalkAnim = "WALK";
	public Goal m_animGoal;
	public string m_animDialog = string.Empty;
	public int m_animSentence;
	public Message m_message;
	public List<Point> m_walk = new List<Point>();
	public SceneCell m_eventCell;
	public Sheet[] m_sheets = new Sheet[8];
	public int m_iSheet;
	public SpotPath[] m_paths = new SpotPath[8];
	public int m_iPath;
	public bool m_pathStarted;
	public string m_sayText = string.Empty;
	public SceneObj m_initial;		// the state as loaded, for Reset

	public SceneObj()
	{
	}

	public int GetX()
	{
		return m_x1K / 1000;
	}

	public int GetY()
	{
		return m_y1K / 1000;
	}

	public int GetCol()
	{
		return GetX() / 16;
	}

	public int GetRow()
	{
		return GetY() / 16;
	}

	public float GetDepthZoom(int y)
	{
		float t = G.Clamp((float)y / m_scene.m_height);
		return m_zoomTop + (m_zoomBottom - m_zoomTop) * t;
	}

	public Sheet GetSheet()
	{
		return m_sheets[m_iSheet];
	}

	public void SetCurAnim(string name)
	{
		Anim anim = m_obj.FindAnim(name);
		if (anim != null)
			SetCurAnim(anim);
	}

	public void SetCurAnim(Anim anim)
	{
		m_anim = anim;
		m_iFrame = 0;
		m_frameTime = 0f;
		m_loop = 0;
		m_rangeLoop = 0;
		m_animEnded = false;
		m_animLooped = false;
		if (!anim.HasDir(m_dir) && anim.m_defaultDir != null)
			m_dir = anim.m_defaultDir.m_id;
	}

	public Anim GetCurAnim()
	{
		return m_anim;
	}

	public void SetCurDir(int dir)
	{
		if (dir >= 0 && dir < AnimDir.COUNT)
			m_dir = dir;
	}

	public AnimDir GetCurDir()
	{
		if (m_anim == null)
			return null;
		return m_anim.HasDir(m_dir) ? m_anim.m_dirs[m_dir] : m_anim.m_defaultDir;
	}

	public Frame GetCurFrame()
	{
		AnimDir dir = GetCurDir();
		if (dir == null || dir.GetFrameCount() == 0)
			return null;
		return dir.m_frames[Math.Min(m_iFrame, dir.GetFrameCount() - 1)];
	}

	public static int DirFromVector(int dx, int dy)
	{
		if (Math.Abs(dx) >= Math.Abs(dy))
			return (dx < 0) ? AnimDir.LEFT : AnimDir.RIGHT;
		return (dy < 0) ? AnimDir.BACK : AnimDir.FRONT;
	}

	public void LookAt(SceneObj other)
	{
		SetCurDir(DirFromVector(other.GetX() - GetX(), other.GetY() - GetY()));
	}

	/// <summary>
	/// A named cell of the current sheet, ignoring case.
	/// </summary>
	public SceneCell FindCell(string name)
	{
		Sheet sheet = GetSheet();
		if (sheet == null || name == string.Empty)
			return null;
		for (int i = 0; i < sheet.m_cells.Length; i++)
		{
			if (String.Compare(sheet.m_cells[i].m_name, name, true) == 0)
				return sheet.m_cells[i];
		}
		return null;
	}

	public SceneCell FindLinkedCellForSelect(Obj obj)
	{
		Sheet sheet = GetSheet();
		if (sheet == null)
			return null;
		for (int i = 0; i < sheet.m_cells.Length; i++)
		{
			if (String.Compare(sheet.m_cells[i].m_linkSelObj_obj, obj.m_uid, true) == 0)
				return sheet.m_cells[i];
		}
		return null;
	}

	/// <summary>
	/// Raises CELLOUT for the event cell it left and CELLIN for the one it entered.
	/// </summary>
	public void UpdateEventCell()
	{
		SceneCell cell = null;
		Sheet sheet = GetSheet();
		for (int i = 0; sheet != null && i < sheet.m_eventCells.Length; i++)
		{
			if (sheet.m_eventCells[i].m_col == GetCol() && sheet.m_eventCells[i].m_row == GetRow())
				cell = sheet.m_eventCells[i];
		}
		if (cell == m_eventCell)
			return;

		SceneCell old = m_eventCell;
		m_eventCell = cell;
		if (old != null)
			m_scene.CallEvents(UserEvent.CELLOUT, old.m_name, String.Empty);
		if (cell != null)
			m_scene.CallEvents(UserEvent.CELLIN, cell.m_name, String.Empty);
	}

	/// <summary>
	/// Walks over the current sheet's cells to x, y; where the sheet has no way there, it arrives
	/// where it stands.
	/// </summary>
	public void WalkTo(int x, int y, Message message)
	{
		m_message = message;
		m_walk.Clear();
		Sheet sheet = GetSheet();
		List<SceneCell> cells = (sheet == null) ? null : sheet.m_router.FindPath(GetCol(), GetRow(), x / 16, y / 16);
		if (cells == null)
		{
			Arrive();
			return;
		}
		for (int i = 0; i < cells.Count - 1; i++)
			m_walk.Add(new Point(cells[i].GetX(), cells[i].GetY()));
		m_walk.Add(new Point(x, y));
		SetCurAnim(m_defaultWalkAnim);
	}

	public void Stop()
	{
		StopAndAbort(false);
	}

	/// <summary>
	/// Ends the walk and drops its message; keepAnim leaves the current anim playing.
	/// </summary>
	public void StopAndAbort(bool keepAnim)
	{
		m_walk.Clear();
		m_message = null;
		if (!keepAnim)
			SetCurAnim(m_defaultStopAnim);
	}

	/// <summary>
	/// Moves toward x, y (pixels) at the given speeds for the given time; true once there, with
	/// the time left after arriving.
	/// </summary>
	private bool MoveTo(int x, int y, float speedX, float speedY, ref float time)
	{
		int dx = x * 1000 - m_x1K;
		int dy = y * 1000 - m_y1K;
		float distance = Mathf.Sqrt((float)dx * dx + (float)dy * dy);
		if (distance > 0f)
		{
			m_angleWalk = Mathf.Atan2(dy, dx);
			SetCurDir(DirFromVector(dx, dy));
		}
		float speed = Mathf.Sqrt(Mathf.Pow(speedX * Mathf.Cos(m_angleWalk), 2) + Mathf.Pow(speedY * Mathf.Sin(m_angleWalk), 2));
		float step = speed * 1000f * time;
		if (step >= distance)
		{
			m_x1K = x * 1000;
			m_y1K = y * 1000;
			if (step > 0f)
				time -= time * distance / step;
		}
		else
		{
			m_x1K += (int)(dx * step / distance);
			m_y1K += (int)(dy * step / distance);
			time = 0f;
		}
		UpdateEventCell();
		return m_x1K == x * 1000 && m_y1K == y * 1000;
	}

	private void Arrive()
	{
		Message message = m_message;
		m_message = null;
		SetCurAnim(m_defaultStopAnim);
		if (message == null)
			return;

		switch (message.m_type)
		{
		case 7:
			// post: its anim plays, then the POST event
			message.m_state = 2;
			m_message = message;
			if (message.m_anim != null)
				SetCurAnim(message.m_anim);
			SetCurDir(message.m_dir);
			break;
		case 8:
			if (message.m_sceneObj != null)
				LookAt(message.m_sceneObj);
			else
				SetCurDir(message.m_dir);
			if (message.m_goal != null && message.m_goal.m_state == message.m_curGoalState)
				message.m_goal.NextState();
			if (message.m_dialog != string.Empty)
				G.m_game.ShowDialog(message.m_dialog, message.m_sentence);
			break;
		default:
			if (message.m_anim != null)
				SetCurAnim(message.m_anim);
			SetCurDir(message.m_dir);
			if (message.m_type == 2)
				G.m_game.OnSelectEx(message.m_sceneObj.m_obj, message.m_subObj);
			else
				G.m_game.OnSelect(message.m_sceneObj.m_obj, message.m_subObj);
			break;
		}
	}

	public void Begin(Asset asset)
	{
		LoadArt(asset, true);
		m_walk.Clear();
		m_eventCell = null;
		UpdateRect();
	}

	/// <summary>
	/// An object that the next scene places too keeps its art loaded.
	/// </summary>
	public void End(Scene nextScene)
	{
		m_walk.Clear();
		m_message = null;
		m_sayText = string.Empty;
		if (nextScene != null && nextScene.FindObject(m_obj) != null)
			return;
		LoadArt(null, false);
	}

	/// <summary>
	/// Begins (load) or ends every sprite and mask of the object's anims.
	/// </summary>
	private void LoadArt(Asset asset, bool load)
	{
		for (int i = 0; i < m_obj.m_anims.Length; i++)
		{
			for (int j = 0; j < m_obj.m_anims[i].m_sprites.Count; j++)
			{
				if (load)
					m_obj.m_anims[i].m_sprites[j].Begin(asset);
				else
					m_obj.m_anims[i].m_sprites[j].End();
			}
			for (int d = 0; d < AnimDir.COUNT; d++)
			{
				Frame[] frames = m_obj.m_anims[i].m_dirs[d].m_frames;
				for (int f = 0; f < frames.Length; f++)
				{
					if (frames[f].m_mask == null)
						continue;
					if (load)
						frames[f].m_mask.Begin(asset);
					else
						frames[f].m_mask.End();
				}
			}
		}
	}

	public void Keep()
	{
		m_initial = (SceneObj)MemberwiseClone();
	}

	public void Reset()
	{
		m_visible = m_initial.m_visible;
		m_x1K = m_initial.m_x1K;
		m_y1K = m_initial.m_y1K;
		m_flag = m_initial.m_flag;
		m_defaultStopAnim = m_initial.m_defaultStopAnim;
		m_defaultTalkAnim = m_initial.m_defaultTalkAnim;
		m_defaultWalkAnim = m_initial.m_defaultWalkAnim;
		m_anim = m_initial.m_anim;
		m_dir = m_initial.m_dir;
		m_iFrame = 0;
		m_frameTime = 0f;
		m_animEnded = false;
		m_iSheet = m_initial.m_iSheet;
		m_iPath = m_initial.m_iPath;
		m_pathStarted = false;
		m_animGoal = null;
		m_animDialog = string.Empty;
		m_message = null;
		m_walk.Clear();
		m_sayText = string.Empty;
	}

	public void Update()
	{
		UpdateAnim();

		if (m_walk.Count > 0)
		{
			// the time left at a point goes on toward the next one
			float time = G.m_game.m_elapsed;
			while (m_walk.Count > 0 && MoveTo(m_walk[0].x, m_walk[0].y, m_speedX * m_scale, m_speedY * m_scale, ref time))
			{
				m_walk.RemoveAt(0);
				if (m_walk.Count == 0)
				{
					Arrive();
					break;
				}
			}
		}
		else if (m_pathStarted)
		{
			UpdatePath();
		}

		// a post plays its anim to the given frame, or to its end, then raises POST; without an
		// anim it raises POST at once
		if (m_message != null && m_message.m_state == 2 && m_walk.Count == 0)
		{
			AnimDir dir = GetCurDir();
			int count = (dir == null) ? 0 : dir.GetFrameCount();
			bool done = (m_message.m_anim == null) || ((m_message.m_frame >= 0 && m_message.m_frame < count) ? (m_iFrame == m_message.m_frame) : (count == 0 || m_animEnded || m_animLooped));
			if (done)
			{
				Message message = m_message;
				m_message = null;
				m_scene.OnPost(m_obj, message.m_post);
			}
		}
	}

	/// <summary>
	/// Advances frames by the anim's fps. The frames from m_loopRangeMin to m_loopRangeMax repeat
	/// m_loopRangeCount times; the whole anim plays m_loopCount times, 0 for ever. The link frame
	/// fires the anim's goal and dialog.
	/// </summary>
	private void UpdateAnim()
	{
		AnimDir dir = GetCurDir();
		if (dir == null || dir.GetFrameCount() == 0)
			return;
		int count = dir.GetFrameCount();
		if (m_anim.m_fps > 0 && !m_animEnded)
		{
			m_frameTime += G.m_game.m_elapsed;
			float frameDuration = 1f / m_anim.m_fps;
			while (m_frameTime >= frameDuration && !m_animEnded)
			{
				m_frameTime -= frameDuration;
				if (m_anim.m_loopRangeCount > 0 && m_iFrame == m_anim.m_loopRangeMax && m_rangeLoop < m_anim.m_loopRangeCount)
				{
					m_rangeLoop++;
					m_iFrame = m_anim.m_loopRangeMin;
				}
				else if (m_iFrame + 1 < count)
				{
					m_iFrame++;
				}
				else
				{
					m_loop++;
					m_animLooped = true;
					if (m_anim.m_loopCount == 0 || m_loop < m_anim.m_loopCount)
					{
						m_iFrame = 0;
						m_rangeLoop = 0;
					}
					else
					{
						m_animEnded = true;
					}
				}
			}
		}

		if (m_iFrame == m_anim.m_linkFrame && (m_animGoal != null || m_animDialog != string.Empty))
		{
			Goal goal = m_animGoal;
			string dialog = m_animDialog;
			m_animGoal = null;
			m_animDialog = string.Empty;
			if (goal != null)
				goal.NextState();
			if (dialog != string.Empty)
				G.m_game.ShowDialog(dialog, m_animSentence);
			G.m_game.m_lockedByAnimEvent = false;
		}
	}

	/// <summary>
	/// Walks from spot to spot at the speed of the spot it leaves, pausing at each spot as long
	/// as the spot says; SPOT is raised with the spot's name as it is reached.
	/// </summary>
	private void UpdatePath()
	{
		SpotPath path = m_paths[m_iPath];
		if (path == null || path.m_paused || path.m_spots.Length < 2)
			return;
		if (path.m_pauseDuration > 0f)
		{
			path.m_pauseTime += G.m_game.m_elapsed;
			if (path.m_pauseTime < path.m_pauseDuration)
				return;
			path.m_pauseDuration = 0f;
		}
		Spot from = path.m_spots[path.m_index];
		int next = (path.m_index + 1) % path.m_spots.Length;
		Spot to = path.m_spots[next];
		if (m_anim == null || m_anim.m_name != m_defaultWalkAnim)
			SetCurAnim(m_defaultWalkAnim);
		float time = G.m_game.m_elapsed;
		if (MoveTo(to.m_x, to.m_y, from.m_speed, from.m_speed, ref time))
		{
			path.m_index = next;
			path.m_pauseTime = 0f;
			path.m_pauseDuration = to.m_pause;
			if (to.m_pause > 0f)
				SetCurAnim(m_defaultStopAnim);
			m_scene.CallEvents(UserEvent.SPOT, m_obj.m_uid, to.m_name);
		}
	}

	public void UpdateRect()
	{
		m_z = GetY();
		m_scale = m_scaleTop + (m_scaleBottom - m_scaleTop) * G.Clamp((float)GetY() / m_scene.m_height);
		Frame frame = GetCurFrame();
		if (frame == null)
		{
			m_rcTrim = new Rectangle(m_scene.ToViewCoordsX(GetX()), m_scene.ToViewCoordsY(GetY()), 0, 0);
			return;
		}
		m_rcTrim.x = m_scene.ToViewCoordsX(GetX() + (int)(frame.m_rcTrim.x * m_scale));
		m_rcTrim.y = m_scene.ToViewCoordsY(GetY() + (int)(frame.m_rcTrim.y * m_scale));
		m_rcTrim.width = (int)(frame.m_rcTrim.width * m_scale);
		m_rcTrim.height = (int)(frame.m_rcTrim.height * m_scale);
	}

	public void OnDraw()
	{
		if (m_visible != 1)
			return;
		Frame frame = GetCurFrame();
		if (frame == null || frame.m_sprite == null || frame.m_sprite.m_material == null)
			return;
		G.m_device.DrawSprite(frame.m_sprite.m_material, m_rcTrim, 1f);
	}

	/// <summary>
	/// Draws what it says above it, wrapped to half the view; with no frame, at the bottom of the
	/// view. Subtitles off hide it.
	/// </summary>
	public void OnDrawSay()
	{
		if (m_sayText == string.Empty || G.m_game.m_optionSubtitle == SUBTITLE.NONE)
			return;
		Rectangle rcView = G.m_game.m_rcView;
		List<string> lines = new List<string>();
		List<int> breaks = new List<int>();
		List<Rectangle> rcs = new List<Rectangle>();
		List<Point> offsets = new List<Point>();
		G.BreakText(lines, breaks, rcs, offsets, m_sayText, G.m_game.m_font, rcView.width / 2);
		int height = lines.Count * G.m_game.m_font.m_cellHeight;
		bool overHead = GetCurFrame() != null;
		int top = overHead ? m_rcTrim.y - height : rcView.height - height - 20;
		if (top < 0)
			top = 0;
		for (int i = 0; i < lines.Count; i++)
		{
			int x = overHead ? Math.Max(0, Math.Min(m_rcTrim.Center().x - rcs[i].width / 2, rcView.width - rcs[i].width))
				: rcView.width / 2 - rcs[i].width / 2;
			G.m_game.m_font.Draw(lines[i], x, top + offsets[i].y, Color.white);
		}
	}

	public void SerializeSavegame(Stream stream)
	{
		G.WriteString(stream, m_visible.ToString());
		G.WriteString(stream, m_x1K.ToString());
		G.WriteString(stream, m_y1K.ToString());
		G.WriteString(stream, m_flag);
		G.WriteString(stream, m_defaultStopAnim);
		G.WriteString(stream, m_defaultTalkAnim);
		G.WriteString(stream, m_defaultWalkAnim);
		G.WriteString(stream, (m_anim == null) ? string.Empty : m_anim.m_name);
		G.WriteString(stream, m_dir.ToString());
		G.WriteString(stream, m_iSheet.ToString());
		G.WriteString(stream, m_iPath.ToString());
		G.WriteBool(stream, m_pathStarted);
	}

	public void DeserializeSavegame(Asset asset)
	{
		m_visible = Int32.Parse(asset.ReadString());
		m_x1K = Int32.Parse(asset.ReadString());
		m_y1K = Int32.Parse(asset.ReadString());
		m_flag = asset.ReadString();
		m_defaultStopAnim = asset.ReadString();
		m_defaultTalkAnim = asset.ReadString();
		m_defaultWalkAnim = asset.ReadString();
		SetCurAnim(asset.ReadString());
		m_dir = Int32.Parse(asset.ReadString());
		m_iSheet = Int32.Parse(asset.ReadString());
		m_iPath = Int32.Parse(asset.ReadString());
		m_pathStarted = asset.ReadBool();
	}
}
