using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using Lib.Utils.Timer;

namespace Quiz.GameView.Challenges
{	
	/// <summary>
	/// Represents the life bar for a round in challenges.
	/// </summary>
	public class GVRoundLifeBar : GameBehaviour
	{
		public const string QUESTION_NOT_ANSWERED = "questions-overview-next";
		public const string QUESTION_FAILED = "questions-overview-wrong";
		public const string QUESTION_SUCCESS = "questions-overview-correct";
		public const string QUESTION_CURRENT = "questions-overview-current";
		public const string QUESTION_CHALLENGE = "questions-overview-minigame";
		
		/// <summary>
		/// The five pills for each questions
		/// </summary>
		private tk2dSprite[] m_pills;
		
		private const string PARAM_QUESTION = "question";
		private const string PARAM_ANSWER = "answer";
		
		/// <summary>
		/// Animator manageing the change of the pills
		/// </summary>
		private Animator m_animator;
		
		/// <summary>
		/// Set the current question in the bar (ex. setting to 3 means the third question is now shown)
		/// </summary>
		public Question CurrentQuestion
		{
			set
			{
				//set the selected pill to the current status
				m_index = value.m_number -1;
				// Question numbers are 1-based and index the five pills, so any number outside 1
				// to 5 throws an index exception here.
				m_pills[m_index].SetSprite(QUESTION_CURRENT);
				
				tk2dTextMesh text = m_pills[m_index].transform.Find("Number").GetComponent<tk2dTextMesh>();
				text.color = Color.black;
				
				// The animator is driven with the 1-based number, not the pill index.
				m_animator.SetInteger(PARAM_QUESTION, value.m_number);
			}
		}
		
		/// <summary>
		/// Sets the type of result to display (correct or wrong) after the answer
		/// </summary>
		public void SetCurrentType(string type)
		{
			m_animator.SetInteger(PARAM_ANSWER, m_index + 1);
			// The sprite swap waits a short delay, presumably so it lands partway through the
			// answer animation. m_index is read when the delay fires, so changing CurrentQuestion
			// before then redirects the change to the new pill.
			TimerUtil.instance.CreateDelay(0.1666666f, delegate() {
				m_pills[m_index].transform.Find("Number").gameObject.SetActive(false);
				m_pills[m_index].SetSprite(type);
			});
		}
		
		/// <summary>
		/// Should it be displayed in one or two cols
		/// </summary>
		public bool DoubleColsLayout
		{
			set{ m_animator.SetBool("double columns", value); }
		}
		
		internal override void VAwake()
		{
			// The array must exist before base.VAwake, since VGetReferences fills it and sizes its
			// loop from its length.
			m_pills = new tk2dSprite[5];
			
			base.VAwake();
		}
		
		protected override void VGetReferences()
		{
			base.VGetReferences();
			
			m_animator = GameObjectUtils.GetComponent<Animator>(gameObject);			
			
			for ( int i = 0; i < m_pills.Length; i++ )
			{
				m_pills[i] = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Question " + (i+1)).gameObject);
			}
		}
		
		public void Reset()
		{
			// Clears every pill back to not-answered with white, visible numbers, undoing both the
			// current-question colour and the hidden number.
			m_index = 0;
			SetPillsSprites(QUESTION_NOT_ANSWERED);
		}
		
		private void SetPillsSprites(string spriteId)
		{
			foreach(tk2dSprite pill in m_pills)
			{
				tk2dTextMesh text = pill.transform.Find("Number").GetComponent<tk2dTextMesh>();
				text.color = Color.white;
				text.gameObject.SetActive(true);
				pill.SetSprite(spriteId);
			}
		}
		
		/// <summary>
		/// The question nubmer index
		/// </summary>
		private int m_index = 0;
	}
}
