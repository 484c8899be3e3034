/*
 * Data model for directional sprite animations. An Anim holds up to eight AnimDir slots, and each
 * slot holds an array of Frame records with source and trim rectangles and an optional Mask. A
 * Mask's bytes are read from an Asset by Begin and released by End, so the buffer only exists
 * between those two calls. Point and Rectangle are small integer value types used by the frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubObj
{
	public Obj m_obj;
	public string m_name;
	public Term m_title;
}

public class Anim
{
	public string m_name;
	public int m_fps;
	public int m_linkFrame;
	public int m_loopCount;
	public int m_loopRangeMin;
	public int m_loopRangeMax;
	public int m_loopRangeCount;
	public PROFILE m_profile;
	public int m_frameCount;
	public AnimDir[] m_dirs;
	public AnimDir m_defaultDir;
	public List<Sprite> m_sprites;

	public bool HasDir(int index)
	{
		// -1 means no direction. Any other index must lie within m_dirs, and that slot's m_frames
		// must be non-null, or the call throws.
		if(index == -1)
			return false;
		return m_dirs[index].GetFrameCount() > 0; 
	}
}

public class AnimDir
{
	/// <summary>
	/// The direction ids 0 to 7 double as indexes into Anim.m_dirs.
	/// </summary>
	public const int COUNT = 8;
	
	public const int LEFT = 0;
	public const int RIGHT = 1;
	public const int FRONT = 2;
	public const int BACK = 3;
	public const int FL = 4;
	public const int FR = 5;
	public const int BL = 6;
	public const int BR = 7;
	
	public int m_id;
	public Frame[] m_frames;
	
	public int GetFrameCount()
	{
		return m_frames.Length;
	}
	
	public string GetName()
	{
		switch(m_id)
		{
		case LEFT:
			return "LEFT";
		case RIGHT:
			return "RIGHT";
		case FRONT:
			return "FRONT";
		case BACK:
			return "BACK";
		case FL:
			return "FL";
		case FR:
			return "FR";
		case BL:
			return "BL";
		case BR:
			return "BR";
		default:
			// Ids outside 0 to 7 return an empty name.
			return string.Empty;
		}
	}
}

public class Frame
{
	public int m_index;
	public int m_index2;
	public Rectangle m_rcTrim;
	public bool m_maskCloned;
	public Mask m_mask;
	
	public Sprite m_sprite;
	public Rectangle m_source;
	public bool m_rotated;
	public bool m_flipped;
	public Rectangle[] m_subObjRects;
}

public class Mask
{
	public int m_offset;
	public int m_size;
	public byte[] m_buffer;
	
	public void Begin(Asset asset)
	{
		m_buffer = null;
		// An offset of zero means the mask has no stored data, so m_buffer stays null.
		if(m_offset == 0)
			return;
		
		asset.Seek(m_offset);
		m_buffer = asset.ReadBytes(m_size);
	}
	
	public void End()
	{
		m_buffer = null;
	}
}

public struct Point
{
	public static Point Zero = new Point(0, 0);
	
	public int x, y;
	
	public Point(int xx, int yy)
	{
		this.x = xx;
		this.y = yy;
	}
}

public struct Rectangle
{
	public static Rectangle Zero = new Rectangle(0, 0, 0, 0);
	
	public int x, y, width, height;
	
	public Rectangle(int left, int top, int w, int h)
	{
		this.x = left;
		this.y = top;
		this.width = w;
		this.height = h;
	}
	
	public int Right()
	{
		return x + width;
	}
	
	public int Bottom()
	{
		return y + height;
	}
	
	public Point Center()
	{
		// Integer division: for x 0 and width 5, the centre x is 2.
		return new Point(x + width/2, y + height/2);
	}
	
	public bool Contains(int xx, int yy)
	{
		// The right and bottom edges are excluded: in Rectangle(0,0,4,4), x 3 is inside but x 4 is
		// not.
		if(xx >= x && xx < x+width && yy >= y && yy < y+height)
			return true;
		return false;
	}
}
