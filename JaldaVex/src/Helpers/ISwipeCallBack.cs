/*
 * Callback contract with one handler per swipe direction, each receiving the swiped view.
 */
using Xamarin.Forms;

namespace JaldaVex.Helpers
{
	public interface ISwipeCallBack
	{
		void onLeftSwipe(View view);

		void onRightSwipe(View view);

		void onTopSwipe(View view);

		void onBottomSwipe(View view);
	}
}
