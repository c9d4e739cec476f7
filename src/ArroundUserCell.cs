/*
 * Holds outlets for a user row loaded from the ArroundUserCell interface file. The controller adds
 * no behaviour beyond the base lifecycle, so whoever creates it loads the view and fills the cell,
 * labels and image views. ImageUrl starts as null and is left for callers to set.
 */
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	[Register("ArroundUserCell")]
	public class ArroundUserCell : UIViewController
	{
		public string ImageUrl=null;//下载图片地址
		public ArroundUserCell () : base ("ArroundUserCell", null)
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
		
		/// <summary>
		/// The outlets are public so outside code can reach the cell and its subviews once the
		/// interface file has connected them on view load.
		/// </summary>
		[Outlet]
		public UITableViewCell cell { get; set; }
		
		[Outlet]
		public UIImageView ImageView { get; set; }
		
		[Outlet]
		public UILabel labName { get; set; }
		
		[Outlet]
		public UILabel gender { get; set; }
		
		[Outlet]
		public UILabel labdetail { get; set; }
		
		[Outlet]
		public UILabel labdistance { get; set; }
		
		[Outlet]
		public UIImageView ImageV { get; set; }
	}
}
