/*
 * Shows the time left in a challenge and drives its animation through Animator parameters.
 * StartTimer sets the multi flag before firing the start trigger, so the flag is already in place
 * when the animator reacts to the trigger. Stop fires the answered trigger.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Challenges
{	
	/// <summary>
	/// Timer displayed in the challenge screen
	/// </summary>
	public class GVTimer : GameBehaviour
	{	
		private const float COLOR_TRESHOLD = 5f;
		
		private const string KEY_START = "Question start";
		private const string KEY_END = "Question answered";
		
		private const string KEY_MULTI = "Multi";
		
		private Animator m_animator;
		
		public bool m_isMulti = false;
		
		private tk2dTextMesh m_time;
		private float m_currentTime;
		
		public float CurrentLevel
		{
			get{ return m_currentTime; }
			// The shown text is rounded up, so 4.2 seconds left reads 5 and 0.1 still reads 1.
			set{ m_time.text = Mathf.CeilToInt(value).ToString(); m_currentTime = value; }
		}
		
		protected override void VGetReferences()
		{
			m_time = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Timer/Time").gameObject);
			
			m_animator = GameObjectUtils.GetComponent<Animator>(gameObject);
		}
		
		public void StartTimer()
		{
			m_animator.SetBool(KEY_MULTI, m_isMulti);
			m_animator.SetTrigger(KEY_START);
		}
		
		public void Stop()
		{
			m_animator.SetTrigger(KEY_END);
		}
		
		public void ChangeColor(Color color)
		{
			m_time.color = color;
		}
	}
}
