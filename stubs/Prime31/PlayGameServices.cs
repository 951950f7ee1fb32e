// Stand-in for Prime31's Play Game Services plug-in: sign-in state and player from local settings, no network.
namespace Prime31
{
    public static class PlayGameServicesSettings
    {
        public static bool signedIn;
        public static string playerId = "local-player";
        public static string playerName = "Local Player";
    }

    public class GPGPlayerInfo
    {
        public string playerId { get; internal set; }
        public string name { get; internal set; }
    }

    public static class PlayGameServices
    {
        public static bool isSignedIn() { return PlayGameServicesSettings.signedIn; }

        // Null while not signed in.
        public static GPGPlayerInfo getLocalPlayerInfo()
        {
            if (!PlayGameServicesSettings.signedIn) return null;
            return new GPGPlayerInfo { playerId = PlayGameServicesSettings.playerId, name = PlayGameServicesSettings.playerName };
        }
    }
}
