/*
 * Terms panel: two actions open fixed web pages through Application.OpenURL, and back returns to
 * the previously shown view.
 */
using UnityEngine;

namespace Quiz.GameView.Views
{
	// Game View Script
	// Description : Conditions panel
	public class GVViewConditions : GVView 
	{
		#region ACTION methods
		private void ACT_Back()
		{
			GVViewsManager.instance.Back();
		}

		private void ACT_GC()
		{
			Application.OpenURL("http://www.broadcaster.example/conditions-generales");
		}

		private void ACT_TC()
		{
			Application.OpenURL("http://www.broadcaster.example/charte-de-confiance");
		}

		#endregion
	}
}
