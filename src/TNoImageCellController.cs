/*
 * Holds the outlets of a table-cell layout loaded from the "TNoImageCellController" nib. The cell,
 * labels, image views and buttons are public properties so that code outside the class can fill
 * them in. ViewDidLoad adds nothing beyond the base setup. Unloading the view clears every outlet
 * through ReleaseDesignerOutlets.
 */
using System.Json;
using System.Resources;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.Dialog;
namespace CarWeiboClient
{
	[MonoTouch.Foundation.Register ("TNoImageCellController")]
	public class TNoImageCellController : UIViewController
	{
		public string Url;
		public string IconUrl;
		public TNoImageCellController () : base ("TNoImageCellController", null)
		{
		}

		public override void DidReceiveMemoryWarning ()
		{
			base.DidReceiveMemoryWarning ();
		}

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
			return (toInterfaceOrientation != UIInterfaceOrientation.PortraitUpsideDown);
		}

		/// <summary>
		/// Sets all fifteen outlets to null after the view unloads so their views can be released.
		/// An outlet added later must be cleared here as well.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			cell = null;
			btn_sculpture = null;
			labtime = null;
			labName = null;
			labContent = null;
			labTContent = null;
			ContentView = null;
			labfrom = null;
			lab_transmit = null;
			lab_comments = null;
			icon_location = null;
			icon_image = null;
			labgeo = null;
			ImageView = null;
			ImageV = null;
		}

		[MonoTouch.Foundation.Outlet]
		public UITableViewCell cell { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UIButton btn_sculpture { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UILabel labtime { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UILabel labName { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UILabel labContent { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UILabel labTContent { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UIView ContentView { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UILabel labfrom { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UILabel lab_transmit { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UILabel lab_comments { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UIImageView icon_location { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UIImageView icon_image { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UILabel labgeo { get; set; }

		/// <summary>
		/// This outlet named ImageView is a UIButton. The image view outlet is ImageV.
		/// </summary>
		[MonoTouch.Foundation.Outlet]
		public UIButton ImageView { get; set; }

		[MonoTouch.Foundation.Outlet]
		public UIImageView ImageV { get; set; }
	}
}
