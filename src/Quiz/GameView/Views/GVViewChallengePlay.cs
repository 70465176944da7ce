/*
 * Drives the question screen of a challenge. Assigning CurrentQuestion resets timers and
 * animation, shuffles the four options onto two button sets (single and double-column), and loads
 * the question's video. It keeps the shuffled order so button indices can be turned back into
 * answer strings. Callers run VShow, StartCooldown and StartPlay, then assign a question for each
 * turn. A button press raises QuestionAnswered with the chosen string, and DisplayAnswer then
 * reveals the correct answer, the player's wrong pick, and, in multiplayer, the opponent's pick
 * with a short tween. Theme and challenge events recolour the text and set the opponent's name.
 */
namespace Quiz.GameView.Views
{
    using Lib.Utils.Timer;
    using SOLLETRO.Tween;
    using SOLLETRO.Utils;
    using Quiz.GameView.Challenges;
    using Quiz.GameView.States;
    using Quiz.GameView.Themes;
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class GVViewChallengePlay : GVView
    {
        public event QuestionAnsweredHandler QuestionAnswered;

        public const float ANIM_TIME = 3.15f;
        public const float MOVIE_DELAY = 4f;
        public const string KEY_CD_START = "Countdown Start";
        public const string KEY_QUESTIONS_START = "Questions start";
        public const string KEY_ANSWER_SWITCH = "Answer switch";
        public const string KEY_ANSWER_CORRECT = "Correct answer";

        private Question m_currentQuestion;
        private tk2dTextMeshLocalized m_questionType;
        private string[] m_shuffledOptions;
        private GVAnswerButton[] m_answers;
        private GVAnswerButton[] m_doubleColsAnswers;
        private Transform m_opponentAnswer;
        private tk2dTextMesh m_opponentName;
        private MediaPlayerCtrl m_video;
        private Tweenable m_tweenable;
        private GVRoundLifeBar m_lifeBar;
        private Animator m_correctAnswerFX;
        private bool m_videoDelayPassed;
        /// <summary>
        /// Handle of the pending MOVIE_DELAY timer, kept so the next question can cancel it.
        /// </summary>
        private Delay m_movieDelay;

        public delegate void QuestionAnsweredHandler(string answer);

        public Question CurrentQuestion
        {
            get
            {
                return this.m_currentQuestion;
            }
            set
            {
                // Cancels the previous question's delay so it cannot set m_videoDelayPassed for
                // this new question.
                if(this.m_movieDelay != null)
                {
                    TimerUtil.instance.RemoveDelay(this.m_movieDelay);
                }

                this.m_videoDelayPassed = false;
                this.m_movieDelay = TimerUtil.instance.CreateDelay(MOVIE_DELAY, delegate
                {
                    this.m_videoDelayPassed = true;
                });

                m_animator.ResetTrigger("Answer click");

                // Parks the opponent marker at the same point the ShowOpponentAnswer tween starts
                // from.
                this.m_opponentAnswer.localPosition = new Vector3(5.6f, 0, 0);

                // Builds the localization key from the lowercased type. A type of "Text" gives
                // "question.text", or "question.text.movie" when the challenge playlist uses
                // Theme.G. This reads GVStatesManager.instance.CurrentChallenge, so a challenge
                // must be set first.
                string questionType = "question." + value.m_type.ToLower();

                if(GVStatesManager.instance.CurrentChallenge.m_playlist.m_theme == Theme.G) 
                {
                    questionType += ".movie";
                }

                this.m_questionType.LocalizedKey = questionType;

                // The correct answer and the three other options go into one array before
                // shuffling. Both button sets then get the same order, so index i means
                // m_shuffledOptions[i] in either layout.
                string[] shuffledOptions = new string[]{value.m_answer, value.m_option1, value.m_option2, value.m_option3};
                MathsUtils.ShuffleArray<string>(ref shuffledOptions);

                this.m_answers[0].SetOption(shuffledOptions[0]);
                this.m_answers[1].SetOption(shuffledOptions[1]);
                this.m_answers[2].SetOption(shuffledOptions[2]);
                this.m_answers[3].SetOption(shuffledOptions[3]);

                this.m_doubleColsAnswers[0].SetOption(shuffledOptions[0]);
                this.m_doubleColsAnswers[1].SetOption(shuffledOptions[1]);
                this.m_doubleColsAnswers[2].SetOption(shuffledOptions[2]);
                this.m_doubleColsAnswers[3].SetOption(shuffledOptions[3]);

                // Actual video playback
                this.m_video.UnLoad();
                if(value.m_track != null){
                    string trackpath = value.m_track.m_videoPath;
                    if (trackpath != null) {
                        this.m_video.Load ("file://" + trackpath);
                        this.m_video.Play ();   
                    }
                }

                this.m_lifeBar.CurrentQuestion = value;

                this.m_currentQuestion = value;
                // Stored together with the question; OnQuestionAnswered and DisplayAnswer both map
                // button indices through this array.
                this.m_shuffledOptions = shuffledOptions;

                this.m_animator.SetTrigger(KEY_ANSWER_SWITCH);
            }
        }

        internal override void VAwake()
        {
            base.VAwake();
            GVStatesManager.instance.CurrentChallengeChanged += this.OnCurrentChallengeChanged;
            GVThemeManager.instance.ThemeChanged += this.OnThemeChanged;
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();
            this.m_questionType = base.transform.Find("Layout/Content/Question").gameObject.GetComponent<tk2dTextMeshLocalized>();
            this.m_answers = new GVAnswerButton[4];
            this.m_doubleColsAnswers = new GVAnswerButton[4];

            for (int i = 0; i < this.m_answers.Length; i++)
            {
                this.m_answers[i] = base.transform.Find("Layout/Content/Answers/Button Option " + (i + 1) + " container/Background").gameObject.GetComponent<GVAnswerButton>();
                this.m_answers[i].OptionAction += this.OnQuestionAnswered;
                this.m_doubleColsAnswers[i] = base.transform.Find("Layout/Content/Answers/Button Option " + (i + 1) + " container - bof/Background").gameObject.GetComponent<GVAnswerButton>();
                this.m_doubleColsAnswers[i].OptionAction += this.OnQuestionAnswered;
            }

            this.m_opponentAnswer = base.transform.Find("Layout/Content/Answers/Opponent answer");
            this.m_opponentName = this.m_opponentAnswer.Find("Name").gameObject.GetComponent<tk2dTextMesh>();
            this.m_lifeBar = base.transform.Find("Layout/Content/Round overview").gameObject.GetComponent<GVRoundLifeBar>();
            this.m_tweenable = GameObjectUtils.FindObjectOfType<Tweenable>();

            this.m_correctAnswerFX = base.transform.Find("Layout/Content/Answers/Correct Answer FX").gameObject.GetComponent<Animator>();
            this.m_video = base.transform.Find("Layout/Content/BOF OL/VideoManager").gameObject.GetComponent<MediaPlayerCtrl>();
        }

        public override void VShow()
        {
            // Theme.G selects the double-column layout, for both the animator and the life bar.
            bool isDuo = GVStatesManager.instance.CurrentChallenge.m_playlist.m_theme == Theme.G;

            this.m_animator.SetBool("Double columns", isDuo);
            this.m_animator.SetBool("Delayed", true);

            this.m_lifeBar.DoubleColsLayout = isDuo;

            base.VShow();

            // The life bar is reset after base.VShow, once the view is being shown.
            this.m_lifeBar.Reset();

            this.m_animator.SetTrigger(KEY_CD_START);
        }

        /// <summary>
        /// Hides the opponent marker, then calls callback after ANIM_TIME (3.15 s). A null callback
        /// is allowed. The delay handle is not kept, so it cannot be cancelled here.
        /// </summary>
        public void StartCooldown(ActionPerformedHandler callback)
        {
            m_opponentAnswer.gameObject.SetActive(false);

            TimerUtil.instance.CreateDelay(ANIM_TIME, delegate
            {
                if(callback != null)
                {
                    callback.Invoke();
                }
            });
        }

        public void StartPlay()
        {
            this.m_animator.SetTrigger(KEY_QUESTIONS_START);
        }

        /// <summary>
        /// If the answer comes before the 4 s movie delay has passed, "Answer click" is triggered
        /// once and the flag is set so a second call does not repeat it. The life bar gets the
        /// challenge type for a mini challenge, and otherwise the success or failed type. Mini
        /// challenges stop there, with no option reveal.
        /// </summary>
        public void DisplayAnswer(bool miniChallenge, bool success, int score, string givenAnswer, string trueAnswer)
        {
            m_animator.SetTrigger("Force leave");

            if (!m_videoDelayPassed) {
                this.m_animator.SetTrigger ("Answer click");
                this.m_videoDelayPassed = true;
            }

            this.m_lifeBar.gameObject.SetActive(true);

            this.m_lifeBar.SetCurrentType(miniChallenge ? GVRoundLifeBar.QUESTION_CHALLENGE : success ? GVRoundLifeBar.QUESTION_SUCCESS : GVRoundLifeBar.QUESTION_FAILED);

            if(miniChallenge) {
                return;
            }

            // The correct answer is looked up by string in the shuffled order. With shuffled [B,
            // A, D, C] and true answer A, index 1 is revealed in both layouts.
            int trueIndex = Array.IndexOf<string>(this.m_shuffledOptions, trueAnswer);

            if(trueIndex != -1) 
            {
                this.m_answers[trueIndex].RevealState(true, success);
                this.m_doubleColsAnswers[trueIndex].RevealState(true, success);
            }

            if (!success)
            {
                // A wrong pick is found the same way. An answer that is not among the options (-1)
                // is simply not marked.
                int givenIndex = Array.IndexOf<string>(this.m_shuffledOptions, givenAnswer);
                if(givenIndex != -1)
                {
                    this.m_answers[givenIndex].RevealState(false, true);
                    this.m_doubleColsAnswers[givenIndex].RevealState(false, true);
                }
            }
            else
            {
                this.m_correctAnswerFX.SetTrigger(KEY_ANSWER_CORRECT);
                // The effect is moved onto the single-column button container of the correct
                // option.
                this.m_correctAnswerFX.transform.localPosition = this.m_answers[trueIndex].transform.parent.localPosition;
            }

            if (GVStatesManager.instance.CurrentChallenge.IsMultiPlayer())
            {
                ShowOpponentAnswer();
            }
        }

        /// <summary>
        /// Does nothing when the opponent's answer is not one of the options. When the opponent has
        /// answered, the marker tweens over 0.25 s from (5.6, 0) at scale 2 to the chosen button's
        /// container offset by (+1, +0.3) at scale 1. For a container at (-1, 2) the end is (0,
        /// 2.3), and halfway the marker sits at (2.8, 1.15) with scale 1.5. Otherwise the marker is
        /// hidden.
        /// </summary>
        private void ShowOpponentAnswer()
        {
            var opponentNumber = GVStatesManager.instance.CurrentChallenge.m_opponentNumber;
            var opponentGivenAnswer = m_currentQuestion.GetGivenAnswerOf(opponentNumber);

            
            int index = Array.IndexOf<string>(this.m_shuffledOptions, opponentGivenAnswer);

            if(index.Equals(-1))
            {
                return;
            }

            GVAnswerButton btn;

            float animationTime = 0.25f;

            if (m_currentQuestion.HasBeenAnsweredBy(opponentNumber)) 
            {
                btn = this.m_answers[index];

                this.m_opponentAnswer.gameObject.SetActive(true);

                Vector3 startPosition = new Vector3(5.6f, 0, 0);
                Vector3 endPosition = new Vector3(btn.transform.parent.localPosition.x + 1f, btn.transform.parent.localPosition.y + 0.3f, 0);

                Vector3 startScale = new Vector3(2f, 2f, 2f);
                Vector3 endScale = new Vector3(1f, 1f, 1f);

                // The tween drives value from 0 to 1. Position moves linearly from start to end
                // and scale shrinks from 2 to 1, with the EaseInOutExpo curve shaping value over
                // time.
                m_tweenable.Animate("OpponentAnswer", delegate(float value) {
                    this.m_opponentAnswer.localPosition = startPosition + (value * (endPosition - startPosition));
                    this.m_opponentAnswer.localScale = startScale - (value * (startScale - endScale));
                }, 0f, 1f, animationTime, Tweenable.EaseInOutExpo);
            } 
            else 
            {
                m_opponentAnswer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Colours come from Theme.GetColorOf, using the "question" and "options" keys for the new
        /// theme. The option colour is set on the m_answers set.
        /// </summary>
        private void OnThemeChanged(string theme)
        {
            this.m_questionType.gameObject.GetComponent<tk2dTextMesh>().color = Theme.GetColorOf("question", theme);
            foreach (GVAnswerButton answer in this.m_answers)
            {
                answer.Color = Theme.GetColorOf("options", theme);
            }
        }

        private void OnCurrentChallengeChanged(Challenge challenge)
        {
            if (challenge != null)
            {
                // Only the opponent's login is read here, and a null challenge is ignored.
                m_opponentName.text = challenge.Opponent.m_login;
            }
        }

        /// <summary>
        /// Turns the pressed button's index into the option string from the current shuffle.
        /// Nothing is raised for mini challenges or when no one is subscribed. A question must have
        /// been assigned, since both fields read here come from that setter.
        /// </summary>
        private void OnQuestionAnswered(int index)
        {
            if (this.QuestionAnswered != null && !m_currentQuestion.IsAMiniChallenge())
            {
                this.QuestionAnswered(this.m_shuffledOptions[index]);
            }
        }
    }
}
