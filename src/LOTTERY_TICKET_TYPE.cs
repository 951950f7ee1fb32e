/*
 * The prize kind of a lottery ticket (spinner or scratcher). VIRTUAL_CURRENCY and COIN name the
 * same prize, coins, so COIN is an alias of the same value. NR_TYPES marks an unknown tier.
 */
public enum LOTTERY_TICKET_TYPE
{
	VIRTUAL_CURRENCY,
	COIN = VIRTUAL_CURRENCY,
	SCRATCHER,
	FREE_SPIN,
	BALL,
	NR_TYPES
}
