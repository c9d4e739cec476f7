/*
 * Lets a new user choose a gender and type a car series, and on 完成 posts both with the uid to the
 * service's profile update. The reply's msg is always shown. Only ret "100" also copies the values
 * into the User passed in, which the caller still holds, and pops back to the LoginViewController
 * on the stack.
 */
using System;
using System.Json;
using System.Linq;
using MonoTouch.Dialog;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	/// <summary>
	/// Completes a new user's profile with gender and car series, then returns to log in.
	/// </summary>
	public class CompleateProfileViewController : DialogViewController
	{
		User user;
		UISegmentedControl segGender = new UISegmentedControl (new object[] { "男", "女" });
		EntryElement seriesElement = new EntryElement ("车型", "您的车型，如 速腾", string.Empty);

		public CompleateProfileViewController (User us) : base (UITableViewStyle.Grouped, null)
		{
			user = us;
			Root = new RootElement ("") { new Section (segGender) { seriesElement } };
			UIBarButtonItem done = new UIBarButtonItem ();
			done.Title = "完成";
			done.Clicked += delegate {
				// Segment 0 is 男, stored as "1"; 女 is "0".
				string gender = segGender.SelectedSegment == 0 ? "1" : "0";
				try {
					string url = "http://api.carowners.example/1/account/update_profile.json";
					// Only the free-text series is percent-escaped, since a space, & or = in it
					// would break the form body.
					string param = "uid=" + user.uid + "&gender=" + gender + "&series=" + Uri.EscapeDataString (seriesElement.Value);
					SystemReturn sr = JsonHelper.ParseJsonToSystemReturn ((JsonObject)NetLibrary.PostData (url, param));
					Alert.showmsg (sr.msg);
					if (sr.ret == "100") {
						user.gender = gender;
						user.series = seriesElement.Value;
						NavigationController.PopToViewController (NavigationController.ViewControllers.First (c => c is LoginViewController), true);
					}
				} catch (Exception e) {
					Alert.showmsg (e is System.Net.WebException ? "连接超时，请稍候重试" : "获取数据失败");
				}
			};
			NavigationItem.SetRightBarButtonItem (done, true);
		}
	}
}
