/*
 * Shows a static about screen. The view's background is tiled from a bundled image, and a custom
 * image button in the navigation bar's left slot pops this controller off its navigation stack.
 * The navigation bar is unhidden each time the screen is about to appear.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	[Register("AboutViewController")]
	public class AboutViewController : UIViewController
	{
		public AboutViewController () : base ("AboutViewController", null)
		{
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
			View.BackgroundColor = UIColor.FromPatternImage(UIImage.FromBundle("Images/about_img"));
			UIButton btnNavBack = new UIButton(new System.Drawing.RectangleF(0,0,50,29));
			btnNavBack.SetBackgroundImage(UIImage.FromBundle("Images/back_nav"), UIControlState.Normal);
			// The handler goes through NavigationController, so the screen must have been pushed
			// onto a navigation stack for back to work.
			btnNavBack.TouchUpInside += delegate(object c,EventArgs e) {
				this.NavigationController.PopViewControllerAnimated(true);
			};
			UIBarButtonItem item = new UIBarButtonItem(btnNavBack);
			NavigationItem.SetLeftBarButtonItem(item, true);
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			ReleaseDesignerOutlets ();
		}
		public override void ViewWillAppear (bool animated)
		{
			this.NavigationController.NavigationBarHidden = false;
		}
		/// <summary>
		/// Portrait and both landscape orientations are accepted; only upside-down portrait is
		/// refused.
		/// </summary>
		public override bool ShouldAutorotateToInterfaceOrientation (UIInterfaceOrientation toInterfaceOrientation)
		{
			// Return true for supported orientations
			return (toInterfaceOrientation != UIInterfaceOrientation.PortraitUpsideDown);
		}
		
		#endregion
		
		private void ReleaseDesignerOutlets ()
		{	
		}
	}
}
