/*
 * Gives the user a search button that uploads every phone number in the device address book and
 * lists the accounts that match. The tap shows the overlay and queues UpLoadData. That method
 * joins all numbers into one comma-terminated string, strips brackets, hyphens and spaces, and
 * posts it with the user's uid. It then pushes PhoneUsersViewController with the parsed users on
 * the main thread. Skip pushes the main tab screen, and back pops.
 */
using System;
using System.Drawing;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.AddressBook;

using System.Json;
using System.Threading;

namespace CarWeiboClient
{
	[Register ("StartSearchNumbers")]
	public class StartSearchNumbers : UIViewController
	{
		//用户对象
		User user;
		/// <summary>
		/// Created in ViewDidLoad and shared by the search handler and the worker thread.
		/// </summary>
		CustomActivity ca;
	
		public StartSearchNumbers (User _user) : base ("StartSearchNumbers", null)
		{
			user=_user;
		}
	
		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();			
		}
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();	
			//导航条回退，前进按钮
			UIButton btnSkip = new UIButton(new RectangleF(0, 0, 60,29));
			btnSkip.SetBackgroundImage( UIImage.FromBundle("Images/skip_nav"), UIControlState.Normal);
			btnSkip.TouchUpInside +=  delegate {				
				//加载首页				
			    TabMainScreen  mt=new TabMainScreen(ref user);
	            NavigationController.PushViewController(mt,true);
			};
			UIBarButtonItem rg_off = new UIBarButtonItem(btnSkip);
			NavigationItem.SetRightBarButtonItem (rg_off, true);
			UIButton btnBack = new UIButton(new RectangleF(0, 0, 50,29));
			btnBack.SetBackgroundImage( UIImage.FromBundle("Images/back_nav"), UIControlState.Normal);
			btnBack.TouchUpInside +=  delegate {				
			    NavigationController.PopViewControllerAnimated(true);			    
			};
			UIBarButtonItem back_off = new UIBarButtonItem(btnBack);
			NavigationItem.SetLeftBarButtonItem (back_off, true);
			ca=new CustomActivity(View);
		
			// btnSearch is connected from the nib, so it is used only after base.ViewDidLoad.
			btnSearch.SetBackgroundImage(UIImage.FromBundle ("Images/search_nav_a"), UIControlState.Normal);
			btnSearch.SetBackgroundImage(UIImage.FromBundle ("Images/search_nav_b"), UIControlState.Selected);
			btnSearch.TouchUpInside+=delegate {
				ca.show();
				ThreadPool.QueueUserWorkItem(UpLoadData);
			};		
		}
		//上传数据
		private void UpLoadData(object sender)
		{
			// The address book is read and uploaded on this worker thread; the screen is changed on
			// the main thread.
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
											// Numbers are joined before cleaning. For example,
											// "(555) 123" and "999" become "(555) 123,999," and
											// then "555123,999,". The trailing comma is kept.
											mobiles=mobiles+entry.Value+",";
										}
									}
								}
							    string url="https://api.carsite.example/1/contacts/get_mobile_user.json";
								//去除非法字符
								mobiles=mobiles.Replace("(","");
								mobiles=mobiles.Replace("-","");
								mobiles=mobiles.Replace(")","");
								mobiles=mobiles.Replace(")","");
								mobiles=mobiles.Replace(" ","");
								// Also covers an address book with no numbers. The return skips
								// the final hide below, so the overlay is hidden here.
								if(string.IsNullOrEmpty(mobiles)){
									InvokeOnMainThread(delegate{
									ca.hide();
									Alert.showmsg("您的通讯录为空!");
									});
									return;
								}
				                // The number list is escaped because its commas go inside one form
				                // field.
				                string param="uid="+user.uid+"&mobiles="+Uri.EscapeDataString(mobiles);				
				                JsonValue json_txlbody= NetLibrary.PostData (url, param);
				                UsersReturn result=JsonHelper.ParseJsonToTxlUsersReturn ((JsonObject)json_txlbody);
				
								InvokeOnMainThread(delegate{
								PhoneUsersViewController cc=new PhoneUsersViewController(user,result.users);
								cc.Title="搜寻结果";
								NavigationController.PushViewController(cc,true);	
								});
					
					
								} catch (Exception e) {  
									// Any failure, whether reading contacts, the request or
									// parsing, shows the same message.
									InvokeOnMainThread(delegate{ Alert.showmsg("上传数据失败"); });
								}
					            // Reached after success or after the catch, so the overlay is
					            // hidden once the work is done.
					            InvokeOnMainThread(delegate{ ca.hide(); });
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			ca.Dispose();
			
			ReleaseDesignerOutlets ();
		}
		public override void ViewWillAppear (bool animated)
		{
			NavigationController.NavigationBarHidden = false;
		}

		#region 外接接口		
		/// <summary>
		/// Connected from the nib; its handlers are attached in ViewDidLoad.
		/// </summary>
		[Outlet]		
		UIButton btnSearch { get; set; }

		#endregion		
		void ReleaseDesignerOutlets ()
		{
		}
		
	}
}
