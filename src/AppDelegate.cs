/*
 * Picks the first screen at launch from flags kept in NSUserDefaults: the intro screen on the very
 * first run, the tab screen rebuilt from stored user fields when a session is saved, otherwise the
 * login screen. Whichever screen is chosen is pushed onto a navigation controller whose bar is
 * hidden, and that controller becomes the window's root. The launch also registers for push
 * notifications and clears the icon badge. The push callbacks store the device token as a hex
 * string and count incoming notifications on the badge.
 */
using System.Linq;
using MonoTouch.UIKit;
using MonoTouch.Foundation;

namespace CarWeiboClient
{
    [Register("AppDelegate")]
    public class AppDelegate : UIApplicationDelegate
    {
        private UIWindow window;
        private UINavigationController MainNav;
        private LoginViewController login;
        private TabMainScreen tab;
        /// <summary>
        /// True when this launch showed the intro or login screen, and false when a saved session
        /// was restored. It is public static so other classes can read it without a reference to
        /// the delegate.
        /// </summary>
        public static bool firstLogin;

        public override bool FinishedLaunching(UIApplication app, NSDictionary options)
        {
            firstLogin =false;
            window=new UIWindow(UIScreen.MainScreen.Bounds);
            MainNav=new UINavigationController();
            MainNav.NavigationBarHidden=true;

            //pop the uer using introduce
            if (NSUserDefaults.StandardUserDefaults.BoolForKey("used") == false)
            {
                // "used" is written straight away, so the intro appears only on the first launch.
                // On that launch "isLogin" is never checked.
                NSUserDefaults.StandardUserDefaults.SetBool(true, "used");
                firstLogin = true;
                FirstUsingViewController intro = new FirstUsingViewController();
                MainNav.PushViewController(intro, true);
            }
            else if (NSUserDefaults.StandardUserDefaults.BoolForKey("isLogin"))
            {
                firstLogin=false;
                // Every field comes from a key saved under the same name, so a key that was never
                // stored leaves that field null.
                User user=new User
                {
                    uid=NSUserDefaults.StandardUserDefaults.StringForKey("uid"),
                    username=NSUserDefaults.StandardUserDefaults.StringForKey("userName"),
                    domain=NSUserDefaults.StandardUserDefaults.StringForKey("domain"),
                    gender=NSUserDefaults.StandardUserDefaults.StringForKey("gender"),
                    face=NSUserDefaults.StandardUserDefaults.StringForKey("face"),
                    mobile=NSUserDefaults.StandardUserDefaults.StringForKey("mobile"),
                    series=NSUserDefaults.StandardUserDefaults.StringForKey("series") 
                };
                tab=new TabMainScreen(ref user);
                MainNav.PushViewController(tab, true);
            }
            else{
                firstLogin=true;
                login=new LoginViewController();
                MainNav.PushViewController(login, true);
            }

            // Only the first character of the version string is compared. For example "4.3" gives
            // "4" and takes the layer path, while "6.1" gives "6" and uses SetBackgroundImage.
            string osVersion=UIDevice.CurrentDevice.SystemVersion.Substring(0, 1);
            if (osVersion != "4")
            {
                MainNav.NavigationBar.SetBackgroundImage(UIImage.FromBundle("Images/title_back"), UIBarMetrics.Default);
            }
            else
            {
                UIImage image = UIImage.FromBundle("Images/title_back");
                // Sets the image as the bar layer's raw contents.
                MainNav.NavigationBar.Layer.Contents = image.CGImage;
            }
            
            // The token arrives later in RegisteredForRemoteNotifications.
            UIApplication.SharedApplication.RegisterForRemoteNotificationTypes(UIRemoteNotificationType.Alert | UIRemoteNotificationType.Badge | UIRemoteNotificationType.Sound);
            // The badge is reset only here; ReceivedRemoteNotification raises it afterwards.
            UIApplication.SharedApplication.ApplicationIconBadgeNumber = 0;
            window.RootViewController=MainNav;
            window.MakeKeyAndVisible();
            return true;
        }
    #region PUSH
        public override void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken)
        {
            string token=string.Empty;
            byte[] bytes=deviceToken.ToArray();

            // Each byte becomes two uppercase hex digits, so bytes 0x0A, 0xFF give "0AFF", and a
            // 32-byte token gives 64 characters.
            for(int i=0;i<deviceToken.Length;i++)
            {
                token+=bytes[i].ToString("X2");
            }
            NSUserDefaults.StandardUserDefaults.SetString(token, "PushDeviceToken");
        }
        
        public override void ReceivedRemoteNotification(UIApplication application, NSDictionary userInfo)
        {
            // Adds one for each notification delivered to this callback.
            UIApplication.SharedApplication.ApplicationIconBadgeNumber++;
        }
        #endregion
    }
}
