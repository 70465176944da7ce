/// <summary>
/// Each model type has a single-item handler and a list handler. Delegates with identical
/// signatures are still distinct types. A method group converts to either, but an instance of one
/// cannot be assigned to the other.
/// </summary>
public delegate void AchievementHandler(Achievement achievement);
/// <summary>
/// List counterpart of AchievementHandler. IGLEvents uses it for AchievementsListChanged and
/// AchievementsUnlocked.
/// </summary>
public delegate void AchievementsHandler(System.Collections.Generic.List<Achievement> achievements);
public delegate void AnswerHandler(Answer answer);
public delegate void AnswersHandler(System.Collections.Generic.List<Answer> answers);
public delegate void AvatarHandler(Avatar avatar);
public delegate void AvatarsHandler(System.Collections.Generic.List<Avatar> avatars);
/// <summary>
/// IGLEvents raises its seven challenge events, ChallengeInitialized through ChallengeLeft, with
/// this type.
/// </summary>
public delegate void ChallengeHandler(Challenge challenge);
public delegate void ChallengesHandler(System.Collections.Generic.List<Challenge> challenges);
public delegate void DateHandler(Date date);
public delegate void DatesHandler(System.Collections.Generic.List<Date> dates);
public delegate void PlayerHandler(Player player);
public delegate void PlayersHandler(System.Collections.Generic.List<Player> players);
public delegate void PlaylistColumnHandler(PlaylistColumn playlistColumn);
public delegate void PlaylistColumnsHandler(System.Collections.Generic.List<PlaylistColumn> playlistColumns);
/// <summary>
/// PlaylistDownloadStarted and PlaylistDownloadEnded use this type; PlaylistSelected uses
/// PlaylistSelectedHandler instead.
/// </summary>
public delegate void PlaylistHandler(Playlist playlist);
public delegate void PlaylistsHandler(System.Collections.Generic.List<Playlist> playlists);
/// <summary>
/// GLRoundHandler raises QuestionChanged and ClipNotFoundError with this type, passing either the
/// question just asked or the one whose clip did not load.
/// </summary>
public delegate void QuestionHandler(Question question);
public delegate void QuestionsHandler(System.Collections.Generic.List<Question> questions);
public delegate void RankHandler(Rank rank);
public delegate void RanksHandler(System.Collections.Generic.List<Rank> ranks);
public delegate void RequestHandler(Request request);
public delegate void RequestsHandler(System.Collections.Generic.List<Request> requests);
public delegate void ResponseHandler(Response response);
public delegate void ResponsesHandler(System.Collections.Generic.List<Response> responses);
/// <summary>
/// GLRoundHandler raises RoundLoaded, RoundStarted and RoundEnded with this type.
/// </summary>
public delegate void RoundHandler(Round round);
public delegate void RoundsHandler(System.Collections.Generic.List<Round> rounds);
/// <summary>
/// Takes no arguments, so a listener learns only that the event happened, as with PasswordRecovered
/// and NotificationReceived.
/// </summary>
public delegate void SimpleHandler();
public delegate void TrackHandler(Track track);
public delegate void TracksHandler(System.Collections.Generic.List<Track> tracks);
