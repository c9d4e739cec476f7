/*
 * Shows a paged list of users in a table, with the kind of list chosen by listType when the
 * controller is made. ViewDidLoad builds the address of the first page and queues loadUsers.
 * loadUsers fetches on a pool thread, then on the main thread fills Data_Users and currentTotal
 * and installs one of three nested table sources. Each source reads the controller's fields
 * directly: while fewer users are held than the total, a "查看更多" (view more) row follows them, and
 * tapping it fetches the next page and appends it. Tapping a user row pushes a UserViewController
 * for that user. Two sources share the controller's Images cache for pictures, while the third
 * stores each picture on its User and downloads pictures one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Json;
using System.Drawing;
using System.Runtime.CompilerServices;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name.
    /// </summary>
    [Register("UserPresentViewController")]
	public class UserPresentViewController : UITableViewController
	{
		/// <summary>
		/// Base request address; page parameters are appended to it for every fetch, and it is
		/// never changed itself.
		/// </summary>
		private string api;
		/// <summary>
		/// Full address of the most recently requested page, set in ViewDidLoad and replaced by
		/// each more-rows fetch, even one that fails.
		/// </summary>
		private string tempapi;
		/// <summary>
		/// Users loaded so far, in page order; it is only read by a table source, and a source is
		/// installed only after this list is set.
		/// </summary>
		private List<User> Data_Users;
		/// <summary>
		/// The user of this screen, passed to each pushed UserViewController and used as the
		/// follower in follow requests.
		/// </summary>
		private User self;
		/// <summary>
		/// Picks the table source in loadUsers: 1, 2 or 3; any other value leaves the table without
		/// a source.
		/// </summary>
		private int listType;

		/// <summary>
		/// Pictures keyed by face address, shared by the visitor and same-car sources; it is read
		/// and written only on the main thread.
		/// </summary>
		private Dictionary<string, UIImage> Images;

		/// <summary>
		/// Last page appended; it starts at 1 and rises by one for each more-rows reply that
		/// carries a user list.
		/// </summary>
		private int pageNum;
		private int pageSize;
		/// <summary>
		/// Total reported by the server; comparing it with Data_Users.Count decides whether the
		/// view-more row is shown.
		/// </summary>
		private int currentTotal;
		
		private CustomActivity ca;
		
		/// <summary>
		/// Only stores its arguments; nothing is fetched until ViewDidLoad.
		/// </summary>
		public UserPresentViewController (string _api,User user,int _listType) : base ("UserPresentViewController", null)
		{
			this.api=_api;
			this.self=user;
			this.listType=_listType;
		}

		public override void DidReceiveMemoryWarning ()
		{
			base.DidReceiveMemoryWarning ();
		}
		
        public override void ViewDidLoad ()
        {
            base.ViewDidLoad ();
			ca = new CustomActivity(this.View);  
			// The indicator is shown before the fetch is queued, and loadUsers hides it on the
			// main thread.
			ca.show();
			this.pageNum=1;
			this.pageSize=10;
			this.Images=new Dictionary<string, UIImage>();
			// With pageSize 10 and pageNum 1 this appends "&count=10&page=1", so api must already
			// carry a query string.
			tempapi=api+"&count="+pageSize.ToString()+ "&page=" + pageNum;
			// The first page is fetched off the main thread so the view appears without waiting on
			// the network.
			ThreadPool.QueueUserWorkItem(loadUsers,null);
			UIButton btn_back=new UIButton(new RectangleF(0,0,50,29));
			btn_back.SetBackgroundImage(UIImage.FromBundle("Images/back_nav"),UIControlState.Normal);
			btn_back.TouchUpInside+=delegate {
				this.NavigationController.PopViewControllerAnimated(true);
			};
			UIBarButtonItem backBtn = new UIBarButtonItem(btn_back);
			this.NavigationItem.SetLeftBarButtonItem(backBtn,true);
			TableView.BackgroundColor=UIColor.FromRGB(238,246,255);
        }
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();

			ReleaseDesignerOutlets ();
		}

		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);
            // The bar is shown on every appearance, whatever state the previous screen left it in.
            this.NavigationController.NavigationBarHidden=false;
		}
		
		private void loadUsers(object state)
		{  
			// The list is fetched on this worker thread; only the table is changed on the main thread.
			JsonValue json = null;
			Exception error = null;
			try {
				json = NetLibrary.GetData(tempapi);
			} catch (Exception e) {
				error = e;
			}
			InvokeOnMainThread (delegate {
				UsersReturn ur=new UsersReturn();
				try{
					// Clearing the source and reloading before parsing leaves the table empty if
					// parsing fails, instead of showing rows from an old source.
					TableView.Source=null;
					TableView.ReloadData();
					// Rethrowing the worker's error here sends network failures and parse failures
					// to the same alert.
					if (error != null)
						throw error;
					ur = JsonHelper.ParseJsonToUsersReturn((JsonObject)json);
					Data_Users=ur.users;
					this.currentTotal=ur.total_number;
					switch(listType){
					 case 1:
					TableView.Source = new VisitorDataSource(this);
					break;
					 case 2:
					TableView.Source = new InterestDataSource(this);
					break;
					 case 3:
					TableView.Source=new SameCarDataSource(this);
                    break;
					}
					}catch(Exception e){
						// The alert says the download timed out and asks the user to check the
						// network; the indicator is hidden again just below, which is harmless.
						ca.hide();
						Alert.showmsg("下载数据超时，请检查您的网络");
					}
				ca.hide();
			});
		}

		private void ReleaseDesignerOutlets ()
		{
		}

		
		/// <summary>
		/// Rows built from the ArroundUserCell nib, showing name, gender sign, verification badge,
		/// description and a visit time.
		/// </summary>
		class VisitorDataSource : UITableViewSource
		{
			bool isadding;
			/// <summary>
			/// Maps a cell's Tag to the ArroundUserCell that loaded it; Tag is set once, to the row
			/// that created the cell, so it names the cell object, not the row it shows now.
			/// </summary>
			Dictionary<int, ArroundUserCell> cellcontrollers;
			
			public VisitorDataSource(UserPresentViewController controller)
			{
				userController = controller;
				PlaceholderImage = UIImage.FromFile("Images/nohead_img.png");
				this.isadding=false;
				cellcontrollers = new Dictionary<int, ArroundUserCell>();
			}
			
			UserPresentViewController userController {
				get;
				set;
			}
			
			UIImage PlaceholderImage {
				get;
				set;
			}
			
			public override int NumberOfSections (UITableView tableView)
			{
				return 1;
			}
			
			/// <summary>
			/// With currentTotal 25 and 10 users loaded this gives 11 rows, the last being
			/// view-more; at 25 users it gives 25. With no users loaded it gives 0.
			/// </summary>
			public override int RowsInSection (UITableView tableview, int section)
			{
				int count=0;
				if(userController.Data_Users.Count<userController.currentTotal)
				{
					if(userController.Data_Users.Count>0)
					{
						count=userController.Data_Users.Count+1;
					}
					else
					{
						count=0;
					}
				}
				else
				{
					count=userController.Data_Users.Count;
				}
				return count;
			}
			
			public override float GetHeightForRow (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{
				// Any row past the last user is the view-more row.
				if(indexPath.Row<userController.Data_Users.Count)
				{
					return 70f;
				}
				else
				{
				    return 40f;
				}
			}
			
			public override UITableViewCell GetCell (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{
				UITableViewCell cell;
				if(indexPath.Row<userController.Data_Users.Count)
				{
				cell = tableView.DequeueReusableCell("AroundCell");
				ArroundUserCell owner;
				if(cell==null)
                   {
		        owner = new ArroundUserCell();
				// LoadNib fills the owner's outlets, including owner.cell.
				NSBundle.MainBundle.LoadNib("ArroundUserCell",owner,null);
	            cell = owner.cell;
			    cell.Tag=indexPath.Row;
				cellcontrollers.Add(cell.Tag,owner);
		           }
		        else
		           {
				 // A reused cell keeps the Tag it got when created, so this finds its own owner.
				 owner = cellcontrollers[cell.Tag];
		           }
		        cell.Accessory=UITableViewCellAccessory.DisclosureIndicator;
                User user=userController.Data_Users[indexPath.Row];
				owner.labName.Text=user.username;
				if(user.gender=="1")
				{
					owner.gender.Text="♂";
					owner.gender.TextColor=UIColor.FromRGB(0,174,239);
				}
				else
				{
					owner.gender.Text="♀";
					owner.gender.TextColor=UIColor.FromRGB(236,0,140);
				}
				if(user.validate=="1")
				{
					owner.ImageV.Hidden=false;
				}
				else
				{
					owner.ImageV.Hidden=true;
				}
				owner.labdetail.Text=user.description;
				// The timestamp is shown as month-day and hour:minute, for example "03-07 14:05".
				owner.labdistance.Text=JsonHelper.ConvertIntDateTime(user.timestamp).ToString("MM-dd")+" "+JsonHelper.ConvertIntDateTime(user.timestamp).ToString("HH:mm");
		        // The placeholder goes in first so a reused cell does not show the previous user's
		        // picture while GetImage works.
		        owner.ImageView.Image=PlaceholderImage;
		        GetImage(owner,user);
				}
				else
				{
					cell=tableView.DequeueReusableCell("MoreCell");
					if(cell==null)
					{
					    cell=new UITableViewCell(UITableViewCellStyle.Default,"MoreCell");
						cell.SelectionStyle=UITableViewCellSelectionStyle.None;					
					}
					cell.TextLabel.TextAlignment=UITextAlignment.Center;
					cell.TextLabel.Text="查看更多";
					cell.TextLabel.Font=UIFont.FromName("Helvetica",15);
				}
				return cell;
			}

			/// <summary>
			/// The wanted address is stored on the cell owner before the cache check; RequestImage
			/// compares against it when its download finishes.
			/// </summary>
			void GetImage(ArroundUserCell controller, User user)
			{
				controller.ImageUrl=user.face;
		        if (userController.Images.ContainsKey(user.face))
				{
			        controller.ImageView.Image=userController.Images[user.face];
		        }
			    else
			    {
					// A picture that is not cached is fetched on a pool thread; two cells wanting
					// the same address each fetch it.
					ThreadPool.QueueUserWorkItem(RequestImage,controller);
		        }
			}
			
			void RequestImage(object sender)
			{
				ArroundUserCell controller = sender as ArroundUserCell;
				if (controller.ImageView != null) {
					// The cell may be given to another user before the picture arrives: the picture
					// is kept under the address it came from, and shown only if the cell still wants it.
					string url = controller.ImageUrl;
					NSUrl ImageURL = NSUrl.FromString (url);
					// FromUrl blocks the worker thread; when it returns null the placeholder stays
					// and nothing is cached, so the next display tries again.
					NSData imageData = NSData.FromUrl (ImageURL);
					if (imageData == null)
						return;
					InvokeOnMainThread (delegate {
					UIImage image = UIImage.LoadFromData (imageData);
					if (controller.ImageUrl == url)
						controller.ImageView.Image = image;
					// Checked because two fetches of one address can both finish, and a second Add
					// with the same key would throw.
					if(userController.Images.ContainsKey(url)==false)
					{
					userController.Images.Add (url, image);
					}
				});
			}
		}

			public override void RowSelected (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{
			    if(indexPath.Row<userController.Data_Users.Count)
			     {
			       // The tapped user's uid opens their profile, with this screen's user passed
			       // along.
			       UserViewController uvc=new UserViewController(userController.Data_Users[indexPath.Row].uid,userController.self);
				   uvc.Title=userController.Data_Users[indexPath.Row].username;
				   userController.NavigationController.PushViewController(uvc,true);
			     }
				else
			     {
					// isadding allows only one page fetch at a time; it is cleared on the main
					// thread after the rows reload.
					if(!isadding)
					{
				    isadding=true;
					userController.ca.show();
					ThreadPool.QueueUserWorkItem(AddNewRows,tableView);
					}
			     }
			}
			
			private void AddNewRows(object sender)
			{  
			 // With pageNum 2 and pageSize 10 this requests "&count=10&page=3".
			 int tempnum=userController.pageNum+1;
			string firstpart=userController.api;
			string secondpart= "&count="+userController.pageSize.ToString()+ "&page=" + tempnum;
			// The page is fetched on this worker thread; only the rows are changed on the main thread.
			JsonValue json = null;
			Exception error = null;
			try {
				json = NetLibrary.GetData(firstpart+secondpart);
			} catch (Exception e) {
				error = e;
			}
				InvokeOnMainThread (delegate {
				UITableView control=sender as UITableView;
            try
            {
			// tempapi takes the new address before the error check, so it changes even when the
			// fetch fails.
			userController.tempapi=firstpart+secondpart;
			if (error != null)
				throw error;
			UsersReturn ur= JsonHelper.ParseJsonToUsersReturn((JsonObject)json);
			// pageNum advances only when the reply has a user list, so after an error or an empty
			// reply the next tap asks for the same page again.
			if(ur.users!=null)
			{
				for(int i=0;i<ur.users.Count;i++)
				{
					userController.Data_Users.Add(ur.users[i]);
				}
				userController.pageNum++;
				}
            }
	catch (Exception e3)
            {
            userController.ca.hide();
            Alert.showmsg("下载数据失败。");
            }
            // The reload runs after success or failure; once Data_Users reaches currentTotal,
            // RowsInSection drops the view-more row.
            control.ReloadData();
			userController.ca.hide();
			isadding=false;
			});
			}
		}



		/// <summary>
		/// Subtitle cells showing name, indirect-follower count, badge and a follow button; each
		/// picture is kept on its User and downloads are chained through DownloadTask.
		/// </summary>
		class InterestDataSource : UITableViewSource
		{
			private  List<UIButton> buttons;

			bool isadding;
			
			public InterestDataSource(UserPresentViewController controller)
			{
				userController = controller;
				// DownloadTask starts as an empty task so that the first BeginDownloadingImage has
				// something to continue from.
				DownloadTask = Task.Factory.StartNew(() => {});
				PlaceholderImage = UIImage.FromFile("Images/Placeholder.png");
				// Exceptions from downloads in the chain are read by no code; this handler marks
				// them observed when they are collected.
				TaskScheduler.UnobservedTaskException+=(sender, e) => {e.SetObserved();};
				this.isadding=false;
				buttons=new List<UIButton>();
			}
			
			UserPresentViewController userController {
				get;
				set;
			}
			
			Task DownloadTask {
				get;
				set;
			}
			
			UIImage PlaceholderImage {
				get;
				set;
			}
			
			public override int NumberOfSections (UITableView tableView)
			{
				return 1;
			}
			
			public override int RowsInSection (UITableView tableview, int section)
			{
				int count=0;
				if(userController.Data_Users.Count<userController.currentTotal)
				{
					if(userController.Data_Users.Count>0)
					{
						count=userController.Data_Users.Count+1;
					}
					else
					{
						count=0;
					}
				}
				else
				{
					count=userController.Data_Users.Count;
				}
				return count;
			}
			
			public override float GetHeightForRow (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{
				if(indexPath.Row<userController.Data_Users.Count)
				{
					return 48f;
				}
				else
				{
				return 40f;
				}
			}
			
			public override UITableViewCell GetCell (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{
				UITableViewCell cell;
				if(indexPath.Row<userController.Data_Users.Count)
				{
					cell = tableView.DequeueReusableCell(Environment.TickCount.ToString());
					if(cell==null)
					{
						cell=new UITableViewCell(UITableViewCellStyle.Subtitle,Environment.TickCount.ToString());
						cell.SelectionStyle=UITableViewCellSelectionStyle.None;
					}
				User user=userController.Data_Users[indexPath.Row];
				// Tag is set to the row on every call, and BeginDownloadingImage finds a user's
				// visible cell through it.
				cell.Tag=indexPath.Row;
				cell.TextLabel.Font=UIFont.FromName("Helvetica",14);
				cell.DetailTextLabel.Font=UIFont.FromName("Helvetica",12);
				cell.TextLabel.Text=user.username;
				cell.DetailTextLabel.Text=user.contact +"个间接关注人";

				cell.ImageView.Frame=new RectangleF(5,5,40,40);
				// The placeholder is stored on the user before the download starts, so later calls
				// for the same user skip this branch and start no second download.
				if (user.image== null){
					user.image= PlaceholderImage.Scale(new SizeF(40,40));
					BeginDownloadingImage(user,indexPath);
				}
				
				cell.ImageView.Image= user.image.Scale(new SizeF(40,40));
				// The badge sits at 35,30, over the lower right corner of the 40-point picture.
				UIImageView img=new UIImageView(new RectangleF(35,30,15,15));
				img.Image=UIImage.FromFile("Images/vipimg.png");
				cell.AddSubview(img);
				if(user.validate=="1")
				{
					img.Hidden=false;
				}
				else
				{
					img.Hidden=true;
				}
				UIButton btn_set=new UIButton(new RectangleF(250,10,52,21));
				btn_set.SetTitleColor(UIColor.FromRGB(0,120,182),UIControlState.Normal);
				btn_set.TitleLabel.Font=UIFont.FromName("Helvetica",12);
				// is_follow "0" gives the follow ("关注") title; any other value shows it as already
				// followed ("已关注").
				if(user.is_follow=="0")
				{
					btn_set.SetTitle("  关注",UIControlState.Normal);
				btn_set.SetBackgroundImage(UIImage.FromBundle("Images/jall_nav_a"),UIControlState.Normal);
				btn_set.SetBackgroundImage(UIImage.FromBundle("Images/jall_nav_b"),UIControlState.Highlighted);
				}
				else
				{
				btn_set.SetTitle("已关注",UIControlState.Normal);
				btn_set.SetBackgroundImage(UIImage.FromBundle("Images/all_ok_nav"),UIControlState.Normal);
				}				
				btn_set.TouchUpInside+=delegate {
				// Acts only for users not yet followed, and posts on the main thread while the tap
				// is handled.
				if(user.is_follow=="0")
				{
				string url = "http://api.autosite.example/1/friendships/addfriend.json";
				string postdata="fromUserId="+userController.self.uid+"&toUserId="+user.uid;
				try
				{
				JsonValue json = NetLibrary.PostData(url,postdata);
					// ToString of a JSON string value includes its quotes, so they are removed
					// before comparing; any other ret leaves the button unchanged and shows no
					// message.
					if(json["ret"].ToString().Replace("\"","")=="100")
					{
					btn_set.SetTitle("已关注",UIControlState.Normal);
					user.is_follow="1";
				    btn_set.SetTitleColor(UIColor.FromRGB(129,129,129),UIControlState.Normal);
					btn_set.SetBackgroundImage(UIImage.FromBundle("Images/all_ok_nav"),UIControlState.Normal);
					}
				}
				catch(Exception ex)
				{
					// Shown only when the post or the reading of ret throws.
					Alert.showmsg("关注失败");
				}
				}
				};
				// One button a row: the one that row showed before is in a cell no longer shown.
				if(indexPath.Row<buttons.Count)
					buttons[indexPath.Row]=btn_set;
				else
					buttons.Add(btn_set);
				cell.AddSubview(btn_set);
				}
				else
				{
					cell=tableView.DequeueReusableCell("MoreCell");
					if(cell==null)
					{
					    cell=new UITableViewCell(UITableViewCellStyle.Default,"MoreCell");
						cell.SelectionStyle=UITableViewCellSelectionStyle.None;
					}
					cell.TextLabel.TextAlignment=UITextAlignment.Center;
					cell.TextLabel.Text="查看更多";
					cell.TextLabel.Font=UIFont.FromName("Helvetica",15);
				}
				return cell;
			}
			
						
			public override void RowSelected (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{
			    if(indexPath.Row<userController.Data_Users.Count)
			     {
			       // Same as the visitor list: the tapped user's profile is pushed.
			       UserViewController uvc=new UserViewController(userController.Data_Users[indexPath.Row].uid,userController.self);
				   uvc.Title=userController.Data_Users[indexPath.Row].username;
				   userController.NavigationController.PushViewController(uvc,true);
			     }
				else
			     {
					// The same single-fetch guard as in VisitorDataSource.
					if(!isadding)
					{
				    isadding=true;
					userController.ca.show();
					ThreadPool.QueueUserWorkItem(AddNewRows,tableView);
					}
			     }
			}
			
			private void AddNewRows(object sender)
			{  
			 // The next page is pageNum + 1, as in VisitorDataSource.
			 int tempnum=userController.pageNum+1;
			string firstpart=userController.api;
			string secondpart= "&count="+userController.pageSize.ToString()+ "&page=" + tempnum;
			// The page is fetched on this worker thread; only the rows are changed on the main thread.
			JsonValue json = null;
			Exception error = null;
			try {
				json = NetLibrary.GetData(firstpart+secondpart);
			} catch (Exception e) {
				error = e;
			}
				InvokeOnMainThread (delegate {
				UITableView control=sender as UITableView;
            try
            {
			userController.tempapi=firstpart+secondpart;
			if (error != null)
				throw error;
			UsersReturn ur= JsonHelper.ParseJsonToUsersReturn((JsonObject)json);
			if(ur.users!=null)
			{
				for(int i=0;i<ur.users.Count;i++)
				{
					userController.Data_Users.Add(ur.users[i]);
				}
				// Advanced only when the reply carries a user list.
				userController.pageNum++;
				}
            }
	catch (Exception e3)
            {
            userController.ca.hide();
            Alert.showmsg("下载数据失败。");
            }
            // The reload runs whatever the outcome, so the view-more row follows the new count.
            control.ReloadData();
			userController.ca.hide();
			isadding=false;
			});
			}
			
			/// <summary>
			/// Each call adds two continuations to DownloadTask, so pictures download one at a
			/// time, in the order GetCell asked for them; data passes from the first step to the
			/// second through the closure.
			/// </summary>
			void BeginDownloadingImage(User user, MonoTouch.Foundation.NSIndexPath path)
			{
				byte[] data = null;
				DownloadTask = DownloadTask.ContinueWith (delegate {
					try {
						// The status-bar network indicator is on only while this download runs,
						// and the finally turns it off even when the download throws.
						UIApplication.SharedApplication.NetworkActivityIndicatorVisible=true;
						using (GzipWebClient wc = new GzipWebClient())
						{
							data = wc.DownloadData (user.face);
						}
					}
					finally {
						UIApplication.SharedApplication.NetworkActivityIndicatorVisible=false;
					}
				});
				// Runs only if the download finished without an exception, on the scheduler of the
				// context that called, which is the main thread from GetCell. A failed download
				// cancels only this step, and the next call's first continuation still runs
				// because it has no condition.
				DownloadTask=DownloadTask.ContinueWith(delegate (Task t){
					user.image = UIImage.LoadFromData (NSData.FromArray (data));
					// IndexOf gives the user's current row, matched against the Tag set in
					// GetCell; if the row is off screen, the picture stays on the User and shows
					// the next time GetCell runs.
					UITableViewCell cell= userController.TableView.VisibleCells.Where(c => c.Tag == userController.Data_Users.IndexOf(user)).FirstOrDefault();
					if(cell!=null)
					{
						cell.ImageView.Image=user.image;
					}
				},CancellationToken.None,TaskContinuationOptions.OnlyOnRanToCompletion,TaskScheduler.FromCurrentSynchronizationContext());
			}
		}

		
		/// <summary>
		/// Same layout, paging and picture loading as VisitorDataSource, except that no time is
		/// shown.
		/// </summary>
		class SameCarDataSource : UITableViewSource
		{
			bool isadding;
			/// <summary>
			/// Keyed by the Tag a cell got when created, as in VisitorDataSource.
			/// </summary>
			Dictionary<int, ArroundUserCell> cellcontrollers;
			
			public SameCarDataSource(UserPresentViewController controller)
			{
				userController = controller;
				PlaceholderImage = UIImage.FromFile("Images/nohead_img.png");
				this.isadding=false;
				cellcontrollers = new Dictionary<int, ArroundUserCell>();
			}
			
			UserPresentViewController userController {
				get;
				set;
			}
			
			UIImage PlaceholderImage {
				get;
				set;
			}
			
			public override int NumberOfSections (UITableView tableView)
			{
				return 1;
			}
			
			/// <summary>
			/// Same row count rule: with 10 of 25 users loaded there are 11 rows.
			/// </summary>
			public override int RowsInSection (UITableView tableview, int section)
			{
				int count=0;
				if(userController.Data_Users.Count<userController.currentTotal)
				{
					if(userController.Data_Users.Count>0)
					{
						count=userController.Data_Users.Count+1;
					}
					else
					{
						count=0;
					}
				}
				else
				{
					count=userController.Data_Users.Count;
				}
				return count;
			}
			
			public override float GetHeightForRow (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{
				if(indexPath.Row<userController.Data_Users.Count)
				{
					return 70f;
				}
				else
				{
				    return 40f;
				}
			}
			
			public override UITableViewCell GetCell (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{
				UITableViewCell cell;
				if(indexPath.Row<userController.Data_Users.Count)
				{
				cell = tableView.DequeueReusableCell("AroundCell");
				ArroundUserCell owner;
				if(cell==null)
                   {
		        owner = new ArroundUserCell();
				NSBundle.MainBundle.LoadNib("ArroundUserCell",owner,null);
	            cell = owner.cell;
			    cell.Tag=indexPath.Row;
				cellcontrollers.Add(cell.Tag,owner);
		           }
		        else
		           {
				 // A reused cell's Tag still holds its creation key.
				 owner = cellcontrollers[cell.Tag];
		           }
		        cell.Accessory=UITableViewCellAccessory.DisclosureIndicator;
                User user=userController.Data_Users[indexPath.Row];
				owner.labName.Text=user.username;
				if(user.gender=="1")
				{
					owner.gender.Text="♂";
					owner.gender.TextColor=UIColor.FromRGB(0,174,239);
				}
				else
				{
					owner.gender.Text="♀";
					owner.gender.TextColor=UIColor.FromRGB(236,0,140);
				}
				if(user.validate=="1")
				{
					owner.ImageV.Hidden=false;
				}
				else
				{
					owner.ImageV.Hidden=true;
				}
				owner.labdetail.Text=user.description;
				// This list has no time to show, so the label is left empty.
				owner.labdistance.Text=string.Empty;
		        owner.ImageView.Image=PlaceholderImage;
		        // The placeholder is set first, then GetImage uses the shared cache or fetches.
		        GetImage(owner,user);
				}
				else
				{
					cell=tableView.DequeueReusableCell("MoreCell");
					if(cell==null)
					{
					    cell=new UITableViewCell(UITableViewCellStyle.Default,"MoreCell");
						cell.SelectionStyle=UITableViewCellSelectionStyle.None;					
					}
					cell.TextLabel.TextAlignment=UITextAlignment.Center;
					cell.TextLabel.Text="查看更多";
					cell.TextLabel.Font=UIFont.FromName("Helvetica",15);
				}
				return cell;
			}
			
			void GetImage(ArroundUserCell controller, User user)
			{
				controller.ImageUrl=user.face;
		        // Uses the controller's Images cache, shared with the visitor list.
		        if (userController.Images.ContainsKey(user.face))
				{
			        controller.ImageView.Image=userController.Images[user.face];
		        }
			    else
			    {
					ThreadPool.QueueUserWorkItem(RequestImage,controller);
		        }
			}
			
			void RequestImage(object sender)
			{
				ArroundUserCell controller = sender as ArroundUserCell;
				if (controller.ImageView != null) {
					// The cell may be given to another user before the picture arrives: the picture
					// is kept under the address it came from, and shown only if the cell still wants it.
					string url = controller.ImageUrl;
					NSUrl ImageURL = NSUrl.FromString (url);
					// A null result leaves the placeholder and caches nothing.
					NSData imageData = NSData.FromUrl (ImageURL);
					if (imageData == null)
						return;
					InvokeOnMainThread (delegate {
					UIImage image = UIImage.LoadFromData (imageData);
					if (controller.ImageUrl == url)
						controller.ImageView.Image = image;
					// Checked because two fetches of one address can both finish.
					if(userController.Images.ContainsKey(url)==false)
					{
					userController.Images.Add (url, image);
					}
				});
			}
		}
			public override void RowSelected (UITableView tableView, MonoTouch.Foundation.NSIndexPath indexPath)
			{
			    if(indexPath.Row<userController.Data_Users.Count)
			     {
			       UserViewController uvc=new UserViewController(userController.Data_Users[indexPath.Row].uid,userController.self);
				   uvc.Title=userController.Data_Users[indexPath.Row].username;
				   userController.NavigationController.PushViewController(uvc,true);
			     }
				else
			     {
					// Only one page fetch runs at a time.
					if(!isadding)
					{
				    isadding=true;
					userController.ca.show();
					ThreadPool.QueueUserWorkItem(AddNewRows,tableView);
					}
			     }
			}
			
			private void AddNewRows(object sender)
			{  
			 int tempnum=userController.pageNum+1;
			string firstpart=userController.api;
			string secondpart= "&count="+userController.pageSize.ToString()+ "&page=" + tempnum;
			// The page is fetched on this worker thread; only the rows are changed on the main thread.
			JsonValue json = null;
			Exception error = null;
			try {
				json = NetLibrary.GetData(firstpart+secondpart);
			} catch (Exception e) {
				error = e;
			}
				InvokeOnMainThread (delegate {
				UITableView control=sender as UITableView;
            try
            {
			// Set before the error check, as in the other sources.
			userController.tempapi=firstpart+secondpart;
			if (error != null)
				throw error;
			UsersReturn ur= JsonHelper.ParseJsonToUsersReturn((JsonObject)json);
			if(ur.users!=null)
			{
				for(int i=0;i<ur.users.Count;i++)
				{
					userController.Data_Users.Add(ur.users[i]);
				}
				// Advanced only when the reply carries a user list.
				userController.pageNum++;
				
				}
            }
	catch (Exception e3)
            {
            userController.ca.hide();
            Alert.showmsg("下载数据失败。");
            }
            // Reloading whatever the outcome removes the view-more row once all users are held.
            control.ReloadData();
			userController.ca.hide();
			isadding=false;
			});
			}
		}

	}
}
