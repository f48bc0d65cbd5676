// Stand-in for Plugin.Share: a share is one line on the console.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
	public class ShareMessage
	{
		public string Text { get; set; }
	}

	public interface IShare
	{
		Task<bool> Share(ShareMessage message);
	}
}

namespace Plugin.Share
{
	public static class CrossShare
	{
		public static bool IsSupported => true;

		public static IShare Current { get; } = new ConsoleShare();

		class ConsoleShare : IShare
		{
			public Task<bool> Share(ShareMessage message)
			{
				Console.WriteLine("[condivisione] " + message.Text);
				return Task.FromResult(true);
			}
		}
	}
}
