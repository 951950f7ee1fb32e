/// <summary>
/// Three values, numbered 0, 1 and 2 in the order they are declared.
/// </summary>
public enum AdPoints
{
    AD_START_UP,
    AD_BACK_TO_MAP,
    AD_END
}
