/*
 * Shows one remote image full-screen with zoom. ViewDidLoad builds the back and save bar buttons,
 * shows a spinner, then queues GetImage on the thread pool. GetImage downloads the bytes and hops
 * to the main thread to set the image, hide the spinner and call LoadComplete. LoadComplete wires
 * the scroll view for pinch zoom and double-tap toggling. The back button dismisses a modal
 * presentation, so the screen is meant to be presented modally inside a navigation controller.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System.Threading;

namespace CarWeiboClient
{
	[Register("DoubleZoom")]
	public class DoubleZoom : UIViewController
	{
		string ImageUrl;
		/// <summary>
		/// Spinner over this view. It is created in ViewDidLoad and hidden on both the success and
		/// the failure path in GetImage.
		/// </summary>
		CustomActivity ca;
		public DoubleZoom (string url) : base ("DoubleZoom", null)
		{
			ImageUrl=url;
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
			ca = new CustomActivity(this.View);
			View.BackgroundColor =  UIColor.Black;
			this.Title ="查看原图";
			//导航栏返回
			UIBarButtonItem left = new UIBarButtonItem("返回",UIBarButtonItemStyle.Bordered,null,null);
			left.Style = UIBarButtonItemStyle.Plain;
			left.Clicked += delegate(object c,EventArgs e) {
				this.NavigationController.DismissModalViewControllerAnimated(true);
			};
			this.NavigationItem.SetLeftBarButtonItem(left,true);
			//导航栏保存
			UIBarButtonItem right = new UIBarButtonItem("保存",UIBarButtonItemStyle.Bordered,null,null);
			right.Style = UIBarButtonItemStyle.Plain;
			right.Clicked +=delegate(object c,EventArgs e) {
				UIImage image = ImageView.Image;
				// Saves whatever ImageView holds at the moment of the tap; nothing before the image
				// has loaded.
				if (image == null)
					return;
				image.SaveToPhotosAlbum (delegate(UIImage saveimage,NSError error) {

					Alert.showmsg(error == null ? "保存成功" : "保存失败");
				});
			};
			this.NavigationItem.SetRightBarButtonItem(right,true);
			ca.show();
			// GetImage downloads on the worker thread, then marshals back to the main thread, because
			// UIKit views may only be touched there.
			System.Threading.ThreadPool.QueueUserWorkItem(GetImage);	
		}
		private void LoadComplete()
		{
			// Sizes the scroll view to the image view's frame and centres the image in it. The
			// zoom handler returns ImageView, which is what lets pinching and SetZoomScale scale
			// the image.
			scrollView.Frame = ImageView.Frame;
			ImageView.Center = scrollView.Center;
			scrollView.ViewForZoomingInScrollView+=sv=>{
				return ImageView;
			};
			UITapGestureRecognizer tap = new UITapGestureRecognizer();
			tap.NumberOfTapsRequired =2;
			// The selector string must match the Export name on OnDoubleTap, or the tap reaches no
			// method.
			tap.AddTarget(this,new MonoTouch.ObjCRuntime.Selector("DoubleTapSelector"));
			scrollView.AddGestureRecognizer(tap);
		
		}
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			ReleaseDesignerOutlets();
		}
		
		#endregion
		
		[Export("DoubleTapSelector")]
		public void OnDoubleTap(UIGestureRecognizer sender)
		{
			// Toggles the zoom. Above 1x it returns to 1x and resets the image frame to the scroll
			// view's frame; at 1x or below it zooms to 2x.
			if(scrollView.ZoomScale>1)
			{
				scrollView.SetZoomScale(1.0f,true);
				ImageView.Frame = scrollView.Frame;
			}
			else
			{
				scrollView.SetZoomScale(2.0f,true);
			}
		}
		void GetImage(object state)
		{
			// Runs on a thread-pool thread, so the download blocks that thread rather than the UI.
			// Only the work inside the main-thread delegate is covered by the try.
			NSUrl url = NSUrl.FromString(ImageUrl);
			NSData data = NSData.FromUrl(url);
			this.InvokeOnMainThread(delegate {
				try
				{
					UIImage img = UIImage.LoadFromData(data);
					ImageView.Image = img;
					this.ImageView.ContentMode = UIViewContentMode.ScaleAspectFit;
					ca.hide();
					LoadComplete();
				}
				catch(System.Exception)
				{
					// Any exception while decoding or showing the image hides the spinner and
					// shows an alert instead.
					ca.hide();
					Alert.showmsg("网络不稳定或图片不存在。");
				}
			});
			
		}
		private void ReleaseDesignerOutlets ()
		{	
		}
		
		[Outlet]
		private UIImageView ImageView { get; set; }
		
		[Outlet]
		private UIScrollView scrollView { get; set; }
	}
}
