/*
 * Information about the level being played (RootSingleton.CurrentLevelInfo). The game holds the
 * slot but keeps nothing in it yet.
 */
public class LevelInfo
{
}
