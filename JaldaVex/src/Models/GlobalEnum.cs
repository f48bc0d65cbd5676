namespace JaldaVex.Models
{
	public static class GlobalEnum
	{
		/// <summary>
		/// ConfirmMessagePopup switch values: None (0) shows the message with no action.
		/// </summary>
		public static class FunctionType
		{
			public const int None = 0;
		}
	}
}
