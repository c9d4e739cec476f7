/*
 * When 下一步 is tapped, posts the typed e-mail address, percent-escaped, to the service's password
 * recovery call and shows the reply's msg whatever ret says. A WebException shows a timeout
 * message; any other failure shows a generic one.
 */
using System;
using System.Json;
using MonoTouch.Dialog;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	/// <summary>
	/// Password recovery: the service mails a new password to the registered e-mail address and
	/// its message is shown.
	/// </summary>
	public class GetPwdBackViewController : DialogViewController
	{
		EntryElement emailElement = new EntryElement ("邮箱地址", "注册时填写的邮箱", string.Empty);

		public GetPwdBackViewController () : base (UITableViewStyle.Grouped, null)
		{
			Root = new RootElement ("") { new Section ("", "新密码将发送到您的邮箱") { emailElement } };
			UIBarButtonItem next = new UIBarButtonItem ();
			next.Title = "下一步";
			next.Clicked += delegate {
				try {
					string url = "http://api.carowners.example/1/account/find_password.json";
					SystemReturn sr = JsonHelper.ParseJsonToSystemReturn ((JsonObject)NetLibrary.PostData (url, "email=" + Uri.EscapeDataString (emailElement.Value)));
					Alert.showmsg (sr.msg);
				} catch (Exception e) {
					Alert.showmsg (e is System.Net.WebException ? "连接超时，请稍候重试" : "获取数据失败");
				}
			};
			NavigationItem.SetRightBarButtonItem (next, true);
		}

		public override void ViewWillAppear (bool animated)
		{
			// 下一步 sits on the navigation bar, so the bar is shown again each time this screen
			// appears.
			NavigationController.NavigationBarHidden = false;
		}
	}
}
