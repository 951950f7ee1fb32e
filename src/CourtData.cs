/*
 * One court of the game: the scene that holds it and the music played there
 * (RootSingleton.myCourtData, one entry per court, looked up by scene name).
 */
[System.Serializable]
public class CourtData
{
	public string mySceneName;
	public string myMusicName;
}
