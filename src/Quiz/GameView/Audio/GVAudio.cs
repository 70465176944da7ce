/*
 * Plays the game's audio through six AudioSource components on one object: question tracks, a
 * jingle, taunts, click sounds, a peplum clip and the meuh clip. Awake and VAwake hook click
 * sounds and taunts to UI items, views, popups and menu actions. VStart builds one flat list of
 * every taunt clip for the easter-egg popup. VUpdate runs the question fade-out, raises SongEnded
 * when a track stops, and adjusts the meuh clip each frame. Taunts pass a probability roll and a
 * random pick, then replace whatever the single taunt source was playing.
 */
using UnityEngine;
using Quiz.GameView.Views;
using SOLLETRO;
using SOLLETRO.Utils;
using Lib.Utils;
using Lib.Utils.Timer;
using System.Collections.Generic;

namespace Quiz.GameView.Audio
{
	public class GVAudio: GameBehaviour
	{
		//=============================================================================
		// Constantes
		//=============================================================================
		public const int TAUNT_SOLO = 0;
		public const int TAUNT_MULTI = 1;
		public const int TAUNT_CONCEDE = 2;
		public const int TAUNT_START = 3;
		public const int TAUNT_HARD = 4;
		public const int TAUNT_YELL = 5;
		public const int TAUNT_TAP = 6;
		public const int TAUNT_SHAKE = 7;
		public const int TAUNT_ACHIEVEMENT = 8;
		/// <summary>
		/// TAUNT_SWIPE has no case in PlayTaunt(int), so passing it plays nothing.
		/// </summary>
		public const int TAUNT_SWIPE = 9;

		public const int SOUNDDESIGN_CLICK 		= 0;
		public const int SOUNDDESIGN_321Bing 	= 1;

		private const float VOLUME_MAX = 1f;
		/// <summary>
		/// With VOLUME_MAX at 1, VUpdate lowers the question volume by 4 per second, so a
		/// full-volume track reaches 0 after 0.25 s, about 15 frames at 60 fps.
		/// </summary>
		private const float VOLUME_FADEOUT_TIME = 0.25f;
		//=============================================================================
		// Public - Vars.
		//=============================================================================

		public static GVAudio instance;

		// jingle
		public AudioClip[] m_jingleClips;
		/// <summary>
		/// Each probability is compared in PlayTaunt against a uniform draw in [0, 1], so 0.3 means
		/// about three calls in ten play a clip.
		/// </summary>
		[Range(0f, 1f)]
		public float m_jingleClipsProbability;

		// tauntSolo
		public AudioClip[] m_soloClips;
		[Range(0f, 1f)]
		public float m_tauntSoloProbability;

		// tauntMulti
		public AudioClip[] m_multiClips;
		[Range(0f, 1f)]
		public float m_tauntMultiProbability;

		// tauntAchievement
		public AudioClip[] m_achievementClips;
		[Range(0f, 1f)]
		public float m_achievementProbability;

		// tauntAnswer
		public AudioClip[] m_falseClips;
		public AudioClip[] m_successClips;
		/// <summary>
		/// One probability covers both the success and the false arrays.
		/// </summary>
		[Range(0f, 1f)]
		public float m_answerProbability;

		// tauntHard
		public AudioClip[] m_hardDifficultyTaunts;
		[Range(0f, 1f)]
		public float m_hardDifficultyProbability;

		// tauntMiniGames
		public AudioClip[] m_challengeShakeClips;
		public AudioClip[] m_challengeYellClips;
		public AudioClip[] m_challengeTapClips;
		/// <summary>
		/// The shake, yell and tap arrays share this one probability.
		/// </summary>
		[Range(0f, 1f)]
		public float m_miniChallengesProbability;

		// tauntDisconnect
		public AudioClip[] m_disconnectedClips;
		[Range(0f, 1f)]
		public float m_tauntDisconnectProbability;

		// tauntConcede
		public AudioClip[] m_concedeClips;
		[Range(0f, 1f)]
		public float m_tauntConcedeProbability;

		// tauntStart
		public AudioClip[] m_startClips;
		[Range(0f, 1f)]
		public float m_tauntStartProbability;

		// soundDesign
		public AudioClip m_clicClip;
		public AudioClip m_321Clip;

		//=============================================================================
		// Private - Vars.
		//=============================================================================

		// Sources
		private AudioSource m_meuh;
		/// <summary>
		/// These fields are filled by position from the object's AudioSource list in
		/// VGetReferences, so the order of the components on the object decides which source is
		/// which.
		/// </summary>
		private AudioSource m_jingle;
		private AudioSource m_question;
		private AudioSource m_taunt;
		private AudioSource m_soundDesign;
		private AudioSource m_peplum;

		/// <summary>
		/// Every taunt clip from views, popups and this component, built in VStart and read by
		/// RandomATaunt. Duplicates are kept, so a clip listed twice is twice as likely to be
		/// picked.
		/// </summary>
		private List<AudioClip> m_tauntsIndex;

		// Fade in/out
		private bool m_fadingOut;

		/// <summary>
		/// True from the start of a question track until VUpdate sees the source stopped. It makes
		/// SongEnded fire once per track.
		/// </summary>
		private bool m_questionPlaying;

		// MEUH
		private DeviceOrientation m_lastOrientation;

		//=============================================================================
		// Public - Events
		//=============================================================================

		public event ActionPerformedHandler SongEnded;

		//=============================================================================
		// Public - Methods.
		//=============================================================================

		/// <summary>
		/// Awake this instance.
		/// </summary>
		internal void Awake()
		{
			instance = this;

			// Only objects active at this moment are found, so UI items created or enabled later
			// get no click sound from this loop.
			tk2dUIItem[] items = FindObjectsOfType<tk2dUIItem>();
			foreach(tk2dUIItem item in items)
			{
				SubscribeToUIItem(item);
			}
		}	

		/// <summary>
		/// Eventual initialisation on Awake
		/// </summary>
		internal override void VAwake()
		{
			base.VAwake();

			// Subscribe to ViewActions and Popup Actions.

			GVViewsManager.instance.ViewChanged += OnViewChanged;
			GVPopupsManager.instance.PopupChanged += OnPopupChanged;

			// Each transform path below must exist under this object, because Find returns null
			// for a missing child and reading .gameObject then throws.
			GVViewMore viewMore = GameObjectUtils.GetComponent<GVViewMore>(transform.Find("Views/Menu/MORE").gameObject);
			viewMore.DisconnectedAction += OnDisconnectAction;

			GVViewMenuLoggedIn viewMenuLoggedIn = GameObjectUtils.GetComponent<GVViewMenuLoggedIn>(transform.Find("Views/Menu/MENU_LOGGED_IN").gameObject);
			// These handlers ignore their arguments and only play the click sound.
			viewMenuLoggedIn.EnterChallengeAction += (challenge) => {	PlaySoundDesign(SOUNDDESIGN_CLICK); };
			viewMenuLoggedIn.PokeAction += (challenge) => {	PlaySoundDesign(SOUNDDESIGN_CLICK); };
			viewMenuLoggedIn.LoadMoreAction += delegate() { PlaySoundDesign(SOUNDDESIGN_CLICK); };

			GVViewFriendSelection viewFriendSelection = GameObjectUtils.GetComponent<GVViewFriendSelection>(transform.Find("Views/Challenge/CHALLENGE_FRIEND_SELECTION").gameObject);
			viewFriendSelection.AddFriendAction += (long id) => { PlaySoundDesign(SOUNDDESIGN_CLICK); };
			viewFriendSelection.FriendRemovedAction += (long friendId) => { PlaySoundDesign(SOUNDDESIGN_CLICK); };
			viewFriendSelection.FriendSelectedAction += (long friendId) => { PlaySoundDesign(SOUNDDESIGN_CLICK); };

			GVViewPlaylistPack viewPlaylistPack = GameObjectUtils.GetComponent<GVViewPlaylistPack>(transform.Find("Views/Menu/PLAYLIST_PACK").gameObject);
			viewPlaylistPack.PlaylistInfoAction += (string code) => { PlaySoundDesign(SOUNDDESIGN_CLICK); };
			viewPlaylistPack.PlaylistInstallAction += (string code) => { PlaySoundDesign(SOUNDDESIGN_CLICK); };
			viewPlaylistPack.PlaylistUninstallAction += (string code) => { PlaySoundDesign(SOUNDDESIGN_CLICK); };

			GVViewPlaylistSelection viewPlaylistSelection = GameObjectUtils.GetComponent<GVViewPlaylistSelection>(transform.Find("Views/Challenge/CHALLENGE_PLAYLIST_SELECTION").gameObject);

			viewPlaylistSelection.PlaylistSelectedAction += (string code) => { PlaySoundDesign(SOUNDDESIGN_CLICK); };
			m_questionPlaying = false;	
			// The gyroscope is switched on because CheckMeuh reads Input.gyro.attitude every frame
			// while the meuh clip plays.
			if (SystemInfo.supportsGyroscope) 
			{
				Input.gyro.enabled = true;
			}
		}

		/// <summary>
		/// Gets the references.
		/// </summary>
		protected override void VGetReferences()
		{
			// Index order is 0 jingle, 1 question, 2 taunt, 3 sound design, 4 peplum and 5 meuh,
			// so the object needs at least six AudioSource components.
			m_jingle = GameObjectUtils.GetComponents<AudioSource> (gameObject)[0];
			m_question = GameObjectUtils.GetComponents<AudioSource> (gameObject)[1];
			m_taunt = GameObjectUtils.GetComponents<AudioSource> (gameObject)[2];
			m_soundDesign = GameObjectUtils.GetComponents<AudioSource> (gameObject) [3];
			m_peplum = GameObjectUtils.GetComponents<AudioSource> (gameObject) [4];
			m_meuh = GameObjectUtils.GetComponents<AudioSource> (gameObject) [5];
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		internal override void VStart()
		{
			GVPopupEasterEggsSound easterEggSoundPopup = GVPopupsManager.instance.GetPopup(Popups.EASTEREGG_SOUNDS) as GVPopupEasterEggsSound;
			// The easter-egg play action draws from the whole taunt index rather than from one
			// category.
			easterEggSoundPopup.PlayAction += delegate(object sender, System.EventArgs e) {
				RandomATaunt();
			};
			// Only views and popups active at this point add their taunt arrays to the index.
			BuildTauntsIndex();
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		internal override void VUpdate()
		{
			base.VUpdate();

			// Manage fade out
			if (m_fadingOut)
			{
				// The volume drops by deltaTime divided by 0.25, so at a deltaTime of 0.0167 it
				// falls by about 0.067 per frame.
				m_question.volume -= Time.deltaTime * VOLUME_MAX / VOLUME_FADEOUT_TIME;
				
				// When the volume reaches zero, the fade ends and the source is stopped. The check
				// below then finds the source not playing in this same frame and raises SongEnded.
				if (m_question.volume <= 0)
				{
					OnFadeEnded();
				}
			}

			// This catches both a clip that played to its end and a stop after a fade-out.
			if(m_questionPlaying && !m_question.isPlaying)
			{
				OnSongEnded();
			}

			// MEUH
			CheckMeuh();
		}

		/// <summary>
		/// Plays the song.
		/// </summary>
		/// <param name='question'>
		/// Question.
		/// </param>
		public void PlaySong(Question question)
		{
			// Cancels any fade in progress so the new track is not faded down as it starts.
			m_fadingOut = false;

			PlayTrackClip(question.m_clip);
		}

		private void PlayTrackClip(AudioClip clip)
		{
			// A null clip leaves the current track playing at its current volume.
			if (clip != null)
			{
				m_question.clip = clip;
				// The volume is reset to full because an earlier fade-out may have brought it down
				// to zero.
				m_question.volume = VOLUME_MAX;
				m_question.Play ();
				m_questionPlaying = true;
			}
		}

		public void Stop()
		{
			// This only starts the fade. VUpdate lowers the volume and stops the source when it
			// reaches zero.
			m_fadingOut = true;
		}

		/// <summary>
		/// Plays the jingle.
		/// </summary>
		public void PlayJingle()
		{
			m_jingle.Play();
		}

		public void PlayTaunt(int tauntKey)
		{
			switch(tauntKey) 
			{
				case TAUNT_SOLO:
					PlayTaunt(m_soloClips, m_tauntSoloProbability);
					break;
				case TAUNT_MULTI:
					PlayTaunt(m_multiClips, m_tauntMultiProbability);
					break;
				case TAUNT_CONCEDE:
					PlayTaunt(m_concedeClips, m_tauntConcedeProbability);
					break;
				case TAUNT_START:
					PlayTaunt(m_startClips, m_tauntStartProbability);
					break;
				case TAUNT_HARD:
					PlayTaunt(m_hardDifficultyTaunts, m_hardDifficultyProbability);
					break;
				case TAUNT_YELL:
					PlayTaunt(m_challengeYellClips, m_miniChallengesProbability);
					break;
				case TAUNT_SHAKE:
					PlayTaunt(m_challengeShakeClips, m_miniChallengesProbability);
					break;
				case TAUNT_TAP:
					PlayTaunt(m_challengeTapClips, m_miniChallengesProbability);
					break;
				case TAUNT_ACHIEVEMENT:
					PlayTaunt(m_achievementClips, m_achievementProbability);
					break;
			}
		}

		/// <summary>
		/// Plays the answer taunt.
		/// </summary>
		/// <param name='success'>
		/// Success.
		/// </param>
		public void PlayAnswerTaunt(bool success)
		{
			// The success flag is captured now, but the probability roll and the clip pick happen
			// when the 0.2 s delay ends.
			TimerUtil.instance.CreateDelay(0.2f, delegate {
				PlayTaunt(success ? m_successClips : m_falseClips, m_answerProbability);
			});
		}

		public void PlayPeplum()
		{
			m_peplum.Play();
		}

		public void PlaySoundDesign(int soundDesignKey)
		{
			// An unknown key leaves the previous clip on the source, so the last sound design
			// plays again.
			switch(soundDesignKey) {
				case SOUNDDESIGN_CLICK:
					m_soundDesign.clip = m_clicClip;
					break;
				case SOUNDDESIGN_321Bing:
					m_soundDesign.clip = m_321Clip;
					break;
			}
			
			// Play restarts the shared source and cuts off any click still sounding.
			m_soundDesign.Play();
		}

		//=============================================================================
		// Private - Methods.
		//=============================================================================

		private void CheckMeuh()
		{
			// m_lastOrientation makes this fire only on the frame the device turns into
			// LandscapeLeft, not on every frame it stays there, and never while the meuh clip is
			// already playing.
			if (	Input.deviceOrientation == DeviceOrientation.LandscapeLeft &&
	            	!m_meuh.isPlaying &&
			     	m_lastOrientation != DeviceOrientation.LandscapeLeft) 
			{

				// The leaderboard is the only view that starts the meuh clip.
				switch (GVViewsManager.instance.CurrentViewKey)
				{
					case View.LEADERBOARD:
					m_meuh.Play();
					break;
				}
			}

			// Assume that diff between device and sensor value is 90 degrees
			if (m_meuh.isPlaying)
			{
				// Euler z runs from 0 to 360, and anything above 180 is clamped to 180. r is the
				// distance from 90 degrees, from 0 to 90.
				float z = Mathf.Clamp(Input.gyro.attitude.eulerAngles.z, 0f, 180f);
		 		float r = Mathf.Abs(z - 90f);
				// r is rounded to the nearest 5 degrees, and Math.Round sends halves to the even
				// number, so r 12.5 gives 10. Example: z 137 gives r 47, 9.4 rounds to 9, p is 45,
				// and the pitch is 1 - 0.1 * 0.5 = 0.95. The pitch always stays between 0.9 and 1.
				double p = (System.Math.Round((r / 5.0f)) * 5.0);
				m_meuh.pitch = (float)(1f - 0.1f * (p / 90.0f));
			}

			// Recorded every frame so the LandscapeLeft check above reacts only to a change of
			// orientation.
			m_lastOrientation = Input.deviceOrientation;
		}

		/// <summary>
		/// Builds an index of all taunts.
		/// </summary>
		private void BuildTauntsIndex()
		{
			// The list is rebuilt from scratch on every call.
			m_tauntsIndex = new List<AudioClip> ();

			GVView[] views = FindObjectsOfType<GVView>();
			foreach(GVView view in views)
			{
				m_tauntsIndex.AddRange(view.m_taunts);
			}
			{
				GVPopup[] popups = FindObjectsOfType<GVPopup>();
				foreach(GVPopup popup in popups)
				{
					m_tauntsIndex.AddRange(popup.m_taunts);
				}


				m_tauntsIndex.AddRange(m_achievementClips);
				// The countdown sound-design clip is also indexed as a taunt, so the easter egg
				// can pick it.
				m_tauntsIndex.Add(m_321Clip);
				m_tauntsIndex.AddRange(m_challengeShakeClips);
				m_tauntsIndex.AddRange(m_challengeTapClips);
				m_tauntsIndex.AddRange(m_challengeYellClips);
				m_tauntsIndex.AddRange(m_concedeClips);
				m_tauntsIndex.AddRange(m_disconnectedClips);
				m_tauntsIndex.AddRange(m_falseClips);
				m_tauntsIndex.AddRange(m_jingleClips);
				m_tauntsIndex.AddRange(m_multiClips);
				m_tauntsIndex.AddRange(m_soloClips);
				m_tauntsIndex.AddRange(m_startClips);
				m_tauntsIndex.AddRange(m_successClips);
			}
		}

		/// <summary>
		/// Random a taunt in index abd plays it.
		/// </summary>
		private void RandomATaunt()
		{
			// Integer Random.Range leaves out its upper bound, so the index always lies inside the
			// list. The list must hold at least one clip.
			int index = Random.Range(0, m_tauntsIndex.Count);
			PlayTaunt(m_tauntsIndex[index]);
		}

		/// <summary>
		/// Plays the taunt.
		/// </summary>
		/// <param name='taunts'>
		/// an array of AudioClip to play
		/// </param>
		/// <param name='probability'>
		/// Taunt's class probability to be played.
		/// </param>
		private void PlayTaunt(AudioClip[] taunts, float probability)
		{
			// An empty array returns before the roll, so no random number is drawn.
			if (taunts.Length.Equals(0)) {
				return;
			}

			// Float Random.Range includes both ends, so a probability of 1 always passes.
			if (Random.Range(0.0f, 1.0f) <= probability)
			{
				AudioClip taunt = taunts[Random.Range(0, taunts.Length)];
				PlayTaunt(taunt);
			}
		}

		/// <summary>
		/// Plays the taunt.
		/// </summary>
		/// <param name='taunt'>
		/// Taunt.
		/// </param>
		private void PlayTaunt(AudioClip taunt)
		{
			// Setting a new clip and calling Play on the one taunt source cuts off any taunt still
			// playing.
			m_taunt.clip = taunt;
			m_taunt.Play();
		}

		/// <summary>
		/// Subscribe to UI click selector.
		/// </summary>
		/// <param name='item'>
		/// Item.
		/// </param>
		private void SubscribeToUIItem(tk2dUIItem item)
		{
			// Items that carry a scrollable area get no click sound.
			tk2dUIScrollableArea area = item.GetComponent<tk2dUIScrollableArea>();
			if (area != null) {
				return;
			}

			item.OnClick += delegate() {PlaySoundDesign(SOUNDDESIGN_CLICK);};
		}

		/// <summary>
		/// Calls SongEnded Event
		/// </summary>
		private void OnSongEnded()
		{
			// The flag is cleared before the event is raised. That way a handler that starts a new
			// track through PlaySong sets it to true again, and nothing resets it afterwards.
			m_questionPlaying = false;

			if (SongEnded != null)
			{
				SongEnded();
			}
		}

		/// <summary>
		/// Plays a disconnect taunt.
		/// </summary>
		private void OnDisconnectAction() 
		{
			PlayTaunt(m_disconnectedClips, m_tauntDisconnectProbability);
		}

		private void OnViewChanged(string key)
		{
			// Plays the new view's own taunt set with that view's probability.
			GVView view = GVViewsManager.instance.GetView(key);
			PlayTaunt(view.m_taunts, view.m_probability);
		}

		private void OnPopupChanged(string key)
		{
			GVPopup popup = GVPopupsManager.instance.GetPopup(key);
			PlayTaunt(popup.m_taunts, popup.m_probability);
		}

		private void OnFadeEnded()
		{
			// Clearing the flag stops VUpdate from lowering the volume further. m_questionPlaying
			// stays true, so the stopped source still triggers SongEnded.
			m_fadingOut = false;

			m_question.Stop();
		}
	}
}
