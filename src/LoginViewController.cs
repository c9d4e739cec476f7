/*
 * Runs the login screen: its buttons push the registration and password-recovery screens or start
 * a login. A login tap queues LoginFunc on the thread pool. LoginFunc checks the trimmed fields on
 * the main thread, posts the form from the worker, then returns to the main thread to parse the
 * reply. On ret "100" it queues the push-token upload, saves the user and pushes the main tab
 * screen; otherwise it shows the server's msg.
 */
using System;
using System.Json;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
namespace CarWeiboClient
{
		public partial class LoginViewController : UIViewController
		{
				private CustomActivity ca;
				public LoginViewController () : base ("LoginViewController", null)
				{
				}

				public override void DidReceiveMemoryWarning ()
				{
						// Releases the view if it doesn't have a superview.
						base.DidReceiveMemoryWarning ();
				}

				public override void ViewDidLoad ()
				{
						base.ViewDidLoad ();
						View.BackgroundColor = UIColor.FromPatternImage (UIImage.FromBundle ("Images/login_back"));
						UIApplication.SharedApplication.SetStatusBarHidden (false, true);
						btnRegist.TouchUpInside += delegate(object sender, EventArgs e) {
								NewRegViewController ra = new NewRegViewController ();
								ra.Title = "车主微博注册";
								this.NavigationController.PushViewController (ra, true);
						};
						btn_forget.TouchUpInside += delegate {
								GetPwdBackViewController ra = new GetPwdBackViewController ();
								ra.Title = "找回密码";
								this.NavigationController.PushViewController (ra, true);
						};
						btnLogin.SetBackgroundImage (UIImage.FromBundle ("Images/login_nav_a"), UIControlState.Normal);
						btnLogin.SetBackgroundImage (UIImage.FromBundle ("Images/login_nav_b"), UIControlState.Highlighted);
						btnRegist.SetBackgroundImage (UIImage.FromBundle ("Images/reg_nav_a"), UIControlState.Normal);
						btnRegist.SetBackgroundImage (UIImage.FromBundle ("Images/reg_nav_b"), UIControlState.Highlighted);
						// Created here, not in the constructor, because it takes View, which
						// exists only after loading; ViewDidUnload disposes it.
						ca = new CustomActivity (View);
						btnLogin.TouchUpInside += 
						delegate {
								ca.show ();
								txtPwd.ResignFirstResponder ();
								txtUserName.ResignFirstResponder ();
								// Moves the request off the main thread; LoginFunc reaches the UI
								// only through InvokeOnMainThread.
								System.Threading.ThreadPool.QueueUserWorkItem (LoginFunc);
						};
				}
				void LoginFunc (object sender)
				{
						string url = "https://api.carowners.example/1/account/dologin.json";
						string parameterizedString = string.Empty;
						// InvokeOnMainThread waits for this delegate to finish, so
						// parameterizedString is set before the check below reads it. A field
						// holding only spaces counts as empty, and the early return leaves the
						// string empty, which stops the worker.
						this.InvokeOnMainThread (delegate {
								if (string.IsNullOrEmpty (txtUserName.Text.Trim ())) {
										ca.hide ();
										txtUserName.BecomeFirstResponder ();
										Alert.showmsg ("请输入用户名");
										return;
								} else if (string.IsNullOrEmpty (txtPwd.Text.Trim ())) {
										ca.hide ();
										txtPwd.BecomeFirstResponder ();
										Alert.showmsg ("请输入密码");
										return;
								}
								// Example: a user name " a b " is trimmed to "a b" and escaped to
								// "a%20b", giving "username=a%20b&password=…".
								parameterizedString = "username=" + Uri.EscapeDataString (txtUserName.Text.Trim ()) + "&password=" + Uri.EscapeDataString (txtPwd.Text.Trim ());
						});
						if (parameterizedString == string.Empty)
								return;
						// The request runs on this worker thread; the main thread only shows its result.
						JsonValue jv = null;
						Exception error = null;
						try {
								//登陆
								jv = NetLibrary.PostData (url, parameterizedString);
						} catch (Exception e) {
								error = e;
						}
						// A network failure caught on the worker is rethrown here, so one catch
						// handles it along with parse errors and a failed cast of the reply to
						// JsonObject.
						this.InvokeOnMainThread (delegate {
								try {
										if (error != null)
												throw error;
										LoginReturn lr = JsonHelper.ParseJsonToLoginReturn ((JsonObject)jv);
										ca.hide ();
										if (lr.ret == "100") {
												//上传pushbind
												System.Threading.ThreadPool.QueueUserWorkItem (UpLoadBind, lr.user.uid);
												//保存
												SaveUserInfo (lr.user);
												//显示主页
												TabMainScreen tm = new TabMainScreen (ref lr.user);
												this.NavigationController.PushViewController (tm, true);
										} else {
												Alert.showmsg (lr.msg);
										}
								} catch (Exception e) {
										ca.hide ();
										// A WebException gets a retry-later text; any other
										// failure gets a generic one.
										Alert.showmsg (e is System.Net.WebException ? "连接超时，请稍候重试" : "获取数据失败");
								}
						});
				}

				void SaveUserInfo (User user)
				{
						// Stores profile fields but not the password; all five notification flags
						// are reset to true on each successful login.
						NSUserDefaults.StandardUserDefaults.SetBool (true, "isLogin");
						NSUserDefaults.StandardUserDefaults.SetString (user.uid, "uid");
						NSUserDefaults.StandardUserDefaults.SetString (user.mobile, "mobile");
						NSUserDefaults.StandardUserDefaults.SetString (user.username, "userName");
						NSUserDefaults.StandardUserDefaults.SetString (user.face, "face");
						NSUserDefaults.StandardUserDefaults.SetString (user.domain, "domain");
						NSUserDefaults.StandardUserDefaults.SetString (user.gender, "gender");
						NSUserDefaults.StandardUserDefaults.SetString (user.series, "series");
						NSUserDefaults.StandardUserDefaults.SetBool (true, "isMail");
						NSUserDefaults.StandardUserDefaults.SetBool (true, "isComment");
						NSUserDefaults.StandardUserDefaults.SetBool (true, "isFans");
						NSUserDefaults.StandardUserDefaults.SetBool (true, "isAtMe");
						NSUserDefaults.StandardUserDefaults.SetBool (true, "isNews");
				}

				void UpLoadBind (object state)
				{
								string uid = state as string;
								// Nothing is sent when no token is stored under PushDeviceToken,
								// and a null uid is sent as an empty value. A failed post is
								// swallowed, so the login that already succeeded is unaffected.
								string deviceToken = NSUserDefaults.StandardUserDefaults.StringForKey ("PushDeviceToken");
								if (string.IsNullOrEmpty (deviceToken)) {
										return;
								}
								try {
										//访问网络，上传push用的bind
										string url = "https://api.carowners.example/1/account/token.json";
										string param = "uid=" + Uri.EscapeDataString (uid ?? string.Empty) + "&token=" + Uri.EscapeDataString (deviceToken);
										NetLibrary.PostData (url, param);
								} catch (Exception) {
								}
				}
				public override void ViewDidUnload ()
				{
						base.ViewDidUnload ();
						this.ca.Dispose ();

						ReleaseDesignerOutlets ();
				}

				public override void ViewWillAppear (bool animated)
				{
						base.ViewWillAppear (animated);
						// Runs on every appearance, so the bar is hidden and the user name field
						// takes focus each time this screen returns.
						this.NavigationController.NavigationBarHidden = true;
						txtUserName.BecomeFirstResponder ();
				}
		}
}
