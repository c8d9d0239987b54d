/// <summary>
/// Five page-turn values from 0 to 4; Page_max, valued 5, counts them.
/// </summary>
public enum TurnPageType
{
    Page_0,
    Page_0_1,
    Page_1_0,
    Page_1_2,
    Page_2_1,
    Page_max
}
