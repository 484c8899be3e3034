/// <summary>
/// Enumerations of effects, pack groups, profiles, shaders and subtitle speeds; where a COUNT
/// member exists, it equals the number of values before it.
/// </summary>
public enum EFFECT
{
	COLORFILTER = 0,
	GRAYSCALE,
	COUNT
}

public enum PACKGROUP
{
	OBJ = 0,
	SCN,
	FLY
}

public enum PROFILE
{
	NONE = 0,
	NEUTRAL,
	ANGRY,
	ARROGANT,
	CALM,
	HYSTERIC,
	MODEST,
	NERVOUS,
	PROUD,
	SHY
}

public enum SHADER
{
	ALPHAPRE = 0,
	ALPHAPOST,
	COLORFILTER,
	FADE,
	GRAYSCALE,
	OPAQUE,
	TEXT,
	COUNT
}

public enum SUBTITLE
{
	NONE = 0,
	SLOW,
	NORMAL,
	FAST
}
