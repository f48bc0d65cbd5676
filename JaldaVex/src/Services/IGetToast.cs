namespace JaldaVex.Services
{
	/// <summary>
	/// Abstraction that shows a titled toast, long or short.
	/// </summary>
	public interface IGetToast
	{
		void GetToast(string message, string title, bool delayLong);
	}
}
