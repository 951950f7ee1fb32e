/*
 * The phase of a running match, driven by GameLogic: no match, normal play, the last-chance shot,
 * and the final ball in flight.
 */
public enum GameState
{
	INACTIVE,
	INGAME,
	LAST_CHANCE,
	FINAL_BALL
}

// In-game code is grouped under this namespace name; files import it without using anything from
// it, so it is declared here beside the in-game state.
namespace VP_InGame
{
}
