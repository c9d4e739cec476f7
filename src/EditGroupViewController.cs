/*
 * Lets the user edit a list of groups in a table that stays in editing mode. Each existing group
 * shows as a row with a delete control and a text field holding its name. One extra row at the end
 * carries the insert control. Deletes and inserts go to the web service through NetLibrary.GetData
 * first, and the shared Rows list and the table change only when the service reports success. The
 * list is the caller's own instance, and the done button asks the main screen to reload its group
 * view before leaving.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Json;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using CarWeiboClient;

namespace CarWeiboClient
{
	/// <summary>
	/// Plain data holder for one group. Every field is a string, and id stays null until the
	/// service returns one for a newly created group.
	/// </summary>
	public class Group
	{
		public string id;
		public string uid;
		public string group_name;
		public string group_count;
		public string group_url;
		
		
		public Group()
		{
			
		}
		
		public Group(string name,string url)
		{
			group_name = name;
			group_url = url;
		}
	}
	
	
	[Register("EditGroupViewController")]
	public class EditGroupViewController : UITableViewController
	{
		/// <summary>
		/// The same list object the constructor received, not a copy. GroupDataSource reads and
		/// mutates it directly.
		/// </summary>
		private List<Group> Rows;
		private MainScreenViewController main;
		private User user;
		
		public EditGroupViewController (List<Group> items,MainScreenViewController m,User us) : base ("EditGroupViewController", null)
		{
			Rows = items;
			this.main= m;
			this.user = us;
		}
		
		public override void DidReceiveMemoryWarning ()
		{			
			base.DidReceiveMemoryWarning ();
		}
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad();
			this.TableView.Source = new GroupDataSource(this);
			TableView.SetEditing(true, true); // set the tableview to editing automatically
			this.NavigationController.NavigationBarHidden = false;
			
			
			UIBarButtonItem doneButton = new UIBarButtonItem ();
			doneButton.Title = "完成";
			// Reloads the main screen's group view before popping, so that view reflects the
			// inserts and deletes made here.
			doneButton.Clicked += (sender, e) => {
							main.LoadGroupViewData();
							this.NavigationController.PopViewControllerAnimated(true);
						};

			this.NavigationItem.SetRightBarButtonItem(doneButton, true);
			
		}
		
		public override void ViewDidUnload ()
		{
			base.ViewDidUnload ();
			ReleaseDesignerOutlets ();
		}

		public override void ViewWillDisappear (bool animated)
		{	
			// Hides the bar again on leaving, undoing what ViewDidLoad set for the screen that is
			// returned to.
			this.NavigationController.NavigationBarHidden = true;
		}
		
		
		/// <summary>
		/// Maps rows 0..Rows.Count-1 to groups and row Rows.Count to the insert row. With 3 groups,
		/// rows 0 to 2 are groups and row 3 inserts.
		/// </summary>
		class GroupDataSource : UITableViewSource
		{
			EditGroupViewController userController;
			
			public GroupDataSource(EditGroupViewController view)
			{
				userController = view;
			}
			
			public override int RowsInSection (UITableView tableView, int section)
			{
				// Return number of group rows + 1 more for empty row to insert new groups
				return userController.Rows.Count + 1;
			}
			
			public override bool CanEditRow (UITableView tableView, NSIndexPath indexPath)
			{
				// Allow editing on all rows
				return true;
			}
			
			/// <summary>
			/// A group row gets the delete control and the trailing row gets insert, matching the
			/// split used in RowsInSection and GetCell.
			/// </summary>
			public override UITableViewCellEditingStyle EditingStyleForRow (UITableView tableView, NSIndexPath indexPath)
			{
				if(indexPath.Row < userController.Rows.Count)
					return UITableViewCellEditingStyle.Delete;
				else 
					return UITableViewCellEditingStyle.Insert;
			}
			
			public override void CommitEditingStyle (UITableView tableView, UITableViewCellEditingStyle editingStyle, NSIndexPath indexPath)
			{
				// Perform edits
				tableView.BeginUpdates ();
				
				switch(editingStyle) {
					case UITableViewCellEditingStyle.Delete://删除组
						// DeleteGroup must read the group before RemoveAt shifts the indices. The
						// row is removed locally only once the service has deleted the group.
						if (!this.DeleteGroup(userController.Rows[indexPath.Row]))
							break;
						userController.Rows.RemoveAt (indexPath.Row);
						
						tableView.DeleteRows (new NSIndexPath[] { indexPath }, UITableViewRowAnimation.Fade);
						break;
						
					case UITableViewCellEditingStyle.Insert:
						// indexPath.Row equals Rows.Count here, so the new group goes after all
						// existing groups and before the insert row; a group the service did not
						// create (no id) is not added.
						Group created = this.InsertGroup(userController.user.uid,"未命名");
						if (created.id == null)
							break;
						userController.Rows.Insert(indexPath.Row,created);
						tableView.InsertRows (new NSIndexPath[] { indexPath }, UITableViewRowAnimation.Fade);
						break;
						
					case UITableViewCellEditingStyle.None:
						System.Console.WriteLine ("CommitEditingStyle:None called");
						break;
				}
				
				// Closes the update batch opened above even when a service call failed and nothing
				// was changed.
				tableView.EndUpdates ();
			}
			
			public override string TitleForDeleteConfirmation (UITableView tableView, NSIndexPath indexPath)
			{
				return "删除";
			}
			
			/// <summary>
			/// Group rows and the insert row use separate reuse identifiers, so a dequeued cell was
			/// always built for the same kind of row.
			/// </summary>
			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				if(indexPath.Row < userController.Rows.Count){
					string cellIdentifier = "deletecell";
					UITableViewCell cell = tableView.DequeueReusableCell (cellIdentifier);
					
					if (cell == null) {
						cell = new UITableViewCell (UITableViewCellStyle.Default, cellIdentifier);
						cell.Accessory = UITableViewCellAccessory.DisclosureIndicator;
					}
					
					Group row = userController.Rows[indexPath.Row];
					// A reused cell still holds the field of the row it showed before.
					foreach (UIView old in cell.Subviews)
						if (old is UITextField)
							old.RemoveFromSuperview ();
					// A new text field is added on every call. The removal loop above keeps a
					// reused group cell from piling up fields.
					UITextField textfield = new UITextField(new RectangleF(cell.Frame.X+40,cell.Frame.Y+10,250,30));
					textfield.Text = row.group_name;
					textfield.BorderStyle = UITextBorderStyle.RoundedRect;
					cell.AddSubview(textfield);
					
					return cell;
				}
				else{
					string cellIdentifier = "insertcell";
					UITableViewCell cell = tableView.DequeueReusableCell (cellIdentifier);
					
					if (cell == null) {
						cell = new UITableViewCell (UITableViewCellStyle.Default, cellIdentifier);
						cell.Accessory = UITableViewCellAccessory.DisclosureIndicator;
					}
					
					UITextField textfield = new UITextField(new RectangleF(cell.Frame.X+40,cell.Frame.Y+10,250,30));
					textfield.Placeholder = "请输入组名";
					textfield.BorderStyle = UITextBorderStyle.RoundedRect;
					// The field only shows a placeholder. The new group's name comes from
					// InsertGroup, not from anything typed here.
					textfield.Enabled = false;
					cell.AddSubview(textfield);
					
					return cell;
				}
			}
			
			/// <summary>
			/// Returns true only when the reply has ret "100" and data "1". Any other reply returns
			/// false without a message, and an exception is shown in an alert and also gives false.
			/// </summary>
			public Boolean DeleteGroup(Group Gr)
			{
			
		        string url = "http://api.carsite.example/1/grouping/deleteonegroup.json?uid="+Gr.uid+"&gid="+Gr.id;					
		        try
				{				
					JsonValue json = NetLibrary.GetData(url);
					// ToString on a JSON string value wraps it in quotes, so the quotes are
					// stripped before comparing.
					if ((json["ret"].ToString().Replace("\"", "") == "100") && (json["data"].ToString().Replace("\"", "")=="1"))
					    return true;
					else
						return false;
				}
				catch(Exception ex)
		        {
					Alert.showmsg(ex.Message);
				}      
				return false;
			}
			
			/// <summary>
			/// Always returns a Group carrying uid and the name. Its id is set from the reply's
			/// data only when ret is "100", so a null id tells the caller the create failed.
			/// </summary>
			public Group InsertGroup(string uid,string GroupName)
			{
				Group gr = new Group();
				gr.uid = uid;
				gr.group_name = GroupName;
				
				try
				{
					string url = "http://api.carsite.example/1/grouping/creatgroup.json?uid="+uid+"&groupName="+GroupName;					
					JsonValue json = NetLibrary.GetData(url);
					
					if(json["ret"].ToString().Replace("\"", "") == "100")
						gr.id =json["data"].ToString().Replace("\"", "");
				}
				catch(Exception ex)
		        {
					Alert.showmsg(ex.Message);
				}
				return gr;
			}
			
			
			
			
		}
		
		
		
		private void ReleaseDesignerOutlets ()
		{
		}
	}
	
	public class Alert
	{
		public Alert()
		{
			
		}
		
		/// <summary>
		/// Shows an alert with the message and a single dismiss button, and returns without waiting
		/// for the tap.
		/// </summary>
		public static void showmsg(string msg)
		{
			UIAlertView alert = new UIAlertView("提示", msg, null, "确定", null);
		    alert.Show();
		}
	}
}
