using MonoTouch.Foundation;

namespace CarWeiboClient
{
		[Register ("LoginViewController")]
		partial class LoginViewController
		{
				[Outlet]
				MonoTouch.UIKit.UITextField txtUserName { get; set; }

				[Outlet]
				MonoTouch.UIKit.UITextField txtPwd { get; set; }

				[Outlet]
				MonoTouch.UIKit.UIButton btnRegist { get; set; }

				[Outlet]
				MonoTouch.UIKit.UIButton btnLogin { get; set; }

				[Outlet]
				MonoTouch.UIKit.UIButton btn_forget { get; set; }

				void ReleaseDesignerOutlets ()
				{
				}
		}
}
