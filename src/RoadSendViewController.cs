/*
 * Takes a road photo with the camera or picks one from the library, then uploads it together with
 * the text, the user's uid and a position. ViewDidLoad opens the camera at once and then wires the
 * bottom buttons. The shared StateImagePickerDelegate puts each chosen image into both CameraImage
 * and ImageView. Send shows the activity indicator and queues UploadPic on the thread pool.
 * UploadPic reads the image on the main thread, posts from the worker thread, and returns to the
 * main thread to hide the indicator and report the result.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Json;
using MonoTouch.CoreGraphics;
using MonoTouch.Dialog;
using MonoTouch.Foundation;
using MonoTouch.UIKit;


namespace CarWeiboClient
{
	[MonoTouch.Foundation.Register ("RoadSendViewController")]
	public class RoadSendViewController : UIViewController
	{
		User user = null;
		public UIImagePickerController picker=null;
		public UIImagePickerController pickerImg=null;
		/// <summary>
		/// Latitude and longitude arrive as ready-made strings and are put into the upload text
		/// unchanged.
		/// </summary>
		string lat = "";
		string longt = "";
		CustomActivity ca;
		string content=string.Empty;
		/// <summary>
		/// Filled by the picker delegate. UploadPic encodes this image, not ImageView.Image.
		/// </summary>
		UIImage CameraImage=null;
		public RoadSendViewController (User user,string content,string _lat,string _longt) :
			base ("RoadSendViewController", null)
		{
			this.user = user;
			this.content = content;
			this.lat = _lat;
			this.longt = _longt;
		}

		public override void DidReceiveMemoryWarning ()
		{
			base.DidReceiveMemoryWarning ();
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			TakeCamera ();
			SetUI ();
			ca = new CustomActivity (this.View);
			
		}

		private void TakeCamera ()
		{
			// On a device without a camera nothing is presented, and the user has to use btn_pic
			// to choose a library photo.
			if (UIImagePickerController.IsSourceTypeAvailable (UIImagePickerControllerSourceType.Camera)) {

				// The camera picker is created once and reused, so later calls from btn_back show
				// the same overlay and delegate.
				if (picker == null) {
					picker = new UIImagePickerController ();
					picker.SourceType = UIImagePickerControllerSourceType.Camera;
					picker.CameraOverlayView = new CamereOverlayView (this);
					// The system camera controls are hidden, so the overlay's close and take
					// buttons are the only controls.
					picker.ShowsCameraControls = false;
					picker.Delegate = new StateImagePickerDelegate (this);//与当前视图的上下文绑定
				}
				this.PresentModalViewController (picker, true);
			}
		}

		private void UploadPic (object state)
		{
				string url = "http://api.carnews.example/1/statuses/road_upload.json";
				// The fields are joined with a backslash, equals sign and slash between them, and
				// the text ends with "iphone&". For example, content "hi", uid "42", lat "1" and
				// longt "2" give hi\=/42\=/1\=/2\=/iphone&.
				string pars = content + "\\=/" + user.uid + "\\=/" + lat + "\\=/" + longt + "\\=/" + "iphone" + "&";
				byte[] image = null;
			// InvokeOnMainThread waits for the delegate to finish. Because of that, image has
			// already been set, or left null, when the check below runs.
			this.InvokeOnMainThread (delegate {
				if (ImageView.Image == null) {
					ca.hide ();
					Alert.showmsg("请拍摄照片");
					return;
				}
				image = GetBytes (CameraImage);
			});
			// A null image means no photo was taken. The alert has already been shown, so the
			// method just stops.
			if (image == null)
				return;
			// The upload runs on this worker thread; the main thread only shows its result.
			JsonValue json = null;
			// A network exception is kept here and rethrown on the main thread. One catch there
			// then handles both network failures and a bad reply.
			Exception error = null;
			try {
				json = NetLibrary.PostData (url, pars, image);
			} catch (Exception e) {
				error = e;
			}
			this.InvokeOnMainThread (delegate {
				try {
					if (error != null)
						throw error;
					ca.hide ();
					// Success means the "ret" field, with its quotes stripped, equals "100". Any
					// other value shows the server's "msg" text.
					if (json ["ret"].ToString ().Replace ("\"", "") == "100") {
						Alert.showmsg ("发布成功");
						ParentViewController.DismissModalViewControllerAnimated (true);
					} else {
						Alert.showmsg ("发布失败" + json ["msg"].ToString ().Replace ("\"", ""));
					}
				} catch (Exception) {
					ca.hide ();
					Alert.showmsg ("发布失败,请检查您的网络");
				}
			});
		}

		private byte[] GetBytes (UIImage image)
		{
			// JPEG quality 0.4 keeps the upload small.
			NSData sData = image.AsJPEG (0.4f);
			byte[] myByteArray = new byte[sData.Length];
			// Copies the native JPEG bytes into a managed array that can be passed to PostData.
			System.Runtime.InteropServices.Marshal.Copy (sData.Bytes, myByteArray, 0, Convert.ToInt32 (sData.Length));
			return myByteArray;
		}

		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			ReleaseDesignerOutlets ();
		}

		private void ReleaseDesignerOutlets ()
		{
		}

		[MonoTouch.Foundation.Outlet]
		public UIImageView ImageView { get; set; }

		[MonoTouch.Foundation.Outlet]
		private UIButton btn_back { get; set; }

		[MonoTouch.Foundation.Outlet]
		private UIButton btn_send { get; set; }

		[MonoTouch.Foundation.Outlet]
		private UIButton btn_pic { get; set; }

		[MonoTouch.Foundation.Outlet]
		private UIView buttom_view { get; set; }

		#region Camera_Delegate
		/// <summary>
		/// Serves both the camera picker and the library picker. Either way, a picked photo is
		/// shown and then the picker is dismissed.
		/// </summary>
		private class StateImagePickerDelegate : UIImagePickerControllerDelegate
		{
			private RoadSendViewController userController;
			public StateImagePickerDelegate (RoadSendViewController viewController)
			{
				userController = viewController;
			}

			public override void Canceled (UIImagePickerController picker)
			{
				userController.DismissModalViewControllerAnimated (true);
			}

			public override void FinishedPickingMedia (UIImagePickerController picker, NSDictionary info)
			{
				// The original image is used, not an edited one.
				var image = info [UIImagePickerController.OriginalImage] as UIImage;
				userController.CameraImage = image;
				userController.ImageView.Image = image;
				userController.DismissModalViewControllerAnimated (true);
			}
		}

		public class CamereOverlayView :UIView
		{
			public CamereOverlayView (RoadSendViewController userViewController)
			{
				// The layout is fixed to a 320×480 screen. The 52-point bar at y 428 ends exactly
				// at the bottom edge (428 + 52 = 480).
				this.Frame = new RectangleF (0, 0, 320, 480);

				UIView buttom = new UIView (new RectangleF (0, 428, 320, 52));

				buttom.BackgroundColor = UIColor.FromPatternImage (UIImage.FromBundle ("Images/P_back"));
				UIButton btn_close = new UIButton (UIButtonType.Custom);

				btn_close.Frame = new RectangleF (1 + 8, 7 + 1, 35, 35);
				btn_close.SetBackgroundImage (UIImage.FromBundle ("Images/P_close_a"), UIControlState.Normal);
				btn_close.SetBackgroundImage (UIImage.FromBundle ("Images/P_close_b"), UIControlState.Highlighted);
				btn_close.TouchUpInside += delegate {
					userViewController.dismis ();
				};
				buttom.AddSubview (btn_close);

				UIButton btn_take = new UIButton (UIButtonType.Custom);
				btn_take.Frame = new RectangleF (104, 7 + 1, 113, 35);
				btn_take.SetBackgroundImage (UIImage.FromBundle ("Images/PC_nav_a"), UIControlState.Normal);
				btn_take.SetBackgroundImage (UIImage.FromBundle ("Images/PC_nav_b"), UIControlState.Highlighted);
				btn_take.TouchUpInside += delegate {
					// TakePicture leads to FinishedPickingMedia on the delegate, which stores the
					// photo.
					userViewController.picker.TakePicture ();
				};
				buttom.AddSubview (btn_take);

				this.AddSubview (buttom);
			}
		} 
		#endregion
		/// <summary>
		/// Closes the camera and also pops this controller, so the user leaves the whole screen.
		/// </summary>
		private void dismis ()
		{
			DismissModalViewControllerAnimated (true);
			this.NavigationController.PopViewControllerAnimated (true);
		}

		private void SetUI ()
		{
			buttom_view.BackgroundColor=UIColor.FromPatternImage(UIImage.FromBundle("Images/P_back"));
			btn_back.SetBackgroundImage(UIImage.FromBundle("Images/P_back_a"),UIControlState.Normal);
			btn_back.SetBackgroundImage(UIImage.FromBundle("Images/P_back_b"),UIControlState.Highlighted);
			btn_back.TouchUpInside+= delegate 
			{
				// Reopens the camera so the user can take the photo again.
				TakeCamera ();
			};
			
			btn_send.SetBackgroundImage(UIImage.FromBundle("Images/PF_nav_a"),UIControlState.Normal);
			btn_send.SetBackgroundImage(UIImage.FromBundle("Images/PF_nav_b"),UIControlState.Highlighted);
			btn_send.TouchUpInside += delegate {
				ca.show();
				// The upload runs off the main thread so the UI stays responsive while the
				// indicator shows.
				System.Threading.ThreadPool.QueueUserWorkItem (UploadPic);
			};
			
			btn_pic.SetBackgroundImage(UIImage.FromBundle("Images/PP_nav_a"),UIControlState.Normal);
			btn_pic.SetBackgroundImage(UIImage.FromBundle("Images/PP_nav_b"),UIControlState.Highlighted);
			btn_pic.TouchUpInside+= delegate 
			{
				// No SourceType is set, so this picker keeps its default source instead of the
				// camera.
				if(pickerImg==null)
				{
					pickerImg=new UIImagePickerController();
					pickerImg.Delegate=new StateImagePickerDelegate(this);
				}
				PresentModalViewController(pickerImg,true);
			};

		}
		
		
		/// <summary>
		/// Hides the navigation bar and shows the status bar each time the screen appears.
		/// </summary>
		public override void ViewWillAppear (bool animated)
		{
			NavigationController.NavigationBarHidden = true;
			UIApplication.SharedApplication.SetStatusBarHidden (false, true);
		}
		
		
		
	}



}
