/*
 * Keeps the quiz's challenge list and a small integer state machine (the State constants) in step
 * with the server, local storage and the challenge handler. At startup Initialize either wipes
 * stored data after a version change or restores the saved player and starts authentication. The
 * Authenticated event then restores buffered requests and cached challenges before asking the
 * server for updates. Public methods such as InitializeGame, SelectFriend and EnterChallenge only
 * act when m_state allows it, and m_state itself is advanced only by the GLChallengeHandler event
 * callbacks, plus the direct sets in SelectFriend, SelectARandomGuy and Revenge. Every change to
 * the list is published through ChallengesListChanged after sorting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

using SOLLETRO;
using SOLLETRO.Utils;

using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Achievements;
using Quiz.GameLogic.Challenges;
using Quiz.GameLogic.Data;

namespace Quiz.GameLogic.States
{
	/// <summary>
	/// The states manager.
	/// </summary>
	public class GLStatesManager : GameBehaviour
	{
		/// <summary>
		/// The instance.
		/// </summary>
		public static GLStatesManager instance;
	
		/// <summary>
		/// The challenges list changed handler.
		/// </summary>
		public event ChallengesHandler ChallengesListChanged;
		/// <summary>
		/// Shared exit point for list changes: it recomputes per-opponent flags, sorts the list in
		/// place and then notifies subscribers, so listeners always receive a sorted list.
		/// </summary>
		private void OnChallengesListChanged(List<Challenge> challenges)
		{
			// The flag is recomputed from the whole list, including ended challenges, because
			// HasAlreadyAChallengeAgainst only counts unfinished ones; an ended challenge's
			// opponent is flagged only if another open challenge against them exists.
			foreach (Challenge c in challenges)
				c.Opponent.m_openedChallenge = HasAlreadyAChallengeAgainst(c.Opponent.m_id);
			
			// Sorts in place, so ChallengesList and the argument passed to listeners share the
			// same order.
			challenges.Sort((c1, c2) => {
				// bool.CompareTo ranks false before true, and the minus sign reverses that, so
				// challenges where it is my turn come first.
				int res = -c1.IsMyTurn().CompareTo(c2.IsMyTurn());
				if (res == 0)
					res = -c1.m_lastUpdate.GetDate().CompareTo(c2.m_lastUpdate.GetDate());
				return res;
			});
			
			// The null check avoids invoking an event with no subscribers.
			if (ChallengesListChanged != null)
				ChallengesListChanged(challenges);
		}

		/// <summary>
		/// The opponent selected handler.
		/// </summary>
		public event OpponentSelectedHandler OpponentSelected;
		private void OnOpponentSelected(Player player)
		{
			if (OpponentSelected != null)
				OpponentSelected(player);
		}

		/// <summary>
		/// The playlist selected handler.
		/// </summary>
		public event PlaylistSelectedHandler PlaylistSelected;
		private void OnPlaylistSelected(Playlist playlist)
		{
			if (PlaylistSelected != null)
				PlaylistSelected(playlist);
		}

		/// <summary>
		/// The game inizialized handler.
		/// </summary>
		public event GameInizializedHandler GameInizialized;//fires when the game is inizialized
		private void OnGameInizialized()
		{
			if (GameInizialized != null)
				GameInizialized();
		}
		
		/// <summary>
		/// The challenges list.
		/// </summary>
		private List<Challenge> m_challengesList;
		
		/// <summary>
		/// Gets the challenges list.
		/// </summary>
		/// <value>The challenges list readonly.</value>
		public List<Challenge> ChallengesList
		{
			// Returns the live list rather than a copy, so callers see in-place edits, removals
			// and sorting.
			get {return m_challengesList;}
		}
		
		/// <summary>
		/// The state of the game.
		/// </summary>
		private int m_state;
	
		/// <summary>
		/// Sets the instance and, on iOS, enables the reflection serializer.
		/// </summary>
		internal void Awake()
		{
			// Every other class reaches this object through the static instance, so the last
			// object to run Awake wins.
			instance = this;
			// Only set on the iPhone player, before any serialization happens in later lifecycle
			// calls.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			}
		}
		
		/// <summary>
		/// Subscribing here relies on GLProfileManager.instance and GLChallengeHandler.instance
		/// already being assigned; these handlers are the only places that move m_state through
		/// INITIALIZED, READY, INGAME and back to VOID.
		/// </summary>
		internal override void VAwake()
		{
			base.VAwake();
			
			Screen.sleepTimeout = GlobalParams.SCREEN_SLEEP;
			
			// The list is created here, so Initialize, which runs later from VStart, and any
			// authentication callback find it non-null.
			m_challengesList = new List<Challenge>();
			
			GLProfileManager.instance.Authenticated += this.OnAuthenticated;
			GLProfileManager.instance.Unauthenticated += this.OnUnauthenticated;
			GLChallengeHandler.instance.ChallengeInitialized += this.OnChallengeInitialized;
			GLChallengeHandler.instance.ChallengeAborted += this.OnChallengeAborted;
			GLChallengeHandler.instance.ChallengeReady += this.OnChallengeReady;
			GLChallengeHandler.instance.ChallengeStarted += this.OnChallengeStarted;
			GLChallengeHandler.instance.ChallengeEnded += this.OnChallengeEnded;
			GLChallengeHandler.instance.ChallengeLeft += this.OnChallengeLeft;
		}
		
		internal override void VStart()
		{
			base.VStart();
			
			//GAMEPLAY INIZIALIZATION
			Initialize();
		}
		
		/// <summary>
		/// Gets the updated data from the server.
		/// </summary>
		public void RefreshData()
		{
			// Refreshing is skipped while logged out or while a challenge is being set up or
			// played, so the server reply never replaces challenges in use.
			if (GLProfileManager.instance.IsAuthenticated == false || m_state != State.VOID)
				return ;
			
			// The list is passed as a List<object>. The callback receives challenges to update,
			// ids to delete, unlocked achievements and a stats map.
			GLChallengesNetwork.instance.RefreshData(GLProfileManager.instance.Profile.m_id,
			                                         m_challengesList.ConvertAll<object>(delegate(Challenge s) {return s;}),
			                                         delegate(List<Challenge> challengesToUpdate, List<long> challengesToDelete, List<Achievement> achievementsUnlocked, Dictionary<string, object> stats) {

				// Iterates backwards so RemoveAt does not shift unvisited items; with three items
				// and index 1 deleted, indexes 2, 1 and 0 are each visited once. Kept items lose
				// their highlight, so only this reply's updates can be highlighted.
				for (int i = m_challengesList.Count - 1; i >= 0; i--)
				{
					if (challengesToDelete.Contains(m_challengesList[i].m_id))
						m_challengesList.RemoveAt(i);
					else
						m_challengesList[i].m_highlighted = false;
				}

				// Merges by id: a server copy replaces the local entry with the same id, otherwise
				// it is appended.
				for (int i = 0; i < challengesToUpdate.Count; i++)
				{
					bool founded = false;
					
					challengesToUpdate[i].m_gameMode = ChallengeMode.MULTIPLAYER;
					challengesToUpdate[i].CurrentPlayer = GLProfileManager.instance.Profile;
					// Highlighted means it is my turn and the challenge changed after the
					// profile's last login; an update made before that login stays unhighlighted.
					challengesToUpdate[i].m_highlighted = challengesToUpdate[i].IsMyTurn() && DateTime.Compare(GLProfileManager.instance.Profile.m_lastLogin.GetDate(), challengesToUpdate[i].m_lastUpdate.GetDate()) < 0;
					
					for (int j = 0; j < m_challengesList.Count; j++)
					{
						if (challengesToUpdate[i].m_id.Equals(m_challengesList[j].m_id))
						{
							// The whole object is swapped, so any reference held to the old local
							// instance no longer reflects the list.
							m_challengesList[j] = challengesToUpdate[i];
							
							founded = true;
							break ;
						}
					}
					
					if (founded == false)
						m_challengesList.Add(challengesToUpdate[i]);
				}
				
				GLAchievements.instance.UnlockAchievements(achievementsUnlocked);
				// Notified after the merge and the achievements call, so listeners get the
				// reconciled and sorted list before stats are refreshed.
				OnChallengesListChanged(m_challengesList);

				// Stats values arrive as objects and are turned into strings, while null values
				// stay null instead of failing on ToString.
				Dictionary<string, string> convertedDictionary = stats.ToDictionary(k => k.Key, k => k.Value != null ? k.Value.ToString() : null);
				GLProfileManager.instance.RefreshStats(convertedDictionary);
			});
		}

		/// <summary>
		/// Inner challenge for when you are in the home state.
		/// </summary>
		/// <param name="challenge">Challenge.</param>
		public void EnterChallenge(Challenge challenge)
		{
			// Entering is only allowed from VOID, so a challenge being built or played cannot be
			// interrupted by opening another.
			if (m_state.Equals(State.VOID))
			{
				// The opponent's avatar is taken from the local friend list when that friend is
				// known, otherwise the challenge keeps its own avatar.
				Player opponentProfile = GLProfileManager.instance.Profile.GetFriend(challenge.Opponent.m_id);
				
				if (opponentProfile != null)
					challenge.Opponent.m_avatar = opponentProfile.Avatar;
				
				// Unfinished challenges are first fetched from the server, and the local copy is
				// handled in the callback. Ended challenges skip the network and only need their
				// playlist resolved.
				if (challenge.m_ended == false)
				{
					//First of all invoke the network command to enter the challenge in the server.
					GLChallengesNetwork.instance.EnterChallenge(challenge.m_id,
				    	                                 		GLProfileManager.instance.Profile.m_id,
				        	                             		delegate(Challenge challengeFromServer)
						                                        {
							                                        // This first value treats any playlist that is not
							                                        // installed, or is obsolete or locked, as needed; it
							                                        // is recomputed below once a local copy is loaded.
							                                        challengeFromServer.CurrentPlayer = GLProfileManager.instance.Profile;
							                                        challengeFromServer.m_playlistNeeded = GLPlaylistsManager.instance.IsPlaylistInstalledAndNotObsoleteAndNotLocked(challengeFromServer.m_playlist.m_code) == false;
							
							                                        int serverVersion;
							                                        try
							                                        {
								                                        // The server's version number is kept before
								                                        // m_playlist is replaced by the locally loaded copy,
								                                        // because the comparison needs both values.
								                                        serverVersion = challengeFromServer.m_playlist.m_version;
								                                        challengeFromServer.m_playlist = GLPlaylistsManager.instance.LoadPlaylist(challengeFromServer.m_playlist.m_code);
								
								                                        if (challengeFromServer.m_playlist.m_obsolete == false)
								                                        {
									                                        // A local playlist is marked obsolete when the
									                                        // server's copy is newer; for example server version
									                                        // 5 against local version 3 sets m_obsolete and
									                                        // usually makes the playlist needed again.
									                                        challengeFromServer.m_playlist.m_obsolete = serverVersion > challengeFromServer.m_playlist.m_version;
									                                        challengeFromServer.m_playlistNeeded = GLPlaylistsManager.instance.IsPlaylistInstalledAndNotObsoleteAndNotLocked(challengeFromServer.m_playlist.m_code) == false;
								                                        }
							                                        }
							                                        catch (PlaylistNotFoundException)
							                                        {
								                                        // When the local load fails, m_playlist still holds
								                                        // the server's object, so its code is used for a
								                                        // second lookup through GetPlaylistByCode.
								                                        try
								                                        {
									                                        challengeFromServer.m_playlist = GLPlaylistsManager.instance.GetPlaylistByCode(challengeFromServer.m_playlist.m_code);
								                                        }
								                                        catch (PlaylistNotFoundException)
								                                        {
									                                        // If both lookups fail, the server's playlist object
									                                        // is kept but flagged as gone and already checked,
									                                        // so later code can tell the player it no longer
									                                        // exists.
									                                        challengeFromServer.m_playlist.m_noMoreExists = true;
																			challengeFromServer.m_playlist.m_checkedOnServer = true;

									                                        GameManager.instance.LogWarning("STATES: Playlist could not be loaded. m_playlistNeeded flag: " + challengeFromServer.m_playlistNeeded, this);
								                                        }
							                                        }
							                                        challengeFromServer.m_gameMode = ChallengeMode.MULTIPLAYER;
							
							                                        Challenge challengedEntered = null;
							                                        // The server copy replaces the local entry with the
							                                        // same id, and that list entry is what the handler
							                                        // receives.
							                                        for (int i = 0; i < m_challengesList.Count; i++)
							                                        {
								                                        if (m_challengesList[i].m_id.Equals(challengeFromServer.m_id))
								                                        {
									                                        m_challengesList[i] = challengeFromServer;
									                                        challengedEntered = m_challengesList[i];
									                                        break;
								                                        }
							                                        }
															
															GLChallengeHandler.instance.EnterChallenge(challengedEntered);
						                                        }
					                                        );
				}
				else
				{
					//Try to laod the playlist.
					try
					{
						// Ended challenges only need a playlist to display. A failed lookup marks
						// it gone instead of aborting the entry.
						challenge.m_playlist = GLPlaylistsManager.instance.GetPlaylistByCode(challenge.m_playlist.m_code);
					}
					catch (PlaylistNotFoundException)
					{
						challenge.m_playlist.m_noMoreExists = true;
						challenge.m_playlist.m_checkedOnServer = true;
					}
					
					challenge.CurrentPlayer = GLProfileManager.instance.Profile;
					GLChallengeHandler.instance.EnterChallenge(challenge);
				}
			}
		}
		
		/// <summary>
		/// Poke the opponent of the specified challenge.
		/// </summary>
		/// <param name="challenge">Challenge.</param>
		public void Poke(Challenge challenge)
		{
			// m_poked is set before the network call, so each challenge sends at most one poke per
			// loaded instance, whatever the network result.
			if (challenge.m_poked)
				return ;
			
			challenge.m_poked = true;
			GLChallengesNetwork.instance.Poke(challenge.m_id, GLProfileManager.instance.Profile.m_id);
		}
		
		/// <summary>
		/// Saves the data and quits the application.
		/// </summary>
		public void Exit()
		{
			// Saving comes first because nothing can run after Application.Quit.
			SaveData();
			Application.Quit();
		}

		/// <summary>
		/// Inizializes the game.
		/// </summary>
		/// <param name="gameMode">Game mode.</param>
		public void InitializeGame(int gameMode)
		{
			// Only starts from VOID; m_state is not changed here and becomes INITIALIZED only when
			// the handler raises ChallengeInitialized.
			if (m_state.Equals(State.VOID))
			{
				GLChallengeHandler.instance.CreateChallenge(GLProfileManager.instance.Profile, gameMode);
			}
		}

		/// <summary>
		/// Selects a friend by its identifier.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void SelectFriend(long id)
		{
			// FRIEND_SELECTED is accepted too, so the opponent can be changed before a playlist is
			// chosen. Each rejected path aborts the challenge instead of leaving it half built.
			if (m_state.Equals(State.INITIALIZED) || m_state.Equals(State.FRIEND_SELECTED))
			{
				// One open challenge per opponent: a second one against the same player is
				// refused.
				if (HasAlreadyAChallengeAgainst(id) == false)
				{
					Player player = GLProfileManager.instance.GetFriend(id);
					
					if (player != null)
					{
						GLChallengeHandler.instance.SetOpponent(player);
						m_state = State.FRIEND_SELECTED;
						
						OnOpponentSelected(player);
					}
					else
					{
						GameManager.instance.LogWarning("Friend with id " + id + " was not found.", this);
						GLChallengeHandler.instance.AbortChallenge();
					}
				}
				else
				{
					GameManager.instance.LogWarning("Already a challenge against player " + id + ".", this);
					GLChallengeHandler.instance.AbortChallenge();
				}
			}
			else
			{
				GameManager.instance.LogWarning("Wrong state order in SelectFriend.", this);
				GLChallengeHandler.instance.AbortChallenge();
			}
		}

		/// <summary>
		/// Selects a random opponent
		/// </summary>
		public void SelectARandomGuy()
		{
			// Same state rule as SelectFriend, but the state change happens later in the network
			// callback, so m_state stays unchanged until a random opponent arrives.
			if (m_state.Equals(State.INITIALIZED) || m_state.Equals(State.FRIEND_SELECTED))
			{
				GLAccountsNetwork.instance.GetRandomOpponent(GLProfileManager.instance.Profile.m_id,
				                                             delegate(Player opponent) {
					GLChallengeHandler.instance.SetOpponent(opponent);
					m_state = State.FRIEND_SELECTED;
					OnOpponentSelected(opponent);
				});
			}
			else
			{
				GameManager.instance.LogWarning("Wrong state order in SelectARandomGuy.", this);
				GLChallengeHandler.instance.AbortChallenge();
			}
		}

		/// <summary>
		/// Selects a playlist by its identifier.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void SelectPlaylist(string id)
		{
			// Selecting a playlist does not change m_state. Later moves to READY and INGAME come
			// only from the handler's events.
			if (m_state.Equals(State.INITIALIZED) || m_state.Equals(State.FRIEND_SELECTED))
			{
				try
				{
					// LoadPlaylist throws PlaylistNotFoundException for an unknown id, which
					// aborts the challenge below.
					Playlist playlist = GLPlaylistsManager.instance.LoadPlaylist(id);
					
					//Check if the playlist is locked. If so abort, I am not supposed to be here.
					if (playlist.m_locked == true)
					{
						GameManager.instance.LogWarning("Selected a locked playlist.", this);
						GLChallengeHandler.instance.AbortChallenge();
					}
					else
					{
						GLChallengeHandler.instance.SetPlaylist(playlist);
						OnPlaylistSelected(playlist);
					}
				}
				catch (PlaylistNotFoundException ex)
				{
					GameManager.instance.LogWarning(ex.Message, this);
					GLChallengeHandler.instance.AbortChallenge();
				}
			}
			else
			{
				GameManager.instance.LogWarning("Wrong state order in SelectFriend.", this);
				GLChallengeHandler.instance.AbortChallenge();
			}
		}

		/// <summary>
		/// Create a challenge that corresponds to a revenge for the previous one.
		/// </summary>
		public void Revenge(Challenge challenge)
		{
			// No state check is done here. Revenge is only blocked by an open challenge against
			// the same opponent, in which case nothing happens.
			if (HasAlreadyAChallengeAgainst(challenge.Opponent.m_id) == false)
			{
				// The finished challenge is left before a new one is created, then the opponent is
				// reused and the state jumps straight to FRIEND_SELECTED.
				GLChallengeHandler.instance.LeaveChallenge();
				
				GLChallengeHandler.instance.CreateChallenge(GLProfileManager.instance.Profile, ChallengeMode.MULTIPLAYER);
				GLChallengeHandler.instance.SetOpponent(challenge.Opponent);
				m_state = State.FRIEND_SELECTED;
				
				OnOpponentSelected(challenge.Opponent);
			}
		}

		/// <summary>
		/// Concedes the challenge.
		/// </summary>
		public void ConcedeChallenge()
		{
			// Does nothing without a current challenge. The local leave and refresh happen only
			// after the server confirms the concession.
			if (GLChallengeHandler.instance.CurrentChallenge != null)
				GLChallengesNetwork.instance.ConcedeChallenge(GLChallengeHandler.instance.CurrentChallenge.m_id,
					                                          GLProfileManager.instance.Profile.m_id,
				    	                                      delegate() {
																		// Leaving comes first so that, once the
																		// ChallengeLeft callback resets m_state to VOID,
																		// RefreshData's state guard lets the refresh run.
																		GLChallengeHandler.instance.LeaveChallenge();
				        	                                    		RefreshData();
					                                          });
		}

		/// <summary>
		/// Determines whether this instance has already a challenge against the specified opponentId.
		/// </summary>
		/// <returns><c>true</c> if this instance has already a challenge against the specified opponentId; otherwise, <c>false</c>.</returns>
		/// <param name="opponentId">Opponent identifier.</param>
		public bool HasAlreadyAChallengeAgainst(long opponentId)
		{
			// Ended challenges never count. GetNumberOf returning -1 is read as the player taking
			// no part in that challenge, and any other value as taking part.
			foreach (Challenge c in m_challengesList)
			{
				if (c.m_ended)
					continue ;
				
				if (c.GetNumberOf(opponentId).Equals(-1) == false)
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Initialize the state manager.
		/// </summary>
		public void Initialize()
		{
			//Control version. Upgrade the data if necessary
			string version = PlayerPrefs.GetString("version");
			// A stored version that differs from GlobalParams.GAME_VERSION erases the cached
			// challenges and both request buffers and stores the new version.
			if (version != GlobalParams.GAME_VERSION)
			{
				//Erase the challenges and the buffers.
				GLDataPersister.Erase(DataFile.CHALLENGES);
				GLDataPersister.Erase(DataFile.ACCOUNTS_BUFFER);
				GLDataPersister.Erase(DataFile.CHALLENGES_BUFFER);

				PlayerPrefs.SetString("version", GlobalParams.GAME_VERSION);
				
				GameManager.instance.LogInfo("STATES: Game version changed. Erasing all saved data.", this);
				
				// After a version change the method logs out and returns before GameInizialized
				// fires; only the other branch reaches that event.
				GLProfileManager.instance.Logout();
				return ;
			}
			else
			{
				// A saved non-guest player is logged back in automatically. The chosen path
				// depends on IsAFacebookAccount, otherwise the stored login and password are used.
				Player player = RetrievePlayer();
				
				if (player != null)
				{
					if (player.IsAFacebookAccount == true)
						GLProfileManager.instance.AuthenticateFacebook();
					else
						GLProfileManager.instance.Authenticate(player.m_login, player.m_password);
				}
				else
				{
					GLProfileManager.instance.Logout();
				}
			}

			OnGameInizialized();
		}

		/// <summary>
		/// Returns null when nothing is stored, when deserialization yields no Player, or when the
		/// stored id is PlayerId.GUEST, so guests are never re-authenticated.
		/// </summary>
		private Player RetrievePlayer()
		{
			string data = GLDataPersister.Get(DataFile.PLAYER);
			
			if (data != string.Empty)
			{
				Player p = new Player();
				p = JSONCoder.Deserialize(data, p) as Player;
				
				if (p != null && p.m_id.Equals(PlayerId.GUEST) == false)
					return p;
				else
					return null;
			}
			return null;
		}

		/// <summary>
		/// Restores requests that were queued when the app was saved and sends them again.
		/// </summary>
		private void RetrieveBuffers()
		{
			RetrieveChallengesBuffer();
			RetrieveAccountsBuffer();
		}

		/// <summary>
		/// Each restored request is marked buffered and silent before the queue is replaced and
		/// flushed. Entries that fail to deserialize are dropped.
		/// </summary>
		private void RetrieveChallengesBuffer()
		{
			string data = GLDataPersister.Get(DataFile.CHALLENGES_BUFFER);
			
			if (data != string.Empty)
			{
				List<object> json = MiniJSON.Json.Deserialize(data) as List<object>;
				List<Request> requests = new List<Request>();

				if (json != null)
				{
					foreach (object s in json)
					{
						Request r = new Request();
						r = JSONCoder.Deserialize(s as Dictionary<string, object>, r) as Request;

						if (r != null)
						{
							r.m_buffered = true;
							r.m_silent = true;
							requests.Add(r);
						}
					}
				
					// The restored list replaces the network's current queue instead of being
					// merged into it.
					GLChallengesNetwork.instance.BufferQueue = requests;
					GLChallengesNetwork.instance.FlushBuffer();
				}
			}
		}

		/// <summary>
		/// Mirrors RetrieveChallengesBuffer for the accounts network queue.
		/// </summary>
		private void RetrieveAccountsBuffer()
		{
			string data = GLDataPersister.Get(DataFile.ACCOUNTS_BUFFER);
			
			if (data != string.Empty)
			{
				List<object> json = MiniJSON.Json.Deserialize(data) as List<object>;
				List<Request> requests = new List<Request>();

				if (json != null)
				{
					foreach (object s in json)
					{
						Request r = new Request();
						r = JSONCoder.Deserialize(s as Dictionary<string, object>, r) as Request;

						if (r != null)
						{
							r.m_buffered = true;
							r.m_silent = true;
							requests.Add(r);
						}
					}
				
					GLAccountsNetwork.instance.BufferQueue = requests;
					GLAccountsNetwork.instance.FlushBuffer();
				}
			}
		}

		private void RetrieveChallengesList()
		{
			// Clearing first keeps repeated authentications from duplicating cached challenges.
			m_challengesList.Clear();
			
			List<object> json = new List<object>();
			string data = GLDataPersister.Get(DataFile.CHALLENGES);
			
			if (data != string.Empty)
			{
				json = MiniJSON.Json.Deserialize(data) as List<object>;

				if (json != null)
				{
					foreach (object s in json)
					{
						Challenge challenge = new Challenge();
						challenge = JSONCoder.Deserialize(s as Dictionary<string, object>, challenge) as Challenge;
						
						if (challenge != null)
						{
							// Each restored challenge gets the current profile as CurrentPlayer.
							// Entries that fail to deserialize are skipped.
							challenge.CurrentPlayer = GLProfileManager.instance.Profile;
							m_challengesList.Add(challenge);
						}
					}
				}
			}
		}

		/// <summary>
		/// Saves the data.
		/// </summary>
		private void SaveData()
		{
			// Writes the four items that Initialize, RetrievePlayer and the Retrieve methods read
			// back: the challenges, the profile and both network request queues.
			GLDataPersister.Persist(m_challengesList.ConvertAll<object>(delegate(Challenge s) {return s;}), DataFile.CHALLENGES);
			GLDataPersister.Persist(GLProfileManager.instance.Profile, DataFile.PLAYER);
			GLDataPersister.Persist(GLChallengesNetwork.instance.BufferQueue.ConvertAll<object>(delegate(Request s) {return s;}), DataFile.CHALLENGES_BUFFER);
			GLDataPersister.Persist(GLAccountsNetwork.instance.BufferQueue.ConvertAll<object>(delegate(Request s) {return s;}), DataFile.ACCOUNTS_BUFFER);
		}

		#region Events

		/// <summary>
		/// Raises the application pause event.
		/// </summary>
		/// <param name="paused">If set to <c>true</c> paused.</param>
		private void OnApplicationPause(bool paused)
		{
			// When the app is paused the round is locked and everything is saved. On resume the
			// round is unlocked and the current question is locked.
			if (paused)
			{
				GLChallengeHandler.instance.LockRound();
				SaveData();
			}
			else
			{
				GLChallengeHandler.instance.UnlockRound();
				GLRoundHandler.instance.LockQuestion();
			}
		}

		/// <summary>
		/// Raises the authenticated event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		private void OnAuthenticated(System.Object sender, AuthenticatedEventArgs args)
		{
			// Order matters here: pending buffered requests are flushed and the cached list is
			// restored before RefreshData asks the server for updates.
			RetrieveBuffers();
			RetrieveChallengesList();
			RefreshData();
		}
		
		/// <summary>
		/// Raises the unauthenticated event.
		/// </summary>
		private void OnUnauthenticated()
		{
			// On logout the cached challenges and stored player are erased, while both request
			// buffers are left on disk; listeners are then sent the empty list.
			m_challengesList.Clear();

			GLDataPersister.Erase(DataFile.CHALLENGES);
			GLDataPersister.Erase(DataFile.PLAYER);

			OnChallengesListChanged(m_challengesList);
		}

		/// <summary>
		/// Raises the challenge initialized event.
		/// </summary>
		/// <param name="challenge">Challenge.</param>
		private void OnChallengeInitialized(Challenge challenge)
		{
			// Moves to INITIALIZED, the state that SelectFriend, SelectARandomGuy and
			// SelectPlaylist require.
			m_state = State.INITIALIZED;
		}

		/// <summary>
		/// Raises the challenge aborted event.
		/// </summary>
		/// <param name="challenge">Challenge.</param>
		private void OnChallengeAborted(Challenge challenge)
		{
			// An abort returns to VOID, which re-enables RefreshData, EnterChallenge and
			// InitializeGame.
			m_state = State.VOID;
		}

		/// <summary>
		/// Raises the challenge ready event.
		/// </summary>
		/// <param name="challenge">Challenge.</param>
		private void OnChallengeReady(Challenge challenge)
		{
			m_state = State.READY;
		}

		/// <summary>
		/// Raises the challenge started event.
		/// </summary>
		/// <param name="challenge">Challenge.</param>
		private void OnChallengeStarted(Challenge challenge)
		{
			m_state = State.INGAME;
		}

		/// <summary>
		/// Raises the challenge ended event.
		/// </summary>
		/// <param name="challenge">Challenge.</param>
		private void OnChallengeEnded(Challenge challenge)
		{
			m_state = State.VOID;
		}

		/// <summary>
		/// Raises the challenge left event.
		/// </summary>
		/// <param name="challenge">Challenge.</param>
		private void OnChallengeLeft(Challenge challenge)
		{
			m_state = State.VOID;
			
			// A multiplayer challenge created locally whose id is still -1 has no server entry
			// yet, so it is added to the list by hand. Clearing m_fromFactory keeps a second leave
			// from adding it twice.
			if (challenge.IsMultiPlayer() && challenge.m_fromFactory && challenge.m_id.Equals(-1L))
			{
				m_challengesList.Add(challenge);
				challenge.m_fromFactory = false;
			}
			
			// Listeners are notified even when nothing was added, so the list is re-sorted and its
			// flags are recomputed after every leave.
			OnChallengesListChanged(m_challengesList);
		}
		
		#endregion
	}
}
