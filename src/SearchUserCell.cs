/*
 * Outlet holder for a user row loaded from the SearchUserCell interface file. It exposes the table
 * cell, an icon image view, a name label and a button, all public so callers can fill them after
 * loading the view. ImageUrl starts null and is set by callers.
 */
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	[Register("SearchUserCell")]
	public class SearchUserCell : UIViewController
	{
		public string ImageUrl=null;//下载图片地址
		public SearchUserCell () : base ("SearchUserCell", null)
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
		
		public override bool ShouldAutorotateToInterfaceOrientation (UIInterfaceOrientation toInterfaceOrientation)
		{
			// Return true for supported orientations
			return (toInterfaceOrientation != UIInterfaceOrientation.PortraitUpsideDown);
		}
		
		#endregion
		
		private void ReleaseDesignerOutlets ()
		{	
		}
		
		[Outlet]
		public UIImageView ImageIcon { get; set; }
		
		[Outlet]
		public UILabel labName { get; set; }
		
		[Outlet]
		public UIButton Btn_Mail { get; set; }
		
		[Outlet]
		public UITableViewCell cell { get; set; }
	}
}
