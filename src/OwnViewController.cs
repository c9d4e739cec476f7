/*
 * Shows a user's profile in labels loaded from the OwnViewController nib, filling them from the
 * User given to the constructor. If a face URL is set, it is fetched on a thread-pool thread and
 * the image view is updated on the main thread when data arrives. The top scroll view gets its
 * frame and the image view only in that case.
 */
using System;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System.Json;
using System.Drawing;

namespace CarWeiboClient
{
	[Register("OwnViewController")]
	public class OwnViewController : UIViewController {
		public OwnViewController (User us) : base ("OwnViewController", null)
		{
			user = us;
		}
		User user;
		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();
			
			// Release any cached data, images, etc that aren't in use.
		}
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			
			UIImageView iv = new UIImageView(new RectangleF(10,10,72,72));			
			// With no face URL, no download starts and no image view is added.
			if(!String.IsNullOrEmpty(user.face))
			{
				
				// The face is downloaded on a worker thread and shown when it arrives, if it does.
				System.Threading.ThreadPool.QueueUserWorkItem(delegate {
				NSUrl startUrl = NSUrl.FromString(user.face);
			    NSData imageData = NSData.FromUrl(startUrl);
				if(imageData!=null)
					InvokeOnMainThread(delegate { iv.Image = UIImage.LoadFromData(imageData); });
				});
				
				this.topScroll.Frame = new RectangleF(0,0,320,95);
				
				this.topScroll.AddSubview(iv);
				
				
				
			}
			labzan.Text = user.level;
			labrenzhen.Text = user.username;
			labcar.Text = user.vip_info;
			
				// Any gender value other than "1", including null, is shown as Female.
				if(user.gender =="1")				
					labgender.Text = "male";
				else
					labgender.Text = "Female";
			labadd.Text = user.province + "," + user.city;
			labdesc.Text = user.description;
			labfensi.Text = user.fans_count;
			labguanzhu.Text = user.follow_count;
			labweibo.Text = user.topic_count;
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			// Release any retained subviews of the main view.
			ReleaseDesignerOutlets ();
		}
		
		[Outlet]
		UIScrollView topScroll {get;set;}
		
		[Outlet]
		UILabel labzan {get;set;}
		
		[Outlet]
		UILabel labrenzhen {get;set;}
		
		[Outlet]
		UILabel labcar {get;set;}
		
		[Outlet]
		UILabel labgender {get;set;}
		
		[Outlet]
		UILabel labadd {get;set;}
		
		[Outlet]
		UILabel labdesc {get;set;}
		
		[Outlet]
		UILabel labfensi {get;set;}
		
		[Outlet]
		UILabel labguanzhu {get;set;}
		
		[Outlet]
		UILabel labweibo {get;set;}
		
		
		
		
		/// <summary>
		/// Shows the navigation bar each time the screen appears.
		/// </summary>
		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);		
			this.NavigationController.NavigationBarHidden = false;				
		}
		
		void ReleaseDesignerOutlets ()
		{
			
		}
	}
}
