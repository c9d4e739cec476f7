/*
 * Puts a back button on the left of the navigation bar, shows the spinner and queues LoadUser. On
 * the main thread, LoadUser asks the service for user uid and names self as the visitor. On ret
 * "100" an OwnViewController is built for the returned user, and only its View is added over this
 * one. Otherwise the reply's msg is shown. The spinner stops in every case.
 */
using System;
using System.Drawing;
using System.Json;
using System.Threading;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	/// <summary>
	/// A user's profile: loads the user uid from the service, recording self as a visitor, and
	/// shows it in OwnViewController's layout.
	/// </summary>
	public class UserViewController : UIViewController
	{
		string uid;
		User self;
		CustomActivity ca;

		public UserViewController (string uid, User self)
		{
			this.uid = uid;
			this.self = self;
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			UIButton btnBack = new UIButton (new RectangleF (0, 0, 50, 29));
			btnBack.SetBackgroundImage (UIImage.FromBundle ("Images/back_nav"), UIControlState.Normal);
			btnBack.TouchUpInside += delegate {
				NavigationController.PopViewControllerAnimated (true);
			};
			NavigationItem.SetLeftBarButtonItem (new UIBarButtonItem (btnBack), true);
			ca = new CustomActivity (View);
			ca.show ();
			ThreadPool.QueueUserWorkItem (LoadUser);
		}

		void LoadUser (object state)
		{
			InvokeOnMainThread (delegate {
				try {
					string url = "http://api.carportal.example/1/users/show.json?uid=" + uid + "&visitor=" + self.uid;
					UserInfoReturn ur = JsonHelper.ParseJsonToUserInfoReturn ((JsonObject)NetLibrary.GetData (url));
					if (ur.ret == "100")
						View.AddSubview (new OwnViewController (ur.user).View);
					else
						Alert.showmsg (ur.msg);
				} catch (Exception) {
					Alert.showmsg ("下载数据失败");
				}
				ca.hide ();
			});
		}

		public override void ViewWillAppear (bool animated)
		{
			NavigationController.NavigationBarHidden = false;
		}
	}
}
