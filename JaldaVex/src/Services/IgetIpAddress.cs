namespace JaldaVex.Services
{
	/// <summary>
	/// Abstraction that returns an IP address as a string.
	/// </summary>
	public interface IgetIpAddress
	{
		string GetIp();
	}
}
