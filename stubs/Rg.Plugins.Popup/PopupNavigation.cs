// Stand-in for Rg.Plugins.Popup: the popup stack and the INavigation extensions that push and pop on it.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
	public class PopupNavigation
	{
		public static PopupNavigation Instance { get; } = new PopupNavigation();

		readonly List<PopupPage> stack = new List<PopupPage>();

		// A copy, top last, so the host can read it while the app pushes and pops.
		public IReadOnlyList<PopupPage> PopupStack
		{
			get { lock (stack) return stack.ToArray(); }
		}

		public Task PushAsync(PopupPage page, bool animate = true)
		{
			lock (stack) stack.Add(page);
			// Parented to the app's page, so the popup's own Navigation reaches the app's modal stack.
			page.Parent = Application.Current?.MainPage;
			page.SendAppearing();
			return Task.CompletedTask;
		}

		// Pop and PopAll on an empty stack complete quietly: the app pops again after a popup has
		// already been closed (e.g. PopAll after a Pop, or after MainPage was replaced).
		public Task PopAsync(bool animate = true)
		{
			PopupPage page = null;
			lock (stack)
			{
				if (stack.Count > 0)
				{
					page = stack[stack.Count - 1];
					stack.RemoveAt(stack.Count - 1);
				}
			}
			page?.SendDisappearing();
			return Task.CompletedTask;
		}

		public async Task PopAllAsync(bool animate = true)
		{
			while (PopupStack.Count > 0)
				await PopAsync(animate);
		}
	}
}

namespace Rg.Plugins.Popup.Extensions
{
	public static class NavigationExtension
	{
		public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
		{
			return PopupNavigation.Instance.PushAsync(page, animate);
		}

		public static Task PopPopupAsync(this INavigation sender, bool animate = true)
		{
			return PopupNavigation.Instance.PopAsync(animate);
		}

		public static Task PopAllPopupAsync(this INavigation sender, bool animate = true)
		{
			return PopupNavigation.Instance.PopAllAsync(animate);
		}
	}
}
