namespace Quiz.GameLogic.States
{
	/// <summary>
	/// Data file. It contains some consts that stores the path and name of
	/// all the information that should be persisted.
	/// </summary>
	public class DataFile
	{
		/// <summary>
		/// The challenges list.
		/// </summary>
		public const string CHALLENGES = "HGuYYwCTA88Un072n1m0E7i6085ufqk3R0e08J46FKa9R";

		/// <summary>
		/// The player p.
		/// </summary>
		public const string PLAYER = "vuF399X563F4228Cme268pw6LO50gx3625N7595s9J36F";

		/// <summary>
		/// The challenges buffer.
		/// </summary>
		public const string CHALLENGES_BUFFER = "484GW444b0447xX5x8663v8ui50lI7S84HL6z2qR7716y";

		/// <summary>
		/// The accounts buffer.
		/// </summary>
		public const string ACCOUNTS_BUFFER = "u3awSb9t4ZIB1yjEDv454x24aT4q9zfGD5uA74217pJ9t";
	}
}
