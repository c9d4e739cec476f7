/*
 * Outlet holder for a row loaded from the QNoImageCellController interface file. It exposes a
 * table cell plus a set of labels, buttons and image views, all public so callers can load the
 * view and fill them. Url and IconUrl are plain strings that start null and are left for callers
 * to set.
 */
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	[Register("QNoImageCellController")]
	public class QNoImageCellController : UIViewController
	{
		public string Url;
		public string IconUrl;
		public QNoImageCellController () : base ("QNoImageCellController", null)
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
		public UITableViewCell cell { get; set; }
		
		[Outlet]
		public UIButton btn_sculpture { get; set; }
		
		[Outlet]
		public UILabel labtime { get; set; }
		
		[Outlet]
		public UILabel labName { get; set; }
		
		[Outlet]
		public UILabel labContent { get; set; }
		
		[Outlet]
		public UILabel labfrom { get; set; }
		
		[Outlet]
		public UILabel lab_transmit { get; set; }
		
		[Outlet]
		public UILabel lab_comments { get; set; }
		
		[Outlet]
		public UIImageView icon_location { get; set; }
		
		[Outlet]
		public UILabel labgeo { get; set; }
		
		[Outlet]
		public UIImageView icon_image { get; set; }
		
		/// <summary>
		/// Despite its name, this outlet is a UIButton; the image view outlet is ImageV.
		/// </summary>
		[Outlet]
		public UIButton ImageView { get; set; }
		
		[Outlet]
		public UIImageView ImageV { get; set; }
		
		[Outlet]
		public UILabel labcar { get; set; }
		
		[Outlet]
		public UILabel labtype { get; set; }
		
		[Outlet]
		public UILabel labtitle { get; set; }
	}
}
