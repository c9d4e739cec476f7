/*
 * Handles the third step of phone verification. It shows the number that was sent and asks for the
 * code received. A non-empty code is posted with the uid to the verify-code endpoint. When the
 * reply's "ret" is "100", the number is saved in user defaults under "mobile" and
 * VarifySuccessController is pushed with the same User. Otherwise the server's "msg" text is
 * shown.
 */
using System;
using System.Json;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System.Drawing;

namespace CarWeiboClient
{
	[MonoTouch.Foundation.Register ("VarifyNumberView")]
	public class VarifyNumberView : UIViewController
	{
		User user;
		public VarifyNumberView (ref User us) : base ("VarifyNumberView", null)
		{
			user=us;
		}
		
		public override void DidReceiveMemoryWarning ()
		{
			base.DidReceiveMemoryWarning ();
		}
		
		#region View lifecycle
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			
			this.txtCode.BecomeFirstResponder();
			// The nib's label text holds the placeholder "[Number]", which is replaced by the
			// mobile number SendUserPhoneNumber stored on the User.
			this.labNumber.Text=this.labNumber.Text.Replace("[Number]",this.user.mobile);

			btn_next.SetBackgroundImage(UIImage.FromBundle("Images/g_next_nav_a"),UIControlState.Normal);
			btn_next.SetBackgroundImage(UIImage.FromBundle("Images/g_next_nav_b"),UIControlState.Highlighted);
			btn_next.TouchUpInside+= delegate {
				
				// An empty or whitespace-only code is rejected before any request is sent.
				if(string.IsNullOrEmpty(txtCode.Text.Trim()))
				{
					Alert.showmsg("请输入验证码.");
					return;
				}
				string url="https://api.carnews.example/1/contacts/verify_code.json";
				// Both values are escaped so characters such as "+" or "&" cannot break the form.
				// For example, "+" becomes "%2B".
				string pars="uid="+Uri.EscapeDataString(this.user.uid)+"&vcode="+Uri.EscapeDataString(txtCode.Text.Trim());
				try
				{
					JsonValue jv=NetLibrary.PostData(url,pars);
					if(jv["ret"].ToString().Replace("\"","")=="100")
					{
						Alert.showmsg("手机通讯录匹配成功");
						// Saves the verified number so it is still available after the app
						// restarts.
						NSUserDefaults.StandardUserDefaults.SetString(this.user.mobile,"mobile");
						VarifySuccessController varify=new VarifySuccessController(ref user,true);
						varify.Title="手机通讯录匹配";
						this.NavigationController.PushViewController(varify,true);
					}
					else
					{
						Alert.showmsg(jv["msg"].ToString().Replace("\"",""));
					}
				}catch(Exception)
				{
					Alert.showmsg("下载数据失败");
				}
			};
			
			// A custom 79×29 image button replaces the default back item and returns to the
			// number-entry screen.
			UIButton leftbtn=new UIButton(new RectangleF(0,0,79,29));
			leftbtn.SetBackgroundImage(UIImage.FromBundle("Images/lz_phone_nav"),UIControlState.Normal);
			leftbtn.TouchUpInside+= delegate 
			{
				NavigationController.PopViewControllerAnimated(true);
			};
			UIBarButtonItem leftItem=new UIBarButtonItem(leftbtn);
			this.NavigationItem.SetLeftBarButtonItem(leftItem,true);
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			
			ReleaseDesignerOutlets ();
		}
		
		#endregion
		
		private void ReleaseDesignerOutlets ()
		{
		}
		
		[MonoTouch.Foundation.Outlet]
		private UILabel labNumber { get; set; }

		[MonoTouch.Foundation.Outlet]
		private UITextField txtCode { get; set; }

		[MonoTouch.Foundation.Outlet]
		private UIButton btn_next { get; set; }
	}
}
