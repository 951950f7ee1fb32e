/// <summary>
/// One lottery prize: its amount, ticket kind, lottery kind and tier.
/// </summary>
public class LotteryPrize
{
    public int Amount;
    public LOTTERY_TICKET_TYPE TicketType;
    public LOTTERY_TYPE LotteryType;
    public int Tier;
}
