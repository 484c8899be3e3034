using UnityEngine;

public class UserEvent
{
	/// <summary>
	/// Values for m_type; each comment names m_param1, then after '|' m_param2, for that type.
	/// </summary>
	public const int			NONE		= 0;		// -- parameters ---------------
	public const int			SELECT		= 1;		// cell id					|
	public const int			SELECTEX	= 2;		// cell id					|
	public const int			LABEL		= 3;		// label					|
	public const int			DOOR		= 4;		// cell id 					|
	public const int			USE			= 5;		// item id 					|
	public const int			USELABEL	= 6;		// item id|label			|
	public const int			CELLIN		= 7;		// cell id					|
	public const int			CELLOUT		= 8;		// cell id					|
	public const int			SPOT		= 9;		// object id|table id		|
	public const int			POST		= 10;		// script id				|
	public const int			ENTER		= 11;		// script id				|
	public const int			EXIT		= 12;		// script id				|
	public const int			CLICK		= 13;		//							|
	public const int			DELAY		= 14;		// seconds					|
	public const int			FADE		= 15;		// type|time				|
	public const int			SWITCH		= 16;		// object id|state			|
	public const int			CINEMATIC	= 17;		// cut id|script id			|

	/// <summary>
	/// Parameters default to empty strings and a fresh Script, so unset fields are never null.
	/// </summary>
	public int					m_type = NONE;
	public string				m_param1 = string.Empty;
	public string				m_param2 = string.Empty;
	public Script				m_script = new Script();

	public UserEvent()
	{
	}
}
