/*
 * Builds the 首页 table. Its 我的分组 section lists the groups fetched from the service for this user
 * and ends in an 编辑分组 row; a second section holds rows that push or modally present other screens.
 * ViewDidLoad first draws the table with the empty list, starts the spinner and queues LoadGroups.
 * LoadGroups moves to the main thread, appends the fetched groups and rebuilds the whole Root. The
 * same groups list and this controller are handed to EditGroupViewController.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Threading;
using MonoTouch.Dialog;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	/// <summary>
	/// 首页: the user's groups from the service, with 编辑分组, and the screens the user opens from
	/// here. The group list object is shared with EditGroupViewController.
	/// </summary>
	public class MainScreenViewController : DialogViewController
	{
		User user;
		List<Group> groups = new List<Group> ();
		CustomActivity ca;

		public MainScreenViewController (User us) : base (UITableViewStyle.Grouped, null)
		{
			user = us;
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			LoadGroupViewData ();
			ca = new CustomActivity (View);
			ca.show ();
			ThreadPool.QueueUserWorkItem (LoadGroups);
		}

		void LoadGroups (object state)
		{
			// The whole body, network call included, runs on the main thread; the pool thread only
			// schedules it, so the screen waits for the reply.
			InvokeOnMainThread (delegate {
				try {
					string url = "http://api.carsite.example/1/grouping/getgroups.json?uid=" + user.uid;
					GroupReturn gr = JsonHelper.ParseJsonToGroupReturn ((JsonObject)NetLibrary.GetData (url));
					groups.AddRange (gr.userGroup);
					LoadGroupViewData ();
				} catch (Exception) {
					Alert.showmsg ("下载数据失败");
				}
				// Reached after success and failure alike, so the spinner always stops.
				ca.hide ();
			});
		}

		public void LoadGroupViewData ()
		{
			// Rebuilds both sections from scratch and replaces Root, so calling this again after
			// groups changes is how the table is refreshed.
			Section groupSection = new Section ("我的分组");
			foreach (Group g in groups)
				groupSection.Add (new StyledStringElement (g.group_name, null));
			groupSection.Add (new StyledStringElement ("编辑分组", delegate {
				EditGroupViewController edit = new EditGroupViewController (groups, this, user);
				edit.Title = "编辑分组";
				NavigationController.PushViewController (edit, true);
			}) { Accessory = UITableViewCellAccessory.DisclosureIndicator });

			Section more = new Section ("");
			more.Add (new StyledStringElement ("报告路况", delegate {
				Present (new RoadStateViewController (user), "报告路况");
			}));
			more.Add (new StyledStringElement ("手机通讯录匹配", delegate {
				NavigationController.NavigationBarHidden = false;
				// Without a stored mobile the user is first asked for a number; with one, the
				// verification screen opens at once. ref passes this controller's user field, so
				// that screen can replace the object held here.
				UIViewController next = string.IsNullOrEmpty (user.mobile) ? (UIViewController)new GetUserPhoneNumber (user) : new VarifyLoginViewController (ref user, false);
				next.Title = "手机通讯录匹配";
				NavigationController.PushViewController (next, true);
			}));
			more.Add (new StyledStringElement ("我的主页", delegate {
				Present (new WebViewController (NSUrl.FromString (user.domain)), "我的主页");
			}));
			more.Add (new StyledStringElement ("查看头像", delegate {
				Present (new DoubleZoom (user.face), "查看原图");
			}));
			more.Add (new StyledStringElement ("关于", delegate {
				AboutViewController about = new AboutViewController ();
				about.Title = "关于";
				NavigationController.PushViewController (about, true);
			}));
			Root = new RootElement ("首页") { groupSection, more };
		}

		// The screen is shown modally inside a navigation controller of its own, whose bar
		// carries its back button.
		void Present (UIViewController screen, string title)
		{
			screen.Title = title;
			PresentModalViewController (new UINavigationController (screen), true);
		}
	}
}
