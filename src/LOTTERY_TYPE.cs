/// <summary>
/// The two lottery kinds: a spinning wheel or a scratcher.
/// </summary>
public enum LOTTERY_TYPE
{
    WHEEL,
    SCRATCHER
}
