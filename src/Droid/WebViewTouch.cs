/*
 * A WebView that feeds every touch event to a GestureDetector before the normal WebView handling.
 * It turns mostly vertical flings into PageFlingDown or PageFlingUp, and double taps into
 * PageDoubleTap.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Webkit;

namespace driverApp
{
	public class WebViewTouch : WebView
	{
		public event EventHandler PageFlingDown;
		public event EventHandler PageFlingUp;
		public event EventHandler PageDoubleTap;

		private GestureDetector _detector;

		public WebViewTouch ( Context context ) : base ( context )
		{
			_detector = new GestureDetector ( new GestureListener ( this ) );
		}

		public override bool OnTouchEvent ( MotionEvent e )
		{
			_detector.OnTouchEvent ( e );
			// The detector's result is ignored, so the base WebView still receives every touch.
			return base.OnTouchEvent ( e );
		}

		private void Raise ( EventHandler handler )
		{
			if (handler != null)
				handler ( this, EventArgs.Empty );
		}

		private class GestureListener : GestureDetector.SimpleOnGestureListener
		{
			private WebViewTouch _view;

			public GestureListener ( WebViewTouch view )
			{
				_view = view;
			}

			public override bool OnFling ( MotionEvent e1, MotionEvent e2, float velocityX, float velocityY )
			{
				// A fling counts only when its vertical speed is at least its horizontal one. For
				// example, velocityX 300 with velocityY -800 passes the check, and the negative
				// (upward) velocityY raises PageFlingUp.
				if (Math.Abs ( velocityY ) < Math.Abs ( velocityX ))
					return false;

				if (velocityY > 0)
					_view.Raise ( _view.PageFlingDown );
				else
					_view.Raise ( _view.PageFlingUp );
				return true;
			}

			public override bool OnDoubleTap ( MotionEvent e )
			{
				_view.Raise ( _view.PageDoubleTap );
				return true;
			}
		}
	}
}
