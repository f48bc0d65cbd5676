namespace JaldaVex.Resources
{
	/// <summary>
	/// Link states between two users: NONE (0) ends or refuses a link, 1 is a request waiting for
	/// an answer, CONFIRMED (2) is an active link.
	/// </summary>
	public static class ConnectedType
	{
		public const int NONE = 0;
		public const int CONFIRMED = 2;
	}
}
