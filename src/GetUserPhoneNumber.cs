/*
 * Runs the first screen of the phone-number flow. It is built from the "GetUserPhoneNumber" nib.
 * Tapping btn_Next pushes a SendUserPhoneNumber screen that receives the same User object.
 */
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	[MonoTouch.Foundation.Register ("GetUserPhoneNumber")]
	public class GetUserPhoneNumber : UIViewController
	{
		/// <summary>
		/// Held only so it can be handed on to SendUserPhoneNumber.
		/// </summary>
		User user;
		public GetUserPhoneNumber (User user) : base ("GetUserPhoneNumber", null)
		{
			this.user=user;
		}
		
		public override void DidReceiveMemoryWarning ()
		{
			base.DidReceiveMemoryWarning ();
		}
		
		#region View lifecycle
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			btn_Next.SetBackgroundImage(UIImage.FromBundle("Images/search_nav_a"),UIControlState.Normal);
			btn_Next.SetBackgroundImage(UIImage.FromBundle("Images/search_nav_b"),UIControlState.Highlighted);
			// The push goes through NavigationController, so this controller must sit inside a
			// navigation stack or the tap fails.
			btn_Next.TouchUpInside+= delegate 
			{
				SendUserPhoneNumber viewcontroller=new SendUserPhoneNumber(ref user);
				viewcontroller.Title="验证手机号";
				this.NavigationController.PushViewController(viewcontroller,true);
			};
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
		
		[MonoTouch.Foundation.Outlet]
		private UIButton btn_Next { get; set; }
	}
}
