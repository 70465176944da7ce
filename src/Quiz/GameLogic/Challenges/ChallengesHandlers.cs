/*
 * Callback and event signatures for challenges, questions, downloads, mini challenges and URLs.
 */
namespace Quiz.GameLogic.Challenges
{
    /// <summary>
    /// The top ranks and the player's own rank arrive separately, so the own rank is available even
    /// when it is outside the top list.
    /// </summary>
    public delegate void MixedRanksCallback(System.Collections.Generic.List<Rank> top, Rank myRank);
    /// <summary>
    /// Deleted challenges come as long values rather than Challenge objects, and stats is a
    /// dictionary keyed by name.
    /// </summary>
    public delegate void RefreshDataCallback(System.Collections.Generic.List<Challenge> challenges, System.Collections.Generic.List<long> deletedChallenges, System.Collections.Generic.List<Achievement> achievements, System.Collections.Generic.Dictionary<string, object> stats);
    /// <summary>
    /// Gives both the given and the true answer, so a handler can show either.
    /// </summary>
    public delegate void QuestionAnsweredHandler(bool miniChallenge, bool success, int score, string givenAnswer, string trueAnswer);
    public delegate void QuestionTickedHandler(float time, float frequency);
    public delegate void DownloadEndedHandler();
    public delegate void DownloadStateChangedHandler(int state);
    public delegate void DownloadTickedHandler(float progress);
    public delegate void MiniScoreChangedHandler(string miniChallengeType, float currentScore);
    public delegate void URLCallback(string url);
}
