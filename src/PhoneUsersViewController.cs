using System.Collections.Generic;
using MonoTouch.Dialog;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	/// <summary>
	/// The users matched from the address book: name, and mobile, which holds the contact's
	/// name where the caller put one. A row opens that user's profile.
	/// </summary>
	public class PhoneUsersViewController : DialogViewController
	{
		public PhoneUsersViewController (User self, List<User> users) : base (UITableViewStyle.Plain, null)
		{
			Section section = new Section ("通讯录中有" + users.Count + "位车主");
			foreach (User user in users) {
				User found = user;
				section.Add (new StyledStringElement (found.username + "  " + found.mobile, delegate {
					UserViewController uvc = new UserViewController (found.uid, self);
					uvc.Title = found.username;
					NavigationController.PushViewController (uvc, true);
				}) { Accessory = UITableViewCellAccessory.DisclosureIndicator });
			}
			Root = new RootElement ("") { section };
		}

		public override void ViewWillAppear (bool animated)
		{
			NavigationController.NavigationBarHidden = false;
		}
	}
}
