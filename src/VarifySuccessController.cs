/*
 * Shows the user's verified mobile number and offers two choices: match address-book contacts with
 * registered users, or stop matching. If the screen was built with doLogin true, the match button
 * only pushes StartSearchNumbers. Otherwise LoadUsers reads the address book on a worker thread
 * and fills TxlUsers, which maps each cleaned number to a contact name. It uploads the numbers,
 * replaces each returned user's mobile with that contact name, and pushes the results screen. The
 * stop button asks for confirmation and sends an unbind request from the alert handler. The stored
 * mobile is then cleared and the screen navigates back according to AppDelegate.firstLogin.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.AddressBook;
using System.Json;
using System.Threading;

namespace CarWeiboClient
{
	[Register ("VarifySuccessController")]
	public class VarifySuccessController : UIViewController
	{
		private User user;
		/// <summary>
		/// Set at construction; decides whether LoadUsers hands off to StartSearchNumbers or does
		/// the matching itself.
		/// </summary>
		private bool fromLogin;
        /// <summary>
        /// Created in ViewDidLoad and filled by LoadUsers. It is never cleared, so entries from
        /// earlier taps remain.
        /// </summary>
        Dictionary<string,string> TxlUsers;
		private CustomActivity ca;
		public VarifySuccessController (ref User _user,bool doLogin) : base ("VarifySuccessController", null)
		{
			user=_user;
			fromLogin=doLogin;
		}
		
		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();
		}
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			ca=new CustomActivity(View);
			TxlUsers=new Dictionary<string,string>();
			UIButton btnBack = new UIButton(new RectangleF(0, 0, 50,29));
			btnBack.SetBackgroundImage( UIImage.FromBundle("Images/back_nav"), UIControlState.Normal);
			btnBack.TouchUpInside +=  delegate {				
				// AppDelegate.firstLogin chooses the destination: one step back, or the root login
				// screen.
				if(AppDelegate.firstLogin){
				  NavigationController.PopViewControllerAnimated(true);	
				}else{
				  NavigationController.PopToRootViewController(true);//返回登录界面		
				}	
			};
			UIBarButtonItem back_off = new UIBarButtonItem(btnBack);
			NavigationItem.SetLeftBarButtonItem (back_off, true);
			
			txtNumber.Text="你的手机号为："+user.mobile;			
			btnNext.SetBackgroundImage(UIImage.FromBundle ("Images/l_book_nav_a"), UIControlState.Normal);
			btnNext.SetBackgroundImage(UIImage.FromBundle ("Images/l_book_nav_a"), UIControlState.Selected);
			btnNext.TouchUpInside+=delegate {				
				ca.show();
				
				ThreadPool.QueueUserWorkItem(LoadUsers);//匹配通讯录中的车主微博用户
				               
			};				
			btnComplerte.SetBackgroundImage(UIImage.FromBundle ("Images/o_book_nav@2x.png"), UIControlState.Normal);
			btnComplerte.TouchUpInside+=delegate {		
				UIAlertView alert = new UIAlertView();
				alert.Title = "停用手机通讯录匹配";
				alert.Message="停用后，车主微博将不能为你找到手机通讯录里的车主微博朋友。";
				alert.AddButton("是");
				alert.AddButton("否");
				alert.Clicked += delegate(object sender, UIButtonEventArgs b)
				{
					// Index 0 is the first button added, the confirming choice.
					if (b.ButtonIndex==0) 
					{
						try {
							string url="https://api.carsite.example/1/contacts/mobile_unbind.json";							 
							// Null fields become empty strings before escaping.
							string param="uid="+Uri.EscapeDataString(user.uid ?? string.Empty)+"&mobile="+Uri.EscapeDataString(user.mobile ?? string.Empty);						
						    JsonValue json_txlbody= NetLibrary.PostData (url, param);
						    SystemReturn result=JsonHelper.ParseJsonToSystemReturn ((JsonObject)json_txlbody);
							// Only code "100" clears user.mobile and shows confirmation. Both
							// branches clear the stored "mobile" default, and both then navigate
							// away.
							if(result.ret=="100"){
							  Alert.showmsg("已停用手机通讯录匹配。");
							  user.mobile="";
						      NSUserDefaults.StandardUserDefaults.SetString ("","mobile");
							}else{
								NSUserDefaults.StandardUserDefaults.SetString ("","mobile");
							}
							//转入车主微博
							if(AppDelegate.firstLogin){
							  NavigationController.PopViewControllerAnimated(true);	
							}else{
							  NavigationController.PopToRootViewController(true);//返回登录界面		
							}			
						} catch (Exception e) {  
							// Any exception, including a parse failure, shows the network message
							// and keeps the screen.
							Alert.showmsg("网络连接失败");  
						}
					}//是
					else if(b.ButtonIndex==1){//否
						
					}
					
				};
	           alert.Show();
			};		
		}
		
		private void LoadUsers(object state)
		{
			// The address book is read and uploaded on this worker thread; the screen is changed on
			// the main thread.
				 if(fromLogin){
					InvokeOnMainThread(delegate{ 
				    ca.hide();	
				    StartSearchNumbers selectNumber=new StartSearchNumbers(user);
					selectNumber.Title="手机通讯录匹配";
					NavigationController.PushViewController(selectNumber,true);	
					});
		     	}else{
				  try {
					//读取iPhone通讯录
					string mobiles=string.Empty;
					using ABAddressBook book=new ABAddressBook();
					ABPerson[] people=book.GetPeople();
					foreach(ABPerson person in people)
					{
						ABMultiValue<string> phones=person.GetPhones();
						if(phones.Count>0)
						{
							foreach(ABMultiValueEntry<string> entry in phones)
							{
								string phone=entry.Value;
								//去除非法字符
								phone=phone.Replace("(","");
								phone=phone.Replace("-","");
								phone=phone.Replace(")","");
								phone=phone.Replace(")","");
								phone=phone.Replace(" ","");
								mobiles=mobiles+phone+",";
								// If two contacts share a number, the first name seen is kept, but
								// the number still goes into the upload list twice.
								if(!TxlUsers.ContainsKey(phone))
								{
									// Name parts are joined with no separator, so LastName "Li"
									// and FirstName "Lei" give "LiLei"; a null part adds nothing.
									TxlUsers.Add(phone,person.LastName+person.MiddleName+person.FirstName);
								}
							}
						}
					}
					string url="https://api.carsite.example/1/contacts/get_mobile_user.json";
					if(string.IsNullOrEmpty(mobiles)){
						InvokeOnMainThread(delegate{
						ca.hide();
						Alert.showmsg("您的通讯录为空!");
						});
						return;
					}
					string param="uid="+user.uid+"&mobiles="+Uri.EscapeDataString(mobiles);					
				     JsonValue json_txlbody= NetLibrary.PostData (url, param);
				     UsersReturn result=JsonHelper.ParseJsonToTxlUsersReturn((JsonObject)json_txlbody);					
					 //用通讯录中的姓名替换手机号
					 for(int i=0;i<result.users.Count;i++){		
						// A returned mobile is replaced only when the map holds a non-empty name
						// for it; otherwise the number stays as shown.
						if(!string.IsNullOrEmpty(TxlUsers[result.users[i].mobile])){
						  result.users[i].mobile= TxlUsers[result.users[i].mobile];
						}			  
					}
					 InvokeOnMainThread(delegate{
				     ca.hide();
					  PhoneUsersViewController cc=new PhoneUsersViewController(user,result.users);
					  cc.Title="搜寻结果";
					  NavigationController.PushViewController(cc,true);	
					 });
				} catch (Exception e) {  
					// Any failure hides the overlay and shows the network message.
					InvokeOnMainThread(delegate{
					ca.hide();//关闭对话框
					Alert.showmsg("网络连接失败");
					});
				}				
	     	}									
		}
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();		
			
			ReleaseDesignerOutlets ();
		}
		
		public override void ViewWillAppear (bool animated)
		{
			NavigationController.NavigationBarHidden = false;
		}

		#region 外接接口
		
		[Outlet]
		UITextField txtNumber { get; set; }
		
		[Outlet]
		UIButton btnNext { get; set; }
		
		[Outlet]		
		UIButton btnComplerte { get; set; }

		#endregion		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
