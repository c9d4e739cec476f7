/*
 * First-run walkthrough: five bundled images sit side by side in a horizontally scrolling view,
 * with a button on the last page. Tapping that button stores a "used" flag in user defaults and
 * pushes the login screen. Any touch that reaches TouchesBegan shows a test alert.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	[Register("FirstUsingViewController")]
	public class FirstUsingViewController : UIViewController
	{
		UIImageView Image1,Image2,Image3,Image4,Image5;
		public FirstUsingViewController () : base ("FirstUsingViewController", null)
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
			//初始化scrollerview
			ImageScroll.Frame = View.Bounds;
			// Content width 1600 is 5 pages × 320 points, at height 480. Each image view's x is
			// its page index times 320 (0, 320, 640, 960, 1280).
			this.ImageScroll.ContentSize = new SizeF(1600,480);
			Image1 = new UIImageView(new RectangleF(0,0,320,480));
			Image2 = new UIImageView(new RectangleF(320,0,320,480));
			Image3 = new UIImageView(new RectangleF(640,0,320,480));
			Image4 = new UIImageView(new RectangleF(960,0,320,480));
			Image5 = new UIImageView(new RectangleF(1280,0,320,480));
			Image1.Image = UIImage.FromBundle("Images/01");
			Image2.Image = UIImage.FromBundle("Images/02");
			Image3.Image = UIImage.FromBundle("Images/03");
			Image4.Image = UIImage.FromBundle("Images/04");
			Image5.Image = UIImage.FromBundle("Images/05");
			this.ImageScroll.AddSubview(Image1);
			this.ImageScroll.AddSubview(Image2);
			this.ImageScroll.AddSubview(Image3);
			this.ImageScroll.AddSubview(Image4);
			this.ImageScroll.AddSubview(Image5);
			// x = 1319 places the button inside the fifth page (1280–1600), 39 points from that
			// page's left edge and 320 points down.
			UIButton btnNext = new UIButton (new System.Drawing.RectangleF (1319, 320, 242, 44));
			btnNext.SetBackgroundImage(UIImage.FromBundle("Images/05_nav"),UIControlState.Normal);
			btnNext.SetBackgroundImage(UIImage.FromBundle("Images/05_nav"),UIControlState.Highlighted);
			btnNext.TouchUpInside+=delegate(object c,EventArgs e) {
				// Standard user defaults keep the "used" key across launches, and it is written
				// before the login screen is pushed.
				NSUserDefaults.StandardUserDefaults.SetBool(true,"used");
				//跳转到登陆界面
		   		LoginViewController lvc = new LoginViewController();
		   		this.NavigationController.PushViewController(lvc,true);
			};
			this.ImageScroll.AddSubview (btnNext);
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			ReleaseDesignerOutlets ();
		}
		
		#endregion
		
		public override void TouchesBegan (NSSet touchesSet, UIEvent evt)
		{
			// Each touch is converted to ImageScroll's coordinates. DispatchTouchAtPoint ignores
			// the point and shows the same alert, so a multi-finger touch shows one alert per
			// finger.
			var touches = touchesSet.ToArray<UITouch>();
			foreach(var touch in touches)
			{
				DispatchTouchAtPoint(touch.LocationInView(ImageScroll));
			}
		}
		#region methods
		void DispatchTouchAtPoint (PointF touchPoint)
		{
			Alert.showmsg("let's start!");
		}
		#endregion

		
		private void ReleaseDesignerOutlets ()
		{	
			ImageScroll = null;
		}
		
		[Outlet]
		private UIScrollView ImageScroll { get; set; }

	}
}
