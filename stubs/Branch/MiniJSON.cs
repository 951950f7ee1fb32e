// Stand-in for the Branch plug-in's MiniJSON copy: parses like SeldeVik.MiniJSON (System.Text.Json underneath).
namespace BranchThirdParty_MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) { return SeldeVik.MiniJSON.Json.Deserialize(json); }
    }
}
