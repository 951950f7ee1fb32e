/// <summary>
/// Rate button kinds numbered 0 to 2, where the third one, RPT_DECLINED, is 2.
/// </summary>
public enum RateButtonType
{
	RBT_RATE,

	RBT_REMIND,

	RPT_DECLINED
}
