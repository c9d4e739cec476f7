/*
 * Builds a traffic report from a three-state segmented control and a picker of direction and
 * cause, then either posts it or hands it to a photo screen. Both the camera button and the send
 * button reset the flags and call startCorLocation, which starts a new CLLocationManager. On the
 * first location fix, the delegate stores lat and longt, stops updates and calls SendRoad. The
 * issend flag picks the path: when true the report is posted with NetLibrary.PostData, and
 * otherwise RoadSendViewController is pushed with the composed text and coordinates.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Json;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.CoreLocation;
using CarWeiboClient;

namespace CarWeiboClient
{
	[Register("RoadStateViewController")]
	public class RoadStateViewController : UIViewController
	{
		/// <summary>
		/// direction and reason are written by the picker models. An empty reason drops the cause
		/// clause from the report text.
		/// </summary>
		string direction;
		string reason;
		UIImage CamereImage;
		string State;
		User user;
		CLLocationManager locMgr;
		public string lat;
		public string longt;
		private CustomActivity ca;
		/// <summary>
		/// issend chooses posting over pushing. sended and isNav are one-shot guards that each
		/// button tap resets.
		/// </summary>
		private Boolean issend = false;
		private Boolean isNav = false;
		private Boolean sended = false;
		
		public RoadStateViewController (User us) : base ("RoadStateViewController", null)
		{
			this.user = us;
		}
		
		public override void DidReceiveMemoryWarning ()
		{			
			base.DidReceiveMemoryWarning ();
		}
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();	
			// These defaults match the first picker row and the first segment, so a report made
			// with no selection still has a direction and a state.
			direction = "不清楚方向";
			issend = false;
			isNav = false;
			
			btnCamera.SetBackgroundImage(UIImage.FromBundle("Images/add_pic_a"),UIControlState.Normal);
			btnCamera.SetBackgroundImage(UIImage.FromBundle("Images/add_pic_b"),UIControlState.Highlighted);
			
			btnCamera.TouchUpInside += delegate {
				issend = false;
				isNav = false;
				sended = false;
				startCorLocation();
			};
			
			UIButton sendbtn = new UIButton(new RectangleF(0,0,60,29));
		    sendbtn.SetBackgroundImage(UIImage.FromBundle("Images/send_nav"),UIControlState.Normal);
		    // Post path: the activity indicator is shown here and is hidden in startCorLocation
		    // when location services are off, else in SendRoad once the post is answered.
		    sendbtn.TouchUpInside += delegate {
				ca.show();
				issend = true;
				isNav = false;
				sended = false;
				startCorLocation();
		   };
		   
			UIBarButtonItem sendbarbtn = new UIBarButtonItem(sendbtn);
		    NavigationItem.SetRightBarButtonItem (sendbarbtn, true);
			
			State = "多车缓行";
			// The third segment switches the picker to a direction-only model and clears reason,
			// so a cause chosen earlier is not sent. The first two segments restore the two-wheel
			// model.
			segState.ValueChanged += delegate {
				switch(segState.SelectedSegment)
				{
					case 0:						
						labReason.Hidden = false;
			            pickerDeriction.Model = new ListBoxModel(this); 
						State = "多车缓行";
						break;
					case 1:
						labReason.Hidden = false;
						pickerDeriction.Model = new ListBoxModel(this); 
						State = "非常拥堵";
						break;
					case 2:
						labReason.Hidden = true;
						reason = string.Empty;
						pickerDeriction.Model = new DirectionListBoxModel(this); 
						State = "畅通";
						break;
				}
			};
			
			pickerDeriction.Model = new ListBoxModel(this); 
			pickerDeriction.ShowSelectionIndicator = true; 
			
			UIButton backbtn = new UIButton(new RectangleF(0,0,50,29));
		    backbtn.SetBackgroundImage(UIImage.FromBundle("Images/back_nav"),UIControlState.Normal);
		    backbtn.TouchUpInside += delegate {
		                  NavigationController.DismissModalViewControllerAnimated(true);
		     };
			UIBarButtonItem btnback = new UIBarButtonItem(backbtn);
		    NavigationItem.SetLeftBarButtonItem (btnback, true);
			
			
			// Created last, but the button handlers and startCorLocation all use ca, so it must
			// exist before any tap.
			ca =  new CustomActivity(View);			
		}
		
		public void startCorLocation()
		{
			if(CLLocationManager.LocationServicesEnabled)
			{
				// A new manager and delegate are made on each tap. The delegate calls back into
				// this controller from UpdatedLocation.
				locMgr = new CLLocationManager();
				locMgr.DesiredAccuracy = 10; //精确到10米
				locMgr.Delegate = new LocationDelegate(this);
	
				locMgr.StartUpdatingLocation();
			}
			else 
			{
				ca.hide();
				Alert.showmsg("定位服务尚未开启!");
			}
			
		}
		
		/// <summary>
		/// Called from the location delegate after lat and longt have been set.
		/// </summary>
		private void SendRoad()
		{
			if(issend)
			{
				if(!sended)
				{
					// Set before the network call, so any later call for the same tap does
					// nothing.
					sended = true;
					string content = string.Empty;
					// With reason empty, the text names only the direction and state. With a cause
					// chosen, the cause clause is placed before the direction.
					if(string.IsNullOrEmpty(reason))
						content = "#实时路况#我在[road],"+direction+"  "+State+"！";
					else
						content = "#实时路况#我在[road],由于"+reason+"原因，"+direction+"  "+State+"！";
					
			        string url = "http://api.carsite.example/1/statuses/road_update.json?";
					string param = "uid=" + user.uid 
						           + "&content=" + content 
							       + "&lat=" + lat
									+ "&long="+longt
							       + "&from=iphone";
					
					try
					{				
						// The reply is read synchronously. The indicator is hidden before the
						// reply is checked, so it ends hidden whether the post succeeds or fails.
						JsonValue json = NetLibrary.PostData(url,param);
						ca.hide();
						if (json["ret"].ToString().Replace("\"", "") == "100")
					    {	
							Alert.showmsg("报告成功");
							NavigationController.DismissModalViewControllerAnimated(true);
						}
						else
						{
							Alert.showmsg("发布失败"+json["msg"].ToString().Replace("\"", ""));
						} 
						
					}
					catch(Exception){
						ca.hide();
						Alert.showmsg("发布失败");
					}       
				}	
			}
			else
			{
				// Camera path with no network call. The composed text and coordinates go to
				// RoadSendViewController, which is pushed only once per tap.
				if (!isNav) 
				{
					isNav = true;
					string content = string.Empty;
					if(string.IsNullOrEmpty(reason))
						content = "#实时路况#我在[road],"+direction+"  "+State+"！";
					else
						content = "#实时路况#我在[road],由于"+reason+"原因，"+direction+"  "+State+"！";
					RoadSendViewController send = new RoadSendViewController(user,content,lat,longt);
					send.Title = "拍路况";
				    NavigationController.PushViewController (send, true);
					
					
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
			NavigationController.NavigationBarHidden =false;			
		}
		
		class ListBoxModel : UIPickerViewModel
		{
			RoadStateViewController userController;

			/// <summary>
			/// Two wheels: directions in component 0 and causes in component 1. Row 0 of each is
			/// the unknown choice.
			/// </summary>
			private List<List<string>> data = new List<List<string>>() {
			    new List<string>() { "不清楚方向","东-->西","西-->东","南-->北","北-->南","双方向" },
				new List<string>() { "不清楚原因","车流量大","交通事故","施工","交通管制","坏车"}
			};

			public ListBoxModel(RoadStateViewController view)
			{
				userController = view;
			}
			
			public override int GetComponentCount( UIPickerView picker)
			{ 
				return data.Count; 
			} 
			
			public override int GetRowsInComponent( UIPickerView picker, int component)
			{
				return data[component].Count;
			} 
			
			public override string GetTitle (UIPickerView picker, int row, int component)
			{  
				return data[component][row];
			} 
			
			public override void Selected (UIPickerView picker, int row, int component)
			{
				// Reads the current row of both wheels instead of the row and component passed in,
				// so turning either wheel refreshes direction and reason together. Example: wheel
				// 0 at row 2 and wheel 1 at row 0 give the third direction entry and an empty
				// reason.
				userController.direction = data[0][picker.SelectedRowInComponent(0)];
				
				if(picker.SelectedRowInComponent(1)==0)
					userController.reason = string.Empty;
				else
					userController.reason = data[1][picker.SelectedRowInComponent(1)];
			} 
			
			public override float GetComponentWidth(UIPickerView picker, int component)
            {
                return 130.0f;
            }
		}
		
		/// <summary>
		/// Single-wheel model for the third state, which carries no cause, so it sets only
		/// direction.
		/// </summary>
		class DirectionListBoxModel : UIPickerViewModel
		{
			RoadStateViewController userController;

			private List<string> data = new List<string>() { "不清楚方向","东-->西","西-->东","南-->北","北-->南","双方向" };

			public DirectionListBoxModel(RoadStateViewController view)
			{
				userController = view;
			}
			
			public override int GetComponentCount( UIPickerView picker)
			{ 
				return 1; 
			} 
			
			public override int GetRowsInComponent( UIPickerView picker, int component)
			{
				return data.Count;
			} 
			
			public override string GetTitle (UIPickerView picker, int row, int component)
			{  
				return data[row];
			} 
			
			public override void Selected (UIPickerView picker, int row, int component)
			{
				userController.direction = data[row];
			} 
		}
		
		
		class LocationDelegate : CLLocationManagerDelegate
	    {
			RoadStateViewController userController;
			public LocationDelegate(RoadStateViewController view)
			{
				userController = view;
			}
			
		    public override void UpdatedLocation (CLLocationManager manager, CLLocation newLocation, CLLocation oldLocation)
			{
			    // InvariantCulture keeps a dot as the decimal separator, so the coordinates are
			    // posted the same way whatever the device locale.
			    userController.lat = newLocation.Coordinate.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
			    userController.longt = newLocation.Coordinate.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);							
				// Stopped on the first fix, so each tap acts on a single location.
				manager.StopUpdatingLocation();
				userController.SendRoad();
			}
		}
		
		private void ReleaseDesignerOutlets ()
		{
		}
		
		/// <summary>
		/// These outlets are filled from the nib named in the constructor and are only usable once
		/// the view has loaded.
		/// </summary>
		[Outlet]
		UISegmentedControl segState { get; set; }
		
		[Outlet]
		UIPickerView pickerDeriction { get; set; }
		
		[Outlet]
		UIButton btnCamera { get; set; }
		
		[Outlet]
		UILabel labReason { get; set; }
		
	}
	
	
	
}
