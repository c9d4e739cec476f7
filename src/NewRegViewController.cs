/*
 * Collects an email address, user name, password and confirmation in a grouped form, and registers
 * a new account when the Next button is tapped. The tap shows a progress overlay and queues
 * btn_Actions on the thread pool. That method runs CheckValue on the main thread, posts the
 * escaped fields to the account-create endpoint from the worker thread, then returns to the main
 * thread to read the reply. A return code of "100" saves the new user's uid and user name in
 * NSUserDefaults and pushes the profile-completion screen; any other code shows the server's
 * message.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.Dialog;
using System.Text.RegularExpressions;
using System.Json;
using System.Threading;

namespace CarWeiboClient
{
	public class NewRegViewController : DialogViewController {
		/// <summary>
		/// Read by CheckValue and btn_Actions, and disposed in ViewDidUnload.
		/// </summary>
		EntryElement emailElement, nameElement, pwdElement,confirmElement;
		/// <summary>
		/// A new overlay is made on each Next tap. It stays null until the first tap, which is why
		/// ViewDidUnload checks it.
		/// </summary>
		CustomActivity ca;
		public NewRegViewController ( )
			: base (UITableViewStyle.Grouped,null)
		{			
			emailElement = new EntryElement ("邮箱地址", "example@mail.com", string.Empty);
			nameElement= new EntryElement ("用户名", "4-30位字符", string.Empty);
			pwdElement=new EntryElement ("密码", "不少于6位", string.Empty,true);			
			confirmElement=new EntryElement ("确认密码", "再次输入密码", string.Empty,true);
			
			Section section = new Section ("", "邮箱可以用来登录车主微博，是取回密码的唯一凭证，请确保邮箱有效和填写正确");
					
			section.Add (emailElement);
			section.Add (nameElement);
			section.Add (pwdElement);
			section.Add (confirmElement);
			
			Root = new RootElement ("");
			Root.Add (section);		
			
			UIButton btnNext = new UIButton(new RectangleF(0, 0, 60,29));
			btnNext.SetBackgroundImage( UIImage.FromBundle("Images/next_nav"), UIControlState.Normal);
			btnNext.TouchUpInside +=  delegate {		
				ca=new CustomActivity(View);					
				ca.show();					
				ThreadPool.QueueUserWorkItem(btn_Actions);		
			};
			UIBarButtonItem right_off = new UIBarButtonItem(btnNext);
			NavigationItem.SetRightBarButtonItem (right_off, true);
			
			UIButton btnBack = new UIButton(new RectangleF(0, 0, 50,29));
			btnBack.SetBackgroundImage( UIImage.FromBundle("Images/back_nav"), UIControlState.Normal);
			btnBack.TouchUpInside +=  delegate {				
			    NavigationController.PopViewControllerAnimated(true);		
			};
			UIBarButtonItem back_off = new UIBarButtonItem(btnBack);
			NavigationItem.SetLeftBarButtonItem (back_off, true);
			
			View.BackgroundColor=UIColor.FromRGB(238, 246, 255);			
		}
		public override void ViewWillAppear (bool animated)
		{
			NavigationController.NavigationBarHidden = false;
		}
		public bool IsEmail(string str_Email) //检查邮箱地址格式   
        {  
		    return Regex.IsMatch(str_Email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");   
        }  
		
		   
		private void btn_Actions (object sender)
	    {
				bool valid = false;
				// InvokeOnMainThread waits for the delegate to finish, so valid is set before the
				// test below; CheckValue shows alerts, so it runs on the main thread.
				InvokeOnMainThread (delegate { valid = CheckValue (); });
				// The request runs on this worker thread; the main thread only shows its result.
				Exception error = null;
						    JsonValue json_reg=null;
					if(valid){//验证成功
						    String emailaddress=emailElement.Value;
					    	String pwd=pwdElement.Value;
					    	String username=nameElement.Value;
					    	string url = "https://api.carsite.example/1/account/create.json?";//用户注册					   
					    
						    // Each value is escaped so that a '&' or '=' in a password cannot
						    // split the form body.
						    string param = "username="+Uri.EscapeDataString(username)+"&email="+Uri.EscapeDataString(emailaddress)+"&password="+Uri.EscapeDataString(pwd)+"&from=iphone";
						    // The exception is kept, not shown, because alerts must be raised from
						    // the main-thread block below.
						    try {
						       json_reg= NetLibrary.PostData (url, param);
						    } catch (Exception e) {
						       error = e;
						    }
					}
				InvokeOnMainThread (delegate {
					if(valid){
						    try {
						       if (error != null)
						           throw error;
								LoginReturn lr = JsonHelper.ParseJsonToLoginReturn ((JsonObject)json_reg);
								if (lr.ret=="100") {
									ca.hide();//隐藏进度条
									Alert.showmsg("注册成功!");
									User user=lr.user;
									NSUserDefaults.StandardUserDefaults.SetString (user.uid, "uid");
					                NSUserDefaults.StandardUserDefaults.SetString (user.username, "userName");
									//跳转到个人信息填写页面
									CompleateProfileViewController cpv=new CompleateProfileViewController(user);
									cpv.Title="个人资料填写";
									NavigationController.PushViewController(cpv,true);																		
								} else {
									Alert.showmsg(lr.msg);//提示信息
								}								
						    } catch (Exception e) {  
								Alert.showmsg(e is System.Net.WebException ? "连接超时，请稍候重试" : "获取数据失败");  
							} 
				    }
					// Runs on every path, including invalid input, so the overlay never stays on
					// screen.
					ca.hide();//隐藏进度条
			});
		}
		//验证信息填写是否完善
		public bool CheckValue(){
			 String emailaddress=emailElement.Value;	   
			 if(string.IsNullOrEmpty(emailaddress)){
					Alert.showmsg("请输入常用邮箱");
					return false;
			 }
			 if(!IsEmail(emailaddress)){
					Alert.showmsg("请输入正确的邮箱地址");
					return false;
			 }
			 String username=nameElement.Value;
			 
			 if(string.IsNullOrEmpty(username)){
					Alert.showmsg("用户名不能为空");
					return false;
			 }
			 String pwd=pwdElement.Value;
			 if(string.IsNullOrEmpty(pwd)){
					Alert.showmsg("密码不能为空");
					return false;
			 }
			 if(pwd.Length<6){
					Alert.showmsg("密码不能少于6位");
					return false;
			 }
			 string confirmpwd=confirmElement.Value;
			 if(string.IsNullOrEmpty(confirmpwd)){
					Alert.showmsg("请再次输入密码");
					return false;
			 }
			 if(pwd!=confirmpwd){
					Alert.showmsg("两次输入的密码不一致");
					return false;
			 }
			 return true;
		}
		
		/// <summary>
		/// Disposes the four entry elements and, if a tap ever created it, the overlay.
		/// </summary>
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();	
			emailElement.Dispose();	
	        nameElement.Dispose();
	        pwdElement.Dispose();
	        confirmElement.Dispose();
	        if (ca != null)
	            ca.Dispose();
		}
	}
}
