using MonoTouch.UIKit;

namespace CarWeiboClient
{
	/// <summary>
	/// The main tabs of a signed-in user: 首页 and 找朋友. Each tab draws its own top bar, so the
	/// navigation bar is hidden while the tabs show.
	/// </summary>
	public class TabMainScreen : UITabBarController
	{
		public TabMainScreen (ref User user)
		{
			MainScreenViewController main = new MainScreenViewController (user);
			main.TabBarItem = new UITabBarItem ("首页", null, 0);
			FriendController friend = new FriendController (ref user);
			friend.TabBarItem = new UITabBarItem ("找朋友", null, 1);
			ViewControllers = new UIViewController[] { main, friend };
		}

		public override void ViewWillAppear (bool animated)
		{
			NavigationController.NavigationBarHidden = true;
		}
	}
}
