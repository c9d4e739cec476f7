/*
 * Handles the second step of phone verification. The user types a mobile number, which is posted
 * with the uid to the send-code endpoint. When the reply's "ret" is "100", the number is stored on
 * the shared User and VarifyNumberView is pushed. Otherwise the server's "msg" text is shown. The
 * handler waits for PostData to return before it acts on the reply.
 */
using System;
using System.Json;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System.Drawing;

namespace CarWeiboClient
{
	[MonoTouch.Foundation.Register ("SendUserPhoneNumber")]
	public class SendUserPhoneNumber : UIViewController
	{
		User user;
		public SendUserPhoneNumber (ref User user) : base ("SendUserPhoneNumber", null)
		{
			this.user=user;
		}
		
		public override void DidReceiveMemoryWarning ()
		{
			base.DidReceiveMemoryWarning ();
		}
		
		#region View lifecycle
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			
			// Opens the keyboard on the number field straight away.
			this.txtNumber.BecomeFirstResponder ();
			
			btn_next.SetBackgroundImage(UIImage.FromBundle("Images/l_book_nav_a"),UIControlState.Normal);
			btn_next.SetBackgroundImage(UIImage.FromBundle("Images/l_book_nav_b"),UIControlState.Highlighted);
			btn_next.TouchUpInside+= delegate {
				
				string url="https://api.carnews.example/1/contacts/send_code.json";
				string pars="uid="+user.uid+"&mobile="+txtNumber.Text.Trim();
				try
				{
					JsonValue jv=NetLibrary.PostData(url,pars);
					if(jv["ret"].ToString().Replace("\"","")=="100")
					{
						// The mobile number is stored only after the server accepts it.
						// VarifyNumberView later shows this value in its label.
						user.mobile=txtNumber.Text.Trim();
						VarifyNumberView varifyview=new VarifyNumberView(ref user);
						varifyview.Title="填写验证码";
						this.NavigationController.PushViewController(varifyview,true);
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
			
			// A custom 50×29 image button replaces the default back item and pops this screen.
			UIButton leftbtn=new UIButton(new RectangleF(0,0,50,29));
			leftbtn.SetBackgroundImage(UIImage.FromBundle("Images/back_nav"),UIControlState.Normal);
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
		
		public override bool ShouldAutorotateToInterfaceOrientation (UIInterfaceOrientation toInterfaceOrientation)
		{
			// Return true for supported orientations
			return (toInterfaceOrientation != UIInterfaceOrientation.PortraitUpsideDown);
		}
		#endregion
		
		private void ReleaseDesignerOutlets ()
		{
		}
		
		[MonoTouch.Foundation.Outlet]
		private UITextField txtNumber { get; set; }

		[MonoTouch.Foundation.Outlet]
		private UIButton btn_next { get; set; }
		
	}
}
