using System;

using Android.Content;
using Android.Webkit;

namespace driverApp
{
	public class WebViewTouch : WebView
	{
		public event EventHandler PageFlingDown;
		public event EventHandler PageFlingUp;
		public event EventHandler PageDoubleTap;

		public WebViewTouch ( Context context ) : base ( context )
		{
		}
	}
}
