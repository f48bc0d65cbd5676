/*
 * Resolves the device's own host name through DNS and returns the first address as text, or null
 * when none is found.
 */
using System.Net;
using JaldaVex.Services;

[assembly: Xamarin.Forms.Dependency(typeof(JaldaVex.Droid.Services.GetIpAndroid))]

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
