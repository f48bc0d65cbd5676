using System.Net;
using JaldaVex.Services;

namespace JaldaVex.Droid.Services
{
	class GetIpAndroid : IgetIpAddress
	{
		public string GetIp()
		{
			IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
			if (ips != null && ips.Length > 0 && ips[0] != null)
			{
				return ips[0].ToString();
			}
			else
			{
				return null;
			}
		}
	}
}
