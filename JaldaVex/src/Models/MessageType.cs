namespace JaldaVex.Models
{
	/// <summary>
	/// The InformationPopup modes that the shake opens: ShakeError is the plain notice (mode 0) and
	/// ShakeRegistration offers starting detection (mode 2).
	/// </summary>
	public static class MessageType
	{
		public const int ShakeError = 0;
		public const int ShakeRegistration = 2;
	}
}
