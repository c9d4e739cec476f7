// Stand-in for MonoTouch.UIKit's controllers, tables and the image picker: only the members the
// app calls. Navigation, tabs and modal presentation work as on iOS.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MonoTouch.CoreAnimation;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	public class UIViewController : UIResponder
	{
		readonly string nibName;
		UIView view;
		UINavigationItem navigationItem;
		string title;

		public UIViewController ()
		{
		}

		public UIViewController (string nibName, NSBundle bundle)
		{
			this.nibName = nibName;
		}

		// The view is made (from the nib, if one was named) when it is first used.
		public UIView View {
			get {
				if (view == null) {
					if (nibName != null)
						Nib.Load (nibName, this);
					else
						LoadView ();
					ViewDidLoad ();
				}
				return view;
			}
			set { view = value; }
		}

		public virtual void LoadView ()
		{
			view = new UIView (UIScreen.MainScreen.Bounds);
		}

		public string Title {
			get { return title; }
			// Only NavigationItem.Title follows Title in this stub. In UIKit, setting a view
			// controller's title also updates its tab bar item's title, which DrawTabs here
			// prefers when present.
			set { title = NavigationItem.Title = value; }
		}

		public UINavigationItem NavigationItem {
			get { return navigationItem ?? (navigationItem = new UINavigationItem ()); }
		}

		public UITabBarItem TabBarItem { get; set; }
		public UIViewController ParentViewController { get; internal set; }
		public UIViewController PresentedViewController { get; private set; }
		public UIViewController PresentingViewController { get; private set; }

		public UINavigationController NavigationController {
			get {
				for (var c = ParentViewController; c != null; c = c.ParentViewController)
					if (c is UINavigationController nav)
						return nav;
				return null;
			}
		}

		public virtual void ViewDidLoad ()
		{
		}

		public virtual void ViewDidUnload ()
		{
		}

		public virtual void ViewWillAppear (bool animated)
		{
		}

		public virtual void ViewWillDisappear (bool animated)
		{
		}

		public virtual void DidReceiveMemoryWarning ()
		{
		}

		public virtual bool ShouldAutorotateToInterfaceOrientation (UIInterfaceOrientation toInterfaceOrientation)
		{
			return toInterfaceOrientation == UIInterfaceOrientation.Portrait;
		}

		public void PresentModalViewController (UIViewController controller, bool animated)
		{
			PresentedViewController = controller;
			controller.PresentingViewController = this;
			Refresh ();
		}

		// On a presenter it dismisses what it presented; on a presented controller (or one inside
		// a presented container) it dismisses that.
		public void DismissModalViewControllerAnimated (bool animated)
		{
			var c = this;
			while (c.PresentedViewController == null && c.PresentingViewController == null && c.ParentViewController != null)
				c = c.ParentViewController;
			var presenter = c.PresentedViewController != null ? c : c.PresentingViewController;
			if (presenter == null)
				return;
			presenter.PresentedViewController.PresentingViewController = null;
			presenter.PresentedViewController = null;
			Refresh ();
		}

		internal static void Refresh ()
		{
			UIApplication.SharedApplication.KeyWindow?.Refresh ();
		}

		internal virtual void DrawScreen (Screen s)
		{
			View.Draw (s, 0);
		}
	}

	public class UINavigationItem : NSObject
	{
		public string Title { get; set; }
		public UIBarButtonItem LeftBarButtonItem { get; private set; }
		public UIBarButtonItem RightBarButtonItem { get; private set; }

		public void SetLeftBarButtonItem (UIBarButtonItem item, bool animated)
		{
			LeftBarButtonItem = item;
		}

		public void SetRightBarButtonItem (UIBarButtonItem item, bool animated)
		{
			RightBarButtonItem = item;
		}
	}

	public class UINavigationBar : UIView
	{
		/// <summary>
		/// Does nothing in this stub; in UIKit it sets the image drawn behind the bar for the given
		/// metrics.
		/// </summary>
		public void SetBackgroundImage (UIImage image, UIBarMetrics metrics)
		{
		}
	}

	public class UINavigationController : UIViewController
	{
		readonly List<UIViewController> stack = new List<UIViewController> ();

		public UINavigationController ()
		{
		}

		public UINavigationController (UIViewController root)
		{
			PushViewController (root, false);
		}

		public bool NavigationBarHidden { get; set; }
		public readonly UINavigationBar NavigationBar = new UINavigationBar ();

		public UIViewController TopViewController {
			get { return stack.LastOrDefault (); }
		}

		public UIViewController [] ViewControllers {
			get { return stack.ToArray (); }
		}

		public void PushViewController (UIViewController controller, bool animated)
		{
			controller.ParentViewController = this;
			stack.Add (controller);
			Refresh ();
		}

		public UIViewController PopViewControllerAnimated (bool animated)
		{
			if (stack.Count < 2)
				return null;
			var top = TopViewController;
			stack.Remove (top);
			Refresh ();
			return top;
		}

		public void PopToRootViewController (bool animated)
		{
			PopToViewController (stack [0], animated);
		}

		public void PopToViewController (UIViewController controller, bool animated)
		{
			// A controller not on the stack makes IndexOf -1, so this removes every controller,
			// root included, where UIKit throws. UIKit also returns the popped controllers, which
			// this stub does not.
			stack.RemoveRange (stack.IndexOf (controller) + 1, stack.Count - stack.IndexOf (controller) - 1);
			Refresh ();
		}

		// The bar shows the top controller's title and items, or a back button where it has none.
		internal void DrawBar (Screen s)
		{
			var item = TopViewController.NavigationItem;
			s.Line (0, "bar: " + item.Title);
			if (item.LeftBarButtonItem != null)
				item.LeftBarButtonItem.Draw (s, 1, "left ");
			else if (stack.Count > 1)
				s.Add (1, "left button back", this, () => PopViewControllerAnimated (true), "back");
			item.RightBarButtonItem?.Draw (s, 1, "right ");
		}
	}

	public class UITabBarItem : NSObject
	{
		public string Title { get; set; }

		/// <summary>
		/// image and tag are dropped in this stub; UIKit keeps them as the item's Image and Tag.
		/// </summary>
		public UITabBarItem (string title, UIImage image, int tag)
		{
			Title = title;
		}
	}

	public class UITabBarController : UIViewController
	{
		UIViewController [] controllers = new UIViewController [0];
		int selected;

		public UIViewController [] ViewControllers {
			get { return controllers; }
			set {
				controllers = value;
				foreach (var c in value)
					c.ParentViewController = this;
				Refresh ();
			}
		}

		public int SelectedIndex {
			get { return selected; }
			set {
				selected = value;
				Refresh ();
			}
		}

		public UIViewController SelectedViewController {
			get { return controllers.Length > 0 ? controllers [selected] : null; }
		}

		internal void DrawTabs (Screen s)
		{
			s.Line (0, "tabs:");
			for (int i = 0; i < controllers.Length; i++) {
				int index = i;
				var title = controllers [i].TabBarItem?.Title ?? controllers [i].Title;
				s.Add (1, "tab " + title + (i == selected ? " (selected)" : ""), controllers [i], () => SelectedIndex = index, title);
			}
		}
	}

	public enum UITableViewStyle { Plain, Grouped }
	public enum UITableViewCellStyle { Default, Value1, Value2, Subtitle }
	public enum UITableViewCellSelectionStyle { None, Blue, Gray }
	public enum UITableViewCellAccessory { None, DisclosureIndicator, DetailDisclosureButton, Checkmark }
	public enum UITableViewCellEditingStyle { None, Delete, Insert }
	public enum UITableViewRowAnimation { Fade, Right, Left, Top, Bottom, None }

	public class UITableViewSource : NSObject
	{
		public virtual int NumberOfSections (UITableView tableView)
		{
			return 1;
		}

		public virtual int RowsInSection (UITableView tableview, int section)
		{
			return 0;
		}

		public virtual UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
		{
			return null;
		}

		public virtual float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
		{
			return 44;
		}

		public virtual void RowSelected (UITableView tableView, NSIndexPath indexPath)
		{
		}

		public virtual string TitleForHeader (UITableView tableView, int section)
		{
			return null;
		}

		public virtual UIView GetViewForHeader (UITableView tableView, int section)
		{
			return null;
		}

		public virtual string TitleForFooter (UITableView tableView, int section)
		{
			return null;
		}

		public virtual bool CanEditRow (UITableView tableView, NSIndexPath indexPath)
		{
			return true;
		}

		public virtual UITableViewCellEditingStyle EditingStyleForRow (UITableView tableView, NSIndexPath indexPath)
		{
			return UITableViewCellEditingStyle.Delete;
		}

		public virtual void CommitEditingStyle (UITableView tableView, UITableViewCellEditingStyle editingStyle, NSIndexPath indexPath)
		{
		}

		public virtual string TitleForDeleteConfirmation (UITableView tableView, NSIndexPath indexPath)
		{
			return "Delete";
		}
	}

	public class UITableViewCell : UIView
	{
		UILabel textLabel, detailTextLabel;
		UIImageView imageView;

		public UITableViewCell ()
		{
		}

		/// <summary>
		/// style is ignored in this stub, so DetailTextLabel hands out a label for every cell.
		/// UIKit gives null there for the Default style and lays out the labels by style.
		/// </summary>
		public UITableViewCell (UITableViewCellStyle style, string reuseIdentifier)
		{
			ReuseIdentifier = reuseIdentifier;
		}

		public string ReuseIdentifier { get; internal set; }
		public UITableViewCellAccessory Accessory { get; set; }
		public UITableViewCellSelectionStyle SelectionStyle { get; set; }

		public UILabel TextLabel {
			get { return textLabel ?? (textLabel = new UILabel ()); }
		}

		public UILabel DetailTextLabel {
			get { return detailTextLabel ?? (detailTextLabel = new UILabel ()); }
		}

		public UIImageView ImageView {
			get { return imageView ?? (imageView = new UIImageView ()); }
		}

		internal override string Describe ()
		{
			var parts = new [] { imageView?.Image?.Describe (), textLabel?.Text, detailTextLabel?.Text }.Where (p => !string.IsNullOrEmpty (p));
			return "row " + string.Join (" / ", parts) + (Accessory == UITableViewCellAccessory.DisclosureIndicator ? " >" : "");
		}
	}

	// Asks its source for cells when it is (re)loaded and keeps them until the next reload, as iOS
	// keeps the visible cells; cells given back go to a reuse pool for DequeueReusableCell.
	public class UITableView : UIScrollView
	{
		UITableViewSource source;
		List<List<UITableViewCell>> cells;
		readonly Dictionary<string, Queue<UITableViewCell>> pool = new Dictionary<string, Queue<UITableViewCell>> ();

		internal class Row
		{
			public UITableView Table;
			public NSIndexPath Path;
		}

		public UITableView ()
		{
		}

		public UITableView (RectangleF frame)
		{
			Frame = frame;
		}

		public bool Editing { get; private set; }

		public UITableViewSource Source {
			get { return source; }
			set {
				source = value;
				ReloadData ();
			}
		}

		public void ReloadData ()
		{
			foreach (var cell in cells?.SelectMany (c => c) ?? Enumerable.Empty<UITableViewCell> ())
				GiveBack (cell);
			cells = null;
		}

		void GiveBack (UITableViewCell cell)
		{
			if (cell.ReuseIdentifier == null)
				return;
			if (!pool.ContainsKey (cell.ReuseIdentifier))
				pool [cell.ReuseIdentifier] = new Queue<UITableViewCell> ();
			pool [cell.ReuseIdentifier].Enqueue (cell);
		}

		public UITableViewCell DequeueReusableCell (string identifier)
		{
			return pool.TryGetValue (identifier, out var q) && q.Count > 0 ? q.Dequeue () : null;
		}

		List<List<UITableViewCell>> Cells {
			get {
				if (cells == null && source != null) {
					cells = new List<List<UITableViewCell>> ();
					for (int s = 0; s < source.NumberOfSections (this); s++) {
						cells.Add (new List<UITableViewCell> ());
						for (int r = 0; r < source.RowsInSection (this, s); r++)
							cells [s].Add (source.GetCell (this, NSIndexPath.FromRowSection (r, s)));
					}
				}
				return cells ?? new List<List<UITableViewCell>> ();
			}
		}

		public UITableViewCell [] VisibleCells {
			get { return Cells.SelectMany (c => c).ToArray (); }
		}

		public void SetEditing (bool editing, bool animated)
		{
			Editing = editing;
		}

		/// <summary>
		/// BeginUpdates and EndUpdates do nothing in this stub, and InsertRows and DeleteRows
		/// change the cell lists at once. Nothing checks that the source's row counts agree with
		/// the rows after the change, whereas UIKit throws when they differ.
		/// </summary>
		public void BeginUpdates ()
		{
		}

		public void EndUpdates ()
		{
		}

		public void InsertRows (NSIndexPath [] paths, UITableViewRowAnimation animation)
		{
			foreach (var p in paths)
				Cells [p.Section].Insert (p.Row, source.GetCell (this, p));
		}

		public void DeleteRows (NSIndexPath [] paths, UITableViewRowAnimation animation)
		{
			foreach (var p in paths.OrderByDescending (p => p.Row)) {
				GiveBack (Cells [p.Section] [p.Row]);
				Cells [p.Section].RemoveAt (p.Row);
			}
		}

		internal void CommitEdit (NSIndexPath path)
		{
			if (Editing && source.CanEditRow (this, path))
				source.CommitEditingStyle (this, source.EditingStyleForRow (this, path), path);
		}

		internal override string Describe ()
		{
			return base.Describe () ?? "table";
		}

		internal override void DrawContent (Screen s, int depth)
		{
			var all = Cells;
			for (int section = 0; section < all.Count; section++) {
				var header = source.GetViewForHeader (this, section);
				if (header != null)
					header.Draw (s, depth);
				var title = source.TitleForHeader (this, section);
				if (!string.IsNullOrEmpty (title))
					s.Line (depth, "-- " + title);
				for (int r = 0; r < all [section].Count; r++) {
					var cell = all [section] [r];
					var path = NSIndexPath.FromRowSection (r, section);
					var edit = Editing ? " (edit: " + source.EditingStyleForRow (this, path).ToString ().ToLower () + ")" : "";
					var names = cell.subviews.OfType<UILabel> ().Select (l => l.Text).Append (cell.Outlet).Append (cell.TextLabel.Text);
					s.Add (depth, cell.Describe () + edit, new Row { Table = this, Path = path }, () => source.RowSelected (this, path), names.ToArray ());
					foreach (var v in cell.subviews.ToArray ())
						v.Draw (s, depth + 1);
				}
				var footer = source.TitleForFooter (this, section);
				if (!string.IsNullOrEmpty (footer))
					s.Line (depth, "-- " + footer);
			}
		}
	}

	public class UITableViewController : UIViewController
	{
		public UITableViewController ()
		{
		}

		public UITableViewController (string nibName, NSBundle bundle) : base (nibName, bundle)
		{
		}

		/// <summary>
		/// style is ignored, and LoadView makes a table with no style. In UIKit this constructor
		/// makes a plain or grouped table as asked.
		/// </summary>
		public UITableViewController (UITableViewStyle style)
		{
		}

		public override void LoadView ()
		{
			View = new UITableView (UIScreen.MainScreen.Bounds);
		}

		public UITableView TableView {
			get { return (UITableView) View; }
		}
	}

	public enum UIImagePickerControllerSourceType { PhotoLibrary, Camera, SavedPhotosAlbum }

	public class UIImagePickerControllerDelegate : NSObject
	{
		public virtual void Canceled (UIImagePickerController picker)
		{
		}

		public virtual void FinishedPickingMedia (UIImagePickerController picker, NSDictionary info)
		{
		}
	}

	// The camera takes the pictures of the device folder's camera/ in turn; the library offers photos/.
	public class UIImagePickerController : UIViewController
	{
		public static readonly NSString OriginalImage = new NSString ("UIImagePickerControllerOriginalImage");
		static int shot;

		public UIImagePickerControllerSourceType SourceType { get; set; }
		public UIView CameraOverlayView { get; set; }
		public bool ShowsCameraControls { get; set; } = true;
		public UIImagePickerControllerDelegate Delegate { get; set; }

		static string Folder (UIImagePickerControllerSourceType type)
		{
			return Device.PathOf (type == UIImagePickerControllerSourceType.Camera ? "camera" : "photos");
		}

		static string [] Pictures (UIImagePickerControllerSourceType type)
		{
			var dir = Folder (type);
			return Directory.Exists (dir) ? Directory.GetFiles (dir).Select (Path.GetFileName).OrderBy (f => f).ToArray () : new string [0];
		}

		public static bool IsSourceTypeAvailable (UIImagePickerControllerSourceType type)
		{
			return type != UIImagePickerControllerSourceType.Camera || Directory.Exists (Folder (type));
		}

		public void TakePicture ()
		{
			var pictures = Pictures (UIImagePickerControllerSourceType.Camera);
			if (pictures.Length > 0)
				Pick (pictures [shot++ % pictures.Length]);
		}

		void Pick (string file)
		{
			var info = new NSDictionary ();
			var data = File.ReadAllBytes (Path.Combine (Folder (SourceType), file));
			info.Items [OriginalImage] = new UIImage { Data = data, Name = file };
			Delegate.FinishedPickingMedia (this, info);
		}

		internal string Answer (string file)
		{
			if (file == null) {
				Delegate.Canceled (this);
				return null;
			}
			if (SourceType == UIImagePickerControllerSourceType.Camera || !Pictures (SourceType).Contains (file))
				return "no picture " + file + " to choose";
			Pick (file);
			return null;
		}

		internal override void DrawScreen (Screen s)
		{
			if (SourceType == UIImagePickerControllerSourceType.Camera) {
				s.Line (0, "camera" + (ShowsCameraControls ? "" : " (no controls)"));
				CameraOverlayView?.Draw (s, 1);
			} else
				s.Line (0, "photos (choose FILE, or cancel): " + string.Join (" ", Pictures (SourceType)));
		}
	}
}
