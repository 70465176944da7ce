namespace Quiz.GameLogic.States
{
	/// <summary>
	/// State.
	/// </summary>
	public class State
	{
		/// <summary>
		/// The void state
		/// </summary>
		public const int VOID = 0;

		/// <summary>
		/// The initialized state
		/// </summary>
		public const int INITIALIZED = 1;

		/// <summary>
		/// The friend selected state
		/// </summary>
		public const int FRIEND_SELECTED = 2;

		/// <summary>
		/// The ready state
		/// </summary>
		public const int READY = 3;

		/// <summary>
		/// The in game state
		/// </summary>
		public const int INGAME = 4;

		/// <summary>
		/// The ended state
		/// </summary>
		public const int ENDED = 5;
	}
}
