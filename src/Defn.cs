/// <summary>
/// Declares integer-backed enums for ad options: gender, mockup style, orientation, size, and
/// horizontal and vertical screen anchoring. AdSize and the position enums rely on implicit
/// sequential values.
/// </summary>
public enum AdGender : int
{
	UNKNOWN = 0,
	MALE = 1,
	FEMALE = 2,
}

public enum AdMockupStyle : int
{
	DARK= 0,
	LIGHT = 1,
}

public enum AdOrientation : int
{
	HORIZONTAL = 0,
	VERTICAL = 1,
}

public enum AdSize : int
{
	BANNER,
	IAB_MRECT,
	IAB_BANNER,
	IAB_LEADERBOARD,
	SMART_BANNER,
}

public enum AdHorizontalPosition : int
{
	CENTER_HORIZONTAL = 0,
	LEFT,
	RIGHT,
}

public enum AdVerticalPosition : int
{
	CENTER_VERTICAL = 0,
	TOP,
	BOTTOM,
}

/// <summary>
/// Months count from zero, so JANUARY is 0 and DECEMBER is 11.
/// </summary>
public enum AdMonth
{
	JANUARY = 0,
	FEBRUARY = 1,
	MARCH = 2,
	APRIL = 3,
	MAY = 4,
	JUNE = 5,
	JULY = 6,
	AUGUST = 7,
	SEPTEMBER = 8,
	OCTOBER = 9,
	NOVEMBER = 10,
	DECEMBER = 11,
}
