/// <summary>
/// Six leaderboard names: two with the AT prefix, four with PE.
/// </summary>
public enum Leaderboard
{
    AT_SCORE,
    AT_PLAYLIST,
    PE_SCORE,
    PE_VICTORIES,
    PE_DEFEATS,
    PE_AMOUNT
}
