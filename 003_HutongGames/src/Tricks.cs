using System.Runtime.CompilerServices;

public enum Tricks
{
	CLEAN_SHOT,

	HANG_TIME,

	WALL_BOUNCE,

	BOARD_BOUNCE,

	GROUND_BOUNCE,

	BALL_BOUNCE,

	QUICK_SHOT,

	LAST_CHANCE,

	NUM_OF_TRICKS
}
