/*
 * Builds a find-friends screen: a MonoTouch.Dialog menu of entry points under a search bar, plus a
 * results table that is shown only while the search bar is editing. Each menu entry either pushes
 * another controller directly or shows the shared activity indicator, does its work on a
 * thread-pool thread, and returns to the main thread to hide the indicator and push the next
 * screen. Typing builds a request URL into tempapi, and ReloadUsers fetches the first page and
 * installs a SearchUserDataSource. That source reads Data_Users, ret.total_number, pageNum and
 * keyword back from this controller to load further pages. ViewDidLoad must run first, because it
 * creates the indicator, dictionaries and views that the handlers use.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Threading;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.Dialog;
using MonoTouch.CoreLocation;
using System.Drawing;

namespace CarWeiboClient
{
	public class FriendController : UIViewController
	{
		/// <summary>
		/// The signed-in user. Its uid goes into every request, and it is passed on to each
		/// controller this screen pushes.
		/// </summary>
		User self;
		
		/// <summary>
		/// Written by LocationDelegate as invariant-culture text and read by NavigateTo to build
		/// the nearby-people query.
		/// </summary>
		String lat;
		String longt;
		
		/// <summary>
		/// The search base URL. keyword keeps the last search text so AddNewRows can request later
		/// pages for the same query.
		/// </summary>
		String api;
		String keyword;
		
		CLLocationManager locMgr;
		/// <summary>
		/// Set once NavigateTo has pushed the nearby screen, so later location callbacks push
		/// nothing more. ArroundPerson clears it for each new request.
		/// </summary>
		Boolean push;
		
		DialogViewController dv;
		
		/// <summary>
		/// The shared activity indicator. Every path that shows it must also hide it, on failure as
		/// well as on success.
		/// </summary>
		CustomActivity ca;
		
		/// <summary>
		/// pageNum is the last search page loaded. It is reset to 1 on each keystroke and raised by
		/// AddNewRows. pageSize is set to 10 in ViewDidLoad.
		/// </summary>
		int pageNum;
		int pageSize;
		
		UILabel labVisits;
		UILabel labFans;
		
		/// <summary>
		/// Record whether each badge label has already been added to View, so SetBadgeValue adds it
		/// at most once.
		/// </summary>
		bool isVisitsAdd;
		bool isFansAdd;
		
		UISearchBar searchBar;
		
		UITableView tableView;
		/// <summary>
		/// URL of the most recent search request. ReloadUsers compares its own URL against this to
		/// drop replies that are no longer current.
		/// </summary>
		String tempapi;
		/// <summary>
		/// Downloaded face images keyed by URL. It is read and written only on the main thread.
		/// </summary>
		Dictionary<string,UIImage> Images;
		public FriendController(ref User user) 
		{
			self = user;
		}
		private class LocationDelegate : CLLocationManagerDelegate
		{	
			
			FriendController userController;			
			public LocationDelegate (FriendController view){	userController = view;	}

			/// <summary>
			/// Uses only the first fix: updates stop before the coordinates are stored.
			/// InvariantCulture keeps '.' as the decimal separator in the query string whatever the
			/// device locale is.
			/// </summary>
			public override void UpdatedLocation (CLLocationManager manager, CLLocation newLocation, CLLocation oldLocation)
			{
				manager.StopUpdatingLocation ();
				
				userController.lat = newLocation.Coordinate.Latitude.ToString (System.Globalization.CultureInfo.InvariantCulture);				
				userController.longt = newLocation.Coordinate.Longitude.ToString (System.Globalization.CultureInfo.InvariantCulture);
				
				userController.NavigateTo ();
			}
		}
		/// <summary>
		/// Search results loaded so far. ReloadUsers replaces the list and AddNewRows appends to
		/// it; it is null until the first search succeeds.
		/// </summary>
		List<User> Data_Users;
		class SearchUserDataSource : UITableViewSource
		{
			private FriendController userController { get; set; }
			
			NSIndexPath selectIndexpath;
			
			private UIImage PlaceholderImage { get; set; }

			/// <summary>
			/// True while a next-page load is running, so repeated taps on the more row start only
			/// one load.
			/// </summary>
			Boolean isadding;
			public SearchUserDataSource (FriendController controller) {
				userController = controller;				
				PlaceholderImage = UIImage.FromFile("Images/nohead_img.png");
				cellcontrollers = new Dictionary<Int32, SearchUserCell>();
				isadding = false;
			}			
			public override int NumberOfSections (UITableView tableView)
			{
			    return 1;
			}
			/// <summary>
			/// Adds one extra "more" row while results remain. With 10 of 25 loaded it returns 11;
			/// with 0 loaded it returns 0; with 25 of 25 it returns 25.
			/// </summary>
			public override int RowsInSection (UITableView tableview, int section)
			{
				int r;
				
				if(userController.Data_Users.Count < userController.ret.total_number)
				{
					if(userController.Data_Users.Count >0)
					{
						r = userController.Data_Users.Count + 1;
					}else
					{
						r = 0;
					}
				}else
				{
					r = userController.Data_Users.Count;
				}	
				
				return r;		
			}
			
			public override float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
			{
				return 50;
			}
			
			/// <summary>
			/// Maps a cell's Tag to the nib controller that owns its outlets, so a dequeued cell
			/// can find its labels again.
			/// </summary>
			Dictionary<Int32, SearchUserCell> cellcontrollers;
			
			/// <summary>
			/// Rows below Data_Users.Count show users. The single extra row allowed by
			/// RowsInSection becomes the centred "more" cell.
			/// </summary>
			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				UITableViewCell r;
				if(indexPath.Row < userController.Data_Users.Count)
				{
					r = tableView.DequeueReusableCell (Environment.TickCount.ToString ());
				
					SearchUserCell controller;
				
				
					// A new cell is loaded from the SearchUserCell nib and tagged with the current
					// tick count. Its controller is stored under that tag, and on reuse the tag is
					// used to look it up again.
					if (r == null) {
						controller = new SearchUserCell ();					
						NSBundle.MainBundle.LoadNib ("SearchUserCell", controller, null);				
						r = controller.cell;
					
						r.Tag = Environment.TickCount;
						if(!cellcontrollers.ContainsKey (r.Tag))
						{
							cellcontrollers.Add (r.Tag, controller);	
						}
					
					} else {					
						controller = cellcontrollers[r.Tag];
					}
				
					r.SelectionStyle = UITableViewCellSelectionStyle.Gray;
					User user;
					user = userController.Data_Users[indexPath.Row];
					controller.labName.Text = user.username;
				
					controller.Btn_Mail.TouchUpInside +=	delegate {
						// Messaging yourself is refused with an alert instead of opening a
						// conversation.
						if(userController.self.uid != user.uid)
						{
							MessageContentController vc = new MessageContentController(user.uid, userController.self, user.image);
							vc.Title = user.username;
							userController.ParentViewController.NavigationController.PushViewController(vc, true);
						}else
						{
							Alert.showmsg("您不能自言自语!");	
						}						
					};
							
					// The placeholder is shown first. GetImage then replaces it, either at once
					// from the cache or later after a download.
					controller.ImageIcon.Image = PlaceholderImage;
					GetImage(controller, user);
					
				}else
				{
					r = tableView.DequeueReusableCell("MoreCell");
					if (r == null) {
						r = new UITableViewCell (UITableViewCellStyle.Default, "MoreCell");
						r.SelectionStyle = UITableViewCellSelectionStyle.None;
					}
					
					r.TextLabel.TextAlignment = UITextAlignment.Center;
					r.TextLabel.Text = "查看更多";
					r.TextLabel.Font = UIFont.FromName ("Helvetica",15);
				}
				
				return r;			
			
			}
			/// <summary>
			/// A cached face is applied synchronously. Otherwise the URL is stored on the cell
			/// controller and fetched on a thread-pool thread.
			/// </summary>
			private void GetImage(SearchUserCell controller, User user)
			{				
				if(userController.Images.ContainsKey(user.face))
				{
					controller.ImageIcon.Image = userController.Images[user.face];	
				}else
				{
					controller.ImageUrl = user.face;
					ThreadPool.QueueUserWorkItem(RequestImage, controller);
				}
				
				
			}
			/// <summary>
			/// Runs on a worker thread and blocks on NSData.FromUrl. If no data comes back, the
			/// placeholder stays. The ContainsKey check stops a duplicate-key exception when two
			/// cells fetch the same face.
			/// </summary>
			private void RequestImage (object sender)
			{	
				SearchUserCell controller = (sender as SearchUserCell);
			    // Run On Background Thread
			    if(controller.ImageIcon!=null)
				{
					NSUrl startUrl = NSUrl.FromString(controller.ImageUrl);
				    NSData imageData = NSData.FromUrl(startUrl);
				    if(imageData==null)
				    	return;

				    // ** IMPORTANT ** To interact with UI elements, must be done on main thread
				    InvokeOnMainThread(delegate {
				        UIImage myImage = UIImage.LoadFromData(imageData);
						controller.ImageIcon.Image = myImage;
						if(!userController.Images.ContainsKey(controller.ImageUrl))
						{
							userController.Images.Add(controller.ImageUrl,controller.ImageIcon.Image);
						}
				        
				    });
				}
		    	
			}

			/// <summary>
			/// A user row pushes that user's profile. The more row starts a background page load,
			/// but only if no load is already running.
			/// </summary>
			public override void RowSelected (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{	
				
				if(indexPath.Row<userController.Data_Users.Count)
				{
					UserViewController vc = new UserViewController(userController.Data_Users[indexPath.Row].uid,userController.self);
					vc.Title = userController.Data_Users[indexPath.Row].username;				
					userController.NavigationController.PushViewController(vc,true);
				}
				else if(! isadding)
				{					
					isadding = true;
					selectIndexpath = indexPath;
					userController.ca.show();
					ThreadPool.QueueUserWorkItem(AddNewRows, tableView);
				}
			}
			
			/// <summary>
			/// Fetches the next page on this worker thread. For example, if pageNum is 1 it
			/// requests page 2, and pageNum is raised only when the reply contains a users list, so
			/// a failed page is requested again on the next tap.
			/// </summary>
			private void AddNewRows (object sender)
			{
				int loadpagenum = userController.pageNum+1;	
				string url =userController.api;
				string para = "?uid="+ userController.self.uid + "&pagesize=" + userController.pageSize + "&keyword="+ Uri.EscapeDataString (userController.keyword) + "&page="+ loadpagenum ;
				// The page is fetched on this worker thread; only the rows are changed on the main thread.
				JsonValue ret = null;
				Exception error = null;
				try {
					ret = NetLibrary.GetData (url + para);
				} catch (Exception e) {
					error = e;
				}
				// Invoke back on the main UI thread, so that we can interact with UI controls
				InvokeOnMainThread (delegate {
					
					UITableView _tableView = (UITableView) sender;
					
					try {
						
						// Overwriting tempapi means that a search still in flight will fail the
						// ReloadUsers comparison and its reply will be dropped.
						userController.tempapi = url + para;
						if (error != null)
							throw error;
								
						UsersReturn usersret = JsonHelper.ParseJsonToUsersReturn ((JsonObject)ret);
							
						if(usersret.users != null)
						{
							for(int j = 0;j<usersret.users.Count;j++)
							{
								userController.Data_Users.Add(usersret.users[j]);
							}
							userController.pageNum ++;									
						}						
						
					}
					catch (Exception) {
						userController.ca.hide();	
						Alert.showmsg("下载数据失败。");
					}						
					
					// This runs after the catch as well, so on failure the table is still
					// reloaded, the indicator hidden and isadding cleared, and the more row can be
					// tapped again.
					_tableView.ReloadData();
					userController.ca.hide();
					isadding = false;
				});
			}
		}
		/// <summary>
		/// Creates the state the other handlers rely on: TxlUsers, the paging values, the image
		/// cache, the indicator and the views.
		/// </summary>
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			TxlUsers = new Dictionary<string, string>();
			pageNum = 1;
			pageSize = 10;
			Images = new Dictionary<string, UIImage>();
			UILabel lab = new UILabel(new RectangleF(10,0,320,24));
			lab.TextColor = UIColor.Black;
			lab.BackgroundColor = UIColor.FromPatternImage(UIImage.FromBundle("Images/head_back"));
			lab.Text = " 我的资料";
			lab.Font = UIFont.FromName("Helvetica",14);	
			
			//				SearchBox
			searchBar = new UISearchBar (new RectangleF (0, 0, 320, 44));		
			
			// The results table is visible only while the search bar is editing. ShouldEndEditing
			// hides it again.
			searchBar.OnEditingStarted +=	delegate {
				searchBar.ShowsCancelButton = true;
				tableView.Hidden = false;
			};
			
			searchBar.CancelButtonClicked += delegate {
				searchBar.ResignFirstResponder ();
			};
			
			searchBar.ShouldEndEditing += delegate {
				searchBar.ShowsCancelButton = false;
				tableView.Hidden = true;
				return true;
			};
			
			searchBar.Placeholder = "输入昵称搜寻好友";			
			
			//				TableView
			tableView = new UITableView (new RectangleF(0,88,320,160));
			api = "http://api.carportal.example/1/search/user.json";							
			
			// Each keystroke starts again at page 1 and queues a new search. ReloadUsers ignores
			// any reply whose URL is no longer tempapi.
			searchBar.TextChanged += delegate {
				pageNum=1;
				keyword = searchBar.Text ;				
				string para = "?uid=" + self.uid + "&pagesize=" + pageSize + "&keyword="+ Uri.EscapeDataString (keyword) + "&page="+ pageNum;
				tempapi = api + para;
				
				ThreadPool.QueueUserWorkItem (ReloadUsers, null);			
			};
			
			tableView.Hidden =true;
			
			//					Content
			isVisitsAdd = false;
			isFansAdd =false;			
			
			RootElement root = new RootElement ("");				

			Section first = new Section(searchBar);
				
			first.Add (new StyledStringElement ("附近的人",startLocation){
				Accessory = UITableViewCellAccessory.DisclosureIndicator, 
				Image =UIImage.FromBundle("Images/img_fj"),
				Font = UIFont.FromName("Helvetica",18)
			});
			first.Add (new StyledStringElement ("同车型的人", SameCarUser){Accessory = UITableViewCellAccessory.DisclosureIndicator, Image =UIImage.FromBundle("Images/img_cx"), Font = UIFont.FromName("Helvetica",18)});
			first.Add (new StyledStringElement ("通讯录", txlPerson){Accessory = UITableViewCellAccessory.DisclosureIndicator,Image =UIImage.FromBundle("Images/img_txl"), Font = UIFont.FromName("Helvetica",18)});
			first.Add (new StyledStringElement ("谁看过我", Visiter){Accessory = UITableViewCellAccessory.DisclosureIndicator, Image =UIImage.FromBundle("Images/img_lookme"), Font = UIFont.FromName("Helvetica",18)});
			first.Add (new StyledStringElement ("可能感兴趣的人",MayInterest){Accessory = UITableViewCellAccessory.DisclosureIndicator, Image =UIImage.FromBundle("Images/img_gxq"), Font = UIFont.FromName("Helvetica",18)});			
			
			
			root.Add(first);
			root.Add(new Section(lab){

				new StyledStringElement(self.username,UserInfo){
				// The own face is downloaded synchronously here. If LoadFace returns null, the
				// null-conditional leaves the row without an image.
				Image =LoadFace(self.face)?.Scale(new SizeF(35,35)),
					Font = UIFont.FromName("Helvetica",16),
					Accessory = UITableViewCellAccessory.DisclosureIndicator
				}
				
				});
			dv = new DialogViewController (UITableViewStyle.Plain, root, true);
			
			// Placed 44 points down so the dialog sits below the 44-point toolbar.
			dv.View.Frame = new RectangleF(0,44,320,436);
			UIToolbar toolbar = new UIToolbar (new RectangleF (0, 0, 320, 44));
				
			toolbar.Items = new UIBarButtonItem[]{
				new UIBarButtonItem (UIBarButtonSystemItem.FlexibleSpace),
				new UIBarButtonItem (){Style = UIBarButtonItemStyle.Plain,Title = "找朋友"},
				new UIBarButtonItem (UIBarButtonSystemItem.FlexibleSpace)
			};
			toolbar.Items[1].Clicked +=	delegate {
				
			};
			
			
			// Only the first character of the version is compared. "4.3" takes the layer-contents
			// branch, while "5.1" and also "10.0" take SetBackgroundImage.
			String systemVersion = UIDevice.CurrentDevice.SystemVersion.Substring(0,1);
						
			if(systemVersion != "4")
			{
				toolbar.SetBackgroundImage(UIImage.FromBundle("Images/title_back"),UIToolbarPosition.Any,UIBarMetrics.Default);	
			}else
			{
				UIImage itemimg=UIImage.FromBundle("Images/title_back");
				toolbar.Layer.Contents = itemimg.CGImage;
			}
			
			// Order sets the stacking: the results table is drawn over the dialog, and the
			// toolbar, added last, is drawn over both.
			this.View.AddSubview (dv.View);
			this.View.AddSubview (tableView);
			
			ca = new CustomActivity(View);
			this.NavigationItem.Title = "找朋友";
			this.View.AddSubview (toolbar);	
		}
		
		void SameCarUser()
		{
			// The user's series is used both as the query value and as the title of the pushed
			// screen.
			string api = "http://api.carportal.example/1/friendships/car.json?uid=" + self.uid + "&name=" + self.series;						
			UserPresentViewController vc = new UserPresentViewController(api,self,3);
			
			vc.Title = self.series;
			NavigationController.PushViewController (vc, true);
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			locMgr = null;
			dv = null;
			searchBar.Dispose ();
		}
		
		//Custom UI Method
		UIImage LoadFace (String url)
		{
			try {			
				NSUrl startUrl = NSUrl.FromString(url);
			    NSData imageData = NSData.FromUrl(startUrl);
				
				return UIImage.LoadFromData(imageData);	
			} catch (Exception) {
                return null;
			}
			
		}
		
		//GPS
		public void NavigateTo ()
		{
			ca.hide ();
			locMgr.StopUpdatingLocation ();	
			
			if(!push)
			{			
				string api = " http://api.carportal.example/1/lbs/get_around_people.json?long=" + longt + "&lat=" + lat + "&uid=" + self.uid;
						
				push = true;
				ArroundViewController vc = new ArroundViewController(api,self);
				vc.Title = "附近的人";
				NavigationController.PushViewController (vc, true);
			}			
		}
		
		
		//Start GPS
		private void startLocation ()
		{
			ca.show ();
			
			ThreadPool.QueueUserWorkItem (ArroundPerson, null);
		}
		
		/// <summary>
		/// Although it is queued to the thread pool, all of its work runs on the main thread, where
		/// the location manager is created and started. DesiredAccuracy is 100 metres.
		/// </summary>
		public void ArroundPerson (object state)
		{					
			InvokeOnMainThread(delegate {
				
				if (CLLocationManager.LocationServicesEnabled) {
					locMgr = new CLLocationManager ();
					locMgr.DesiredAccuracy = 100;	//minimum Accuracy in Meters
					locMgr.Delegate = new FriendController.LocationDelegate (this);	
					locMgr.StartUpdatingLocation ();
					push = false;
				}
				else
				{
					ca.hide ();
					Alert.showmsg ("定位服务尚未开启!");
				}
				
			});
			
		}
		
		//人脉
		private void txlPerson ()
		{	
			// Without a stored mobile number, a setup screen is pushed instead of matching
			// contacts.
			if(string.IsNullOrEmpty(self.mobile)){
				StartPersonNumber	starvc = new StartPersonNumber(ref self,false);
				starvc.Title = "手机通讯录匹配";
				NavigationController.PushViewController(starvc,true);
				return;
			}

			
			ca.show ();
			ThreadPool.QueueUserWorkItem (MatchContacts, null);	
			
		}
		/// <summary>
		/// Maps a normalised phone number to the contact's last, middle and first names joined
		/// together. The first contact seen for a number keeps the entry, and entries remain across
		/// runs.
		/// </summary>
		Dictionary<string,string> TxlUsers;
		
		/// <summary>
		/// Reads every contact's phones, uploads them as one comma-separated list, then replaces
		/// each matched user's mobile with the local contact name before pushing the results
		/// screen.
		/// </summary>
		private void MatchContacts (object state)
		{
			// The address book is read and uploaded on this worker thread; the screen is changed on
			// the main thread.
				try {
					//获取手机通讯花名册
					string mobiles =string.Empty;
					using MonoTouch.AddressBook.ABAddressBook book = new MonoTouch.AddressBook.ABAddressBook();
					MonoTouch.AddressBook.ABPerson[] people =book.GetPeople();
					
					foreach(MonoTouch.AddressBook.ABPerson person in people)
					{
						MonoTouch.AddressBook.ABMultiValue<string> phoneNums = person.GetPhones();
						if(phoneNums.Count>0)
						{
							foreach( MonoTouch.AddressBook.ABMultiValueEntry<string> phone in phoneNums)
							{						
								// Brackets, dashes and spaces are removed, so "(12) 34-56" becomes
								// "123456".
								string number = phone.Value;
								number = number.Replace("(","");
								number = number.Replace("-","");								
								number = number.Replace(")","");
								number = number.Replace(")","");
								number = number.Replace(" ","");
								// Each number is followed by a comma, so two numbers give
								// "123,456," with a trailing comma.
								mobiles += (number + ",");
								
								if(!TxlUsers.ContainsKey(number))
								{
									TxlUsers.Add(number, person.LastName+person.MiddleName+person.FirstName);
								}
								
							}
						}					
						
					}
					
					
					
					
					//上传
					string api = "https://api.carportal.example/1/contacts/get_mobile_user.json";

					// No phone numbers at all means nothing is uploaded. An alert is shown
					// instead.
					if(string.IsNullOrEmpty(mobiles))
					{
						InvokeOnMainThread(delegate {
						ca.hide ();
						Alert.showmsg ("您的通讯录为空!");
						});
						return;
					}
													
					string para = "uid=" +self.uid + "&mobiles=" + Uri.EscapeDataString(mobiles);
					
					JsonValue ret = NetLibrary.PostData(api,para);
					UsersReturn userreturn = JsonHelper.ParseJsonToTxlUsersReturn((JsonObject)ret);
					
					//搜寻后台匹配手机号
					
					for(int i = 0 ;i< userreturn.users.Count;i++)
					{
						
						// A matched mobile is shown as the contact's name, unless that name is
						// empty.
						if(!String.IsNullOrEmpty(TxlUsers[userreturn.users[i].mobile]))
						{
							userreturn.users[i].mobile = TxlUsers[userreturn.users[i].mobile];
						}
					}
					
					
					
					InvokeOnMainThread(delegate {
					ca.hide ();
					PhoneUsersViewController vc = new PhoneUsersViewController(self,userreturn.users);
					vc.Title = "搜寻结果";
					NavigationController.PushViewController (vc, true);
					});
				} catch (Exception) {
					// Any failure in reading, uploading or parsing ends up here and hides the
					// indicator before the alert.
					InvokeOnMainThread(delegate {
					ca.hide();
					Alert.showmsg("下载数据失败");
					});
				}
			
		}
		
		/// <summary>
		/// The visitors badge is hidden when the screen is opened. The queued work only returns to
		/// the main thread to push it.
		/// </summary>
		private void Visiter ()
		{
			ca.show ();
			ThreadPool.QueueUserWorkItem (asynVisitor, null);
			
			if (labVisits != null) {
				labVisits.Hidden = true;
			}				
			
		}
		/// <summary>
		/// Builds the visitors request for the current user and pushes a UserPresentViewController
		/// with mode 1.
		/// </summary>
		private void asynVisitor (object state)
		{
			InvokeOnMainThread(delegate {
				try {
					string api = "http://api.carportal.example/1/friendships/visitors.json?uid="+self.uid;						
					UserPresentViewController vc = new UserPresentViewController(api,self,1);
					vc.Title = "谁看过我";
						
					ca.hide ();
					NavigationController.PushViewController (vc, true);
				} catch (Exception) {
					ca.hide();
					Alert.showmsg("获取数据失败");
				}
			});
			
		}
		
		//可能认识的人
		private void MayInterest ()
		{
			// Hides the fans badge only if it has already been added to the view. The pushed
			// screen uses mode 2.
			ca.show ();
			ThreadPool.QueueUserWorkItem (asynInterest, null);
						
			if (isFansAdd) {
				labFans.Hidden = true;
			}			
			
		}
		private void asynInterest (object state)
		{
			InvokeOnMainThread(delegate {
				try {
					string api = "http://api.carportal.example/1/suggestions/users/may_interested.json?uid="+self.uid;						
					UserPresentViewController vc = new UserPresentViewController(api,self,2);
					vc.Title = "可能感兴趣的人";
						
					ca.hide ();
					NavigationController.PushViewController (vc, true);
				} catch (Exception) {
					ca.hide ();
					Alert.showmsg("获取数据失败");
				}
			});
		}
		
		//我的资料
		private void UserInfo ()
		{
			// Opening your own profile also hides the fans badge.
			if (labFans != null) {
				labFans.Hidden = true;
			}
			UserViewController vc = new UserViewController(self.uid,self);
			vc.Title = self.username;
			NavigationController.PushViewController (vc, true);	
		}
		
		UsersReturn ret;
		/// <summary>
		/// Fetches and parses one page synchronously, and exceptions reach the caller. The local
		/// ret is separate from the field, so total_number is not changed.
		/// </summary>
		private List<User> GetUsers (string api)
		{		
			try {					
				JsonValue json = NetLibrary.GetData (api);
				
				UsersReturn ret = JsonHelper.ParseJsonToUsersReturn ((JsonObject)json);
				
				return  ret.users;			
				
			} catch (Exception e) {
				throw e;
			}
		}
		
		/// <summary>
		/// Handles one search. The network call runs on this worker thread, and the parse and the
		/// table update run on the main thread.
		/// </summary>
		private void ReloadUsers (object state)
		{				
			// The search runs on this worker thread; only the table is changed on the main thread.
			string searched = tempapi;
			JsonValue json = null;
			Exception error = null;
			try {
				json = NetLibrary.GetData (searched);
			} catch (Exception e) {
				error = e;
			}
			InvokeOnMainThread(delegate {
			if (searched != tempapi)
				return; // a later keystroke has started a newer search
			// ret is replaced before parsing, so RowsInSection reads a fresh UsersReturn even when
			// the request fails.
			ret = new UsersReturn();
			
			try {
				// Clearing the source first leaves the table empty if the request or the parse
				// fails.
				tableView.Source = null;
				tableView.ReloadData ();
				if (error != null)
					throw error;
				
				ret = JsonHelper.ParseJsonToUsersReturn ((JsonObject)json);
				
				Data_Users = ret.users;									
				
				SearchUserDataSource ds = new SearchUserDataSource(this);
				
				tableView.Source = ds;
				
				tableView.ReloadData();
				
			}catch (Exception) {
				Alert.showmsg("下载数据失败");
			}
			});
		}
		
		public override void ViewWillAppear (bool animated)
		{			
			
		}
		//for Badge Number
		public void SetBadgeValue (string Visits, string Fans)
		{
			if(Visits!="0")
			{
				if(labVisits==null)
				{				
					labVisits = new UILabel(new RectangleF(270,230,21,15));
					
					labVisits.Font = UIFont.FromName("Helvetica",12);
					labVisits.TextAlignment = UITextAlignment.Center;
					labVisits.TextColor = UIColor.White;						
					labVisits.BackgroundColor  = UIColor.FromPatternImage(UIImage.FromBundle("Images/tips_back"));
					
					
				}
				labVisits.Text = Visits;
				labVisits.Hidden = false;
				if(!isVisitsAdd){
					View.AddSubview(labVisits);
	 				isVisitsAdd=true;
				}
			}
			
			
			if(Fans!="0")
			{
				if(labFans==null)
				{
					labFans = new UILabel(new RectangleF(270,342,21,15));	
					labFans.Font = UIFont.FromName("Helvetica",12);
					labFans.TextAlignment = UITextAlignment.Center;
					labFans.TextColor = UIColor.White;
					labFans.BackgroundColor  = UIColor.FromPatternImage(UIImage.FromBundle("Images/tips_back"));					
				}
				labFans.Text = Fans;
				labFans.Hidden = false;				
				if(!isFansAdd){
					View.AddSubview(labFans);
					isFansAdd = true;
				}
			}
		}
	}
}
