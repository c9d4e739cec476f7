/*
 * A navigation-stack screen that offers phone-contact matching. Tapping btn_send shows a yes/no
 * alert, and "yes" pushes a SendUserPhoneNumber screen for the same user. When built with doLogin
 * true, it also adds a skip button that pushes TabMainScreen. A back button pops the screen, and
 * the user field is cleared when the view unloads.
 */
using System;
using System.Drawing;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	[Register ("StartPersonNumber")]
	public class StartPersonNumber : UIViewController
	{
		User user;
		bool isLogin;
		/// <summary>
		/// The ref parameter is only copied into the field. doLogin is read later in ViewDidLoad,
		/// not here.
		/// </summary>
		public StartPersonNumber (ref User user, Boolean doLogin) : base ("StartPersonNumber", null)
		{
			this.user = user;
			this.isLogin = doLogin;
		}
		
		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();
		}
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			// The skip item appears only in the login flow. Otherwise the right side of the bar
			// stays empty.
			if(isLogin){
				UIButton btnSkip = new UIButton (new RectangleF (0,0,60,29));
				btnSkip.SetBackgroundImage(UIImage.FromBundle("Images/skip_nav"),UIControlState.Normal);
				btnSkip.TouchUpInside += delegate{
					TabMainScreen tabMainScreen = new TabMainScreen(ref user);
					NavigationController.PushViewController (tabMainScreen,true);
				};
				UIBarButtonItem skipItem = new UIBarButtonItem(btnSkip);
				this.NavigationItem.SetRightBarButtonItem(skipItem,true);

			}

			// btn_send is a nib outlet, so it is connected by the time ViewDidLoad runs.
			btn_send.SetBackgroundImage(UIImage.FromBundle("Images/enable_nav_a"),UIControlState.Normal);
			btn_send.SetBackgroundImage(UIImage.FromBundle("Images/enable_nav_b"),UIControlState.Highlighted);
			
			UIButton btnBack = new UIButton (new RectangleF (0,0,50,29));
			btnBack.SetBackgroundImage(UIImage.FromBundle("Images/back_nav"),UIControlState.Normal);
			btnBack.TouchUpInside += delegate {
				NavigationController.PopViewControllerAnimated(true);
			};
			UIBarButtonItem backItem = new UIBarButtonItem(btnBack);
			this.NavigationItem.SetLeftBarButtonItem(backItem,true);
			
			btn_send.TouchUpInside += delegate {

				UIAlertView alert = new UIAlertView();
				alert.Title = "启用手机通讯录匹配";
				alert.Message = "看看手机通讯录里谁在使用车主微博？（不保存通讯录任何资料，仅使用特征码识别）";
				alert.AddButton("否");
				alert.AddButton("是");
				alert.Clicked += (object sender, UIButtonEventArgs e) => {
					// Index 1 is the second button added, "是" (yes). Index 0, "否" (no), just
					// dismisses the alert.
					if(e.ButtonIndex == 1){
						SendUserPhoneNumber telephone_confirmation = new SendUserPhoneNumber(ref user);
						telephone_confirmation.Title = "验证手机号";
						NavigationController.PushViewController(telephone_confirmation,true);
					}
					
				};
				alert.Show();

			};
					


		}
		
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			
			// Release any retained subviews of the main view.
			
			user = null;
			
			ReleaseDesignerOutlets ();
		}
		
		public override void ViewWillAppear (bool animated)
		{
			// Forces the navigation bar visible on every appearance, so the back and skip items
			// set in ViewDidLoad can be seen.
			NavigationController.NavigationBarHidden = false;//显示导航栏
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
		
		[Outlet]
		UIButton btn_send { get; set; }
	}
}
