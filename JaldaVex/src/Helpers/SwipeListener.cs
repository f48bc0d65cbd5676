using System;
using Xamarin.Forms;

namespace JaldaVex.Helpers
{
	/// <summary>
	/// A pan gesture on the view: when the pan completes, the callback hears the direction in
	/// which the finger moved most.
	/// </summary>
	public class SwipeListener : PanGestureRecognizer
	{
		private readonly ISwipeCallBack mISwipeCallback;
		private double translatedX = 0, translatedY = 0;

		public SwipeListener(View view, ISwipeCallBack iSwipeCallBack)
		{
			mISwipeCallback = iSwipeCallBack;
			PanUpdated += OnPanUpdated;
			view.GestureRecognizers.Add(this);
		}

		private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
		{
			View view = (View)sender;
			switch (e.StatusType)
			{
				case GestureStatus.Running:
					translatedX = e.TotalX;
					translatedY = e.TotalY;
					break;
				case GestureStatus.Completed:
					if (Math.Abs(translatedX) > Math.Abs(translatedY))
					{
						if (translatedX < 0)
							mISwipeCallback.onLeftSwipe(view);
						else
							mISwipeCallback.onRightSwipe(view);
					}
					else if (translatedY < 0)
						mISwipeCallback.onTopSwipe(view);
					else if (translatedY > 0)
						mISwipeCallback.onBottomSwipe(view);
					translatedX = translatedY = 0;
					break;
			}
		}
	}
}
