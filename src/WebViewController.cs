/*
 * Displays a web page for a URL given at construction. ViewDidLoad sets up a back button that
 * dismisses the modal presentation, hooks the web view's load events to the on-screen spinner and
 * the status-bar network indicator, and then starts the request.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	[Register("WebViewController")]
	public class WebViewController : UIViewController
	{
		private NSUrl Url;//地址
		public WebViewController (NSUrl url) : base ("WebViewController", null)
		{
			Url = url;
		}

		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();
		}
		
		#region View lifecycle
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			
			UIButton btnNavBack = new UIButton(new System.Drawing.RectangleF(0,0,50,29));
			btnNavBack.SetBackgroundImage(UIImage.FromBundle("Images/back_nav"), UIControlState.Normal);
			btnNavBack.TouchUpInside += delegate(object c,EventArgs e) {
				// Back dismisses a modal presentation rather than popping a navigation stack.
				this.NavigationController.DismissModalViewControllerAnimated(true);
			};
			UIBarButtonItem item = new UIBarButtonItem(btnNavBack);
			NavigationItem.SetLeftBarButtonItem(item, true);
			
			webview.LoadStarted +=delegate(object c,EventArgs e) {
				activity.StartAnimating();
				// The status-bar network indicator is app-wide. It is switched on here and off in
				// LoadFinished or LoadError.
				UIApplication.SharedApplication.NetworkActivityIndicatorVisible = true;
			};
			webview.LoadFinished+= delegate(object c,EventArgs e) {
				activity.StopAnimating();
				UIApplication.SharedApplication.NetworkActivityIndicatorVisible = false;
			};
			// An error stops the same indicators that a finished load does, so a failed load does
			// not leave them spinning; no error message is shown.
			webview.LoadError+= delegate {
				activity.StopAnimating();
				UIApplication.SharedApplication.NetworkActivityIndicatorVisible = false;
			};
			// The request is issued once, when the view first loads, not each time it appears. The
			// outlets must already be connected by the interface file at this point.
			webview.LoadRequest(new NSUrlRequest(Url));
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			ReleaseDesignerOutlets ();
		}
		
		public override bool ShouldAutorotateToInterfaceOrientation (UIInterfaceOrientation toInterfaceOrientation)
		{
			return (toInterfaceOrientation != UIInterfaceOrientation.PortraitUpsideDown);
		}
		
		#endregion
		
		private void ReleaseDesignerOutlets ()
		{	
		}
		
		[Outlet]
		private UIWebView webview { get; set; }
		
		[Outlet]
		private UIActivityIndicatorView activity { get; set; }
	}
}
