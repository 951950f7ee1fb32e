/// <summary>
/// Holds Mixpanel profile update operator names such as "$set" and "$add" as public static strings.
/// </summary>
public static class MixpanelUpdateOperations
{
    public static string Set = "$set";
    public static string Set_Once = "$set_once";
    public static string Add = "$add";
    public static string Append = "$append";
    public static string Union = "$union";
    public static string Unset = "$unset";
    public static string Delete = "$delete";
}
