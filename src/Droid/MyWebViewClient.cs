/*
 * After each page load, jumps the WebView to the top when bTop is set, else to the bottom when
 * bBottom is.
 */
using Android.App;
using Android.Webkit;

namespace driverApp
{
	public class MyWebViewClient : WebViewClient
	{
		public Activity activity;
		public bool bTop = false;
		public bool bBottom = false;

		public override void OnPageFinished ( WebView view, string url )
		{
			base.OnPageFinished ( view, url );

			if (bTop)
			{
				view.PageUp ( true );
			}
			else if (bBottom)
			{
				view.PageDown ( true );
			}
		}
	}
}
