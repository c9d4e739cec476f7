/*
 * Shows the user's mobile number and offers two actions. With doLogin false, the main button
 * pushes the contact-matching screen. With doLogin true, it reads every phone number in the device
 * address book, strips formatting, posts them with the user id, and pushes a results screen with
 * the returned users. The second button asks for confirmation and posts an unbind request; on a
 * "100" result it clears the stored mobile number and pushes the main tab screen. Both requests
 * are made directly inside the tap handlers.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Json;
using MonoTouch.AddressBook;

namespace CarWeiboClient
{
	[Register("VarifyLoginViewController")]
	public class VarifyLoginViewController : UIViewController
	{
		private User user;
		private bool fromLogin;
		/// <summary>
		/// The view is loaded from the VarifySuccessController interface file, not one matching the
		/// class name. The ref parameter is read once into the field, so reassigning user later
		/// never touches the caller's variable.
		/// </summary>
		public VarifyLoginViewController (ref User _user, bool doLogin): base ("VarifySuccessController", null)
		{
			user = _user;
			fromLogin = doLogin;
		}

		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();
		}
		
		#region View lifecycle
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			//左导航栏按钮
			UIButton btnNavBack = new UIButton(new System.Drawing.RectangleF(0,0,50,29));
			btnNavBack.SetBackgroundImage(UIImage.FromBundle("Images/back_nav"), UIControlState.Normal);
			btnNavBack.TouchUpInside += delegate(object c,EventArgs e) {
				// Back pops to the screen that opened this one.
				this.NavigationController.PopViewControllerAnimated(true);
			};
			UIBarButtonItem item = new UIBarButtonItem(btnNavBack);
			NavigationItem.SetLeftBarButtonItem(item, true);
			txtNumber.Text = "你的手机号为："+user.mobile;
			//开始搜寻
			btnNext.SetBackgroundImage(UIImage.FromBundle("Images/l_book_nav_a"),UIControlState.Normal);
			btnNext.SetBackgroundImage(UIImage.FromBundle("Images/l_book_nav_a"),UIControlState.Highlighted);
			btnNext.TouchUpInside += delegate(object c,EventArgs e) {
				// With fromLogin false, matching is handed to StartSearchNumbers; with it true,
				// matching is done inline below.
				if(!fromLogin)
				{
					StartSearchNumbers ssn = new StartSearchNumbers(user);
					ssn.Title = "手机通讯录匹配";
					this.NavigationController.PushViewController(ssn,true);
				}
				else
				{
					try
					{							
						#region searching from addresslist
						string numbers = string.Empty;
						using ABAddressBook book = new ABAddressBook();
						ABPerson[] people = book.GetPeople();
						foreach(ABPerson person in people)
						{
							ABMultiValue<string> phoneNumbers = person.GetPhones();
							if(phoneNumbers.Count>0)
							{
								foreach(ABMultiValueEntry<string> phonenumber in phoneNumbers)
								{
									numbers = numbers + phonenumber.Value+",";
								}
							}
						}
						#endregion
						string url = "https://api.carweibo.example/1/contacts/get_mobile_user.json";
						// Removes parentheses, hyphens and spaces, so the example becomes
						// "5551234567,555987,". Other characters such as "+" are kept.
						numbers = numbers.Replace("(","");
						numbers = numbers.Replace("-","");
						numbers = numbers.Replace(")","");
						numbers = numbers.Replace(")","");
						numbers = numbers.Replace(" ","");
						// Empty means no contact had a phone number. An alert is shown and nothing
						// is posted.
						if(string.IsNullOrEmpty(numbers))
						{
							Alert.showmsg("您的通讯录为空!");
							return;
						}
						// The list is percent-escaped so its commas stay inside one form value;
						// uid is inserted unescaped.
						string param = "uid="+user.uid+"&mobiles="+Uri.EscapeDataString(numbers);
								
						JsonValue json =NetLibrary.PostData(url,param);
								
						// The cast throws if the response is not a JSON object. Any exception from
						// the post, the cast or the parsing is reported by the connection-failure
						// alert.
						UsersReturn ru =JsonHelper.ParseJsonToTxlUsersReturn((JsonObject)json);
						PhoneUsersViewController pvc = new PhoneUsersViewController(user,ru.users);
						pvc.Title ="搜寻结果";
						this.NavigationController.PushViewController(pvc,true);
					}
					catch(Exception)
					{
						Alert.showmsg("网络连接失败");
					}
				}
			};
			btnComplerte.SetBackgroundImage(UIImage.FromBundle("Images/o_book_nav@2x.png"),UIControlState.Normal);
			btnComplerte.TouchUpInside += delegate(object c,EventArgs e) {
				UIAlertView message = new UIAlertView();
				message.Title ="停用手机通讯录匹配";
				message.Message = "停用后，车主微博将不能为你找到手机通讯录里的车主微博朋友。";
				message.AddButton ("是");
				message.AddButton("否");
				message.Clicked += delegate(object sender, UIButtonEventArgs btn) {
					// Index 0 is the first added button ("yes"); index 1, the second, does
					// nothing.
					if(btn.ButtonIndex==0)
					{
						try
						{							
							string url = "https://api.carweibo.example/1/contacts/mobile_unbind.json";
							string param = "uid="+user.uid+"&mobile="+user.mobile;
							JsonValue json =NetLibrary.PostData(url,param);
							SystemReturn result = JsonHelper.ParseJsonToSystemReturn((JsonObject)json);
							// Only result "100" changes state; any other result shows nothing. The
							// in-memory mobile and the stored "mobile" default are cleared
							// together so they agree, then the tab screen is pushed on top of this
							// one.
							if(result.ret=="100")
							{
								Alert.showmsg("已停用手机通讯录匹配。");
								user.mobile = string.Empty;
								NSUserDefaults.StandardUserDefaults.SetString(string.Empty,"mobile");
								TabMainScreen tabmsc = new TabMainScreen(ref user);
								NavigationController.PushViewController(tabmsc,true);
							}
						}
						catch(Exception)
						{
							Alert.showmsg("网络连接失败");
						}
					}
					else if(btn.ButtonIndex==1)
					{
					}
				};
				message.Show();
			};
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			ReleaseDesignerOutlets ();
		}
		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);
			// Makes sure the bar holding the back button is visible whenever this screen appears.
			NavigationController.NavigationBarHidden = false;
		}
		
		#endregion
		
		private void ReleaseDesignerOutlets ()
		{	
			txtNumber = null;
			btnNext = null;
			btnComplerte = null;
		}
		
		[Outlet]
		private UITextField txtNumber { get; set; }
		
		[Outlet]
		private UIButton btnNext { get; set; }
		
		[Outlet]
		private UIButton btnComplerte { get; set; }

	}
}
