/*
 * Bare view controller loaded from the PageControllerTest interface file. It adds nothing to the
 * base lifecycle except refusing upside-down portrait, and ReleaseDesignerOutlets has no outlets
 * to clear.
 */
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	[Register("PageControllerTest")]
	public class PageControllerTest : UIViewController
	{
		public PageControllerTest () : base ("PageControllerTest", null)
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
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			ReleaseDesignerOutlets ();
		}
		
		/// <summary>
		/// Every orientation except upside-down portrait is accepted.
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
