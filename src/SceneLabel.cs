using UnityEngine;

public class SceneLabel
{
	public SceneLabel()
	{
	}

	public void Reset()
	{
		this.m_title.m_sub = 0;
	}

	public void Update()
	{
		// Rebuilds m_rc from the scene-space box on each call, then ToViewCoords converts it in
		// place, so OnDraw draws at the position from the last Update.
		this.m_rc.x = this.m_x;
		this.m_rc.y = this.m_y;
		this.m_rc.width = this.m_width;
		this.m_rc.height = this.m_height;
		this.m_scene.ToViewCoords(ref this.m_rc);
	}

	public void OnDraw()
	{
		if (!this.m_showTitle)
		{
			return;
		}
		G.m_game.m_font.Draw(this.m_title.Get(), this.m_rc.x, this.m_rc.y, Color.white);
	}

	public int GetCenterX()
	{
		// Reads the scene-space fields, not m_rc; integer division truncates, so x 10 and width 5
		// give 12.
		return this.m_x + this.m_width / 2;
	}

	public Scene m_scene;

	public string m_name;

	public int m_x;

	public int m_y;

	public int m_width;

	public int m_height;

	public Term m_title;

	public bool m_showTitle;

	public bool m_forward;

	public Rectangle m_rc;
}
