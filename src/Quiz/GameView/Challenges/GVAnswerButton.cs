using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Challenges
{
	/// <summary>
	/// Answer button.
	/// </summary>
	public class GVAnswerButton: GameBehaviour
	{
		//=============================================================================
		// Constantes.
		//=============================================================================
		
		private const string DEFAULT_STATE = "control-answer" ;
		private const string ANSWER_CORRECT_SELECTED = "control-answer-correct";
		private const string ANSWER_CORRECT_SHOW = "control-answer-show";
		private const string ANSWER_WRONG_SELECTED = "control-answer-wrong";
		
		//=============================================================================
		// Public - Vars.
		//=============================================================================
		
		/// <summary>
		/// The index.
		/// </summary>
		public int m_optionIndex;

		//=============================================================================
		// Private - Vars.
		//=============================================================================
		
		private tk2dTextMesh m_text;
		private tk2dSprite m_background;
		
		//=============================================================================
		// Public - Methods.
		//=============================================================================
		
		/// <summary>
		/// Occurs when the option is selected.
		/// </summary>
		public event OptionActionHandler OptionAction;
		
		/// <summary>
		/// Text This instance.
		/// </summary>
		public Color Color
		{
			// Write-only; it sets only the label color, not the background.
			set 
			{
				m_text.color = value;
			}
		}
		
		//=============================================================================
		// Private - Methods.
		//=============================================================================

		/// <summary>
		/// Gets the references.
		/// </summary>
		protected override void VGetReferences()
		{
			m_text = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Label").gameObject);
			m_background = GameObjectUtils.GetComponent<tk2dSprite>(gameObject);
		}
		
		/// <summary>
		/// Setups the buttons labels.
		/// </summary>
		/// <param name='option'>
		/// Option.
		/// </param>
		public void SetOption(string option)
		{
			m_text.text = option;
			// Resets the background so a state revealed for the previous question does not carry
			// over.
			m_background.SetSprite(DEFAULT_STATE);
		}
		
		/// <summary>
		/// Reveals the state.
		/// </summary>
		/// <param name='success'>
		/// Success.
		/// </param>
		/// <param name='selected'>
		/// Selected.
		/// </param>
		public void RevealState(bool success, bool selected)
		{
			// Every non-correct button gets the wrong sprite, whether it was selected or not.
			if (success && selected)
			{
				m_background.SetSprite(ANSWER_CORRECT_SELECTED);
			}
			else 
			{
				if (success)
				{
					m_background.SetSprite(ANSWER_CORRECT_SHOW);
				} 
				else 
				{
					m_background.SetSprite(ANSWER_WRONG_SELECTED);
				}
			}
		}
		
		/// <summary>
		/// Option this instance.
		/// </summary>
		private void ACT_SelectOption() 
		{
			// Reports m_optionIndex, which is set per button in the inspector, not the label text.
			OnOptionAction(m_optionIndex);
		}
		
		/// <summary>
		/// Raises the option action.
		/// </summary>
		/// <param name='index'>
		/// Index.
		/// </param>
		private void OnOptionAction(int index) 
		{
			if (OptionAction != null)
			{
				OptionAction(index);
			}
		}
	}
}
