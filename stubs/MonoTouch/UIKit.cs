// Stand-in for MonoTouch.UIKit's views and controls: only the members the app calls. Each view
// draws itself as lines of the touch shell's screen; what a user can act on becomes an item.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using MonoTouch.CoreAnimation;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;
using MonoTouch.ObjCRuntime;

namespace MonoTouch.UIKit
{
	public enum UIControlState { Normal = 0, Highlighted = 1, Disabled = 2, Selected = 4 }
	public enum UIBarMetrics { Default }
	public enum UIToolbarPosition { Any }
	public enum UITextAlignment { Left, Center, Right }
	public enum UITextBorderStyle { None, Line, Bezel, RoundedRect }
	public enum UIViewContentMode { ScaleToFill, ScaleAspectFit, ScaleAspectFill }
	public enum UIButtonType { Custom, RoundedRect }
	public enum UIActivityIndicatorViewStyle { WhiteLarge, White, Gray }
	public enum UIInterfaceOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 4, LandscapeRight = 3 }
	[Flags] public enum UIRemoteNotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	public class UIEvent : NSObject
	{
	}

	public class UITouch : NSObject
	{
		readonly PointF point;

		internal UITouch (PointF point)
		{
			this.point = point;
		}

		/// <summary>
		/// The view argument is ignored here, so the point comes back as the shell's touch command
		/// gave it, while UIKit converts it into that view's coordinate system.
		/// </summary>
		public PointF LocationInView (UIView view)
		{
			return point;
		}
	}

	public class UIResponder : NSObject
	{
		/// <summary>
		/// Always true in this stub, while UIKit's base responder refuses unless
		/// CanBecomeFirstResponder is true, which it is not by default.
		/// </summary>
		public virtual bool BecomeFirstResponder ()
		{
			return true;
		}

		public virtual bool ResignFirstResponder ()
		{
			return true;
		}

		public virtual void TouchesBegan (NSSet touches, UIEvent evt)
		{
		}
	}

	public class UIColor : NSObject
	{
		public static readonly UIColor Black = new UIColor (), White = new UIColor ();
		internal UIImage Pattern;

		/// <summary>
		/// The three components are ignored here, so every such color is alike, while UIKit builds
		/// the color from them on a 0 to 255 scale.
		/// </summary>
		public static UIColor FromRGB (int red, int green, int blue)
		{
			return new UIColor ();
		}

		public static UIColor FromPatternImage (UIImage image)
		{
			if (image == null)
				throw new ArgumentNullException ("image");
			return new UIColor { Pattern = image };
		}
	}

	public class UIFont : NSObject
	{
		/// <summary>
		/// Name and size are ignored and a font always comes back here, while UIKit gives null for
		/// a font name it does not know.
		/// </summary>
		public static UIFont FromName (string name, float size)
		{
			return new UIFont ();
		}
	}

	public class UIDevice : NSObject
	{
		public static readonly UIDevice CurrentDevice = new UIDevice ();

		/// <summary>
		/// A fixed value in this stub, while UIKit reports the operating system version of the
		/// device the app runs on.
		/// </summary>
		public string SystemVersion {
			get { return "5.1"; }
		}
	}

	public class UIScreen : NSObject
	{
		public static readonly UIScreen MainScreen = new UIScreen ();

		/// <summary>
		/// Always a 320 by 480 point screen here, whatever the device, while UIKit gives the real
		/// screen's bounds.
		/// </summary>
		public RectangleF Bounds {
			get { return new RectangleF (0, 0, 320, 480); }
		}
	}

	// Keeps the bytes it was made from; the name is the file it came from, if any.
	public class UIImage : NSObject
	{
		internal byte [] Data;
		internal string Name;

		public delegate void SaveStatus (UIImage image, NSError error);

		public static UIImage FromBundle (string name)
		{
			return FromFile (name) ?? FromFile (name + ".png") ?? FromFile (name + "@2x.png");
		}

		public static UIImage FromFile (string name)
		{
			var path = NSBundle.Path (name);
			return File.Exists (path) ? new UIImage { Data = File.ReadAllBytes (path), Name = Path.GetFileName (path) } : null;
		}

		public static UIImage LoadFromData (NSData data)
		{
			if (data == null)
				throw new ArgumentNullException ("data");
			// Any non-empty bytes make an image here, while UIKit returns null when the data
			// cannot be decoded as an image.
			return data.Length == 0 ? null : new UIImage { Data = data.ToArray () };
		}

		/// <summary>
		/// The size is ignored here and the copy shares the same bytes and name, while the
		/// MonoTouch method draws a new image at the requested size.
		/// </summary>
		public UIImage Scale (SizeF size)
		{
			return new UIImage { Data = Data, Name = Name };
		}

		public CGImage CGImage {
			get { return new CGImage (this); }
		}

		/// <summary>
		/// The quality is ignored here and the bytes come back as they were loaded, while UIKit
		/// encodes the picture anew as JPEG at that quality.
		/// </summary>
		public NSData AsJPEG (float quality)
		{
			return NSData.FromArray (Data);
		}

		// Writes the picture into the device folder's photos/ and calls back on the main thread.
		public void SaveToPhotosAlbum (SaveStatus status)
		{
			var dir = Device.PathOf ("photos");
			Directory.CreateDirectory (dir);
			File.WriteAllBytes (Path.Combine (dir, "IMG_" + DateTime.Now.ToString ("yyyyMMdd_HHmmssfff") + ".jpg"), Data);
			MainLoop.Post (() => status (this, null));
		}

		internal string Describe ()
		{
			return Name ?? "picture of " + Data.Length + " bytes";
		}
	}

	public class UIGestureRecognizer : NSObject
	{
		internal NSObject Target;
		internal Selector Action;

		public void AddTarget (NSObject target, Selector action)
		{
			Target = target;
			Action = action;
		}
	}

	public class UITapGestureRecognizer : UIGestureRecognizer
	{
		public uint NumberOfTapsRequired { get; set; }
	}

	public class UIView : UIResponder
	{
		internal List<UIView> subviews = new List<UIView> ();
		readonly List<UIGestureRecognizer> recognizers = new List<UIGestureRecognizer> ();
		internal string Outlet;
		RectangleF frame;

		public UIView ()
		{
		}

		public UIView (RectangleF frame)
		{
			Frame = frame;
		}

		public virtual RectangleF Frame {
			get { return frame; }
			set { frame = value; }
		}

		public RectangleF Bounds {
			get { return new RectangleF (PointF.Empty, frame.Size); }
		}

		public PointF Center {
			get { return new PointF (frame.X + frame.Width / 2, frame.Y + frame.Height / 2); }
			set { frame.Location = new PointF (value.X - frame.Width / 2, value.Y - frame.Height / 2); }
		}

		public bool Hidden { get; set; }
		public int Tag { get; set; }
		public UIColor BackgroundColor { get; set; }
		public UIViewContentMode ContentMode { get; set; }
		public UIView Superview { get; private set; }
		public readonly CALayer Layer = new CALayer ();

		public UIView [] Subviews {
			get { return subviews.ToArray (); }
		}

		public void AddSubview (UIView view)
		{
			view.RemoveFromSuperview ();
			view.Superview = this;
			subviews.Add (view);
		}

		public void RemoveFromSuperview ()
		{
			Superview?.subviews.Remove (this);
			Superview = null;
		}

		public void AddGestureRecognizer (UIGestureRecognizer recognizer)
		{
			recognizers.Add (recognizer);
		}

		// Calls the [Export]ed method that a double-tap recognizer's selector names.
		internal bool DoubleTap ()
		{
			var tap = recognizers.OfType<UITapGestureRecognizer> ().FirstOrDefault (r => r.NumberOfTapsRequired == 2);
			if (tap == null)
				return false;
			var method = tap.Target.GetType ().GetMethods (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.First (m => m.GetCustomAttribute<ExportAttribute> ()?.Selector == tap.Action.Name);
			method.Invoke (tap.Target, new object [] { tap });
			return true;
		}

		// The line this view shows, or null; an item when Tap or an Outlet makes it one.
		internal virtual string Describe ()
		{
			return recognizers.Count > 0 ? "view (double tap)" : null;
		}

		internal virtual void Draw (Screen s, int depth)
		{
			if (Hidden)
				return;
			var line = Describe ();
			if (line != null) {
				if (IsItem)
					s.Add (depth, line, this, TapAction, Names ().ToArray ());
				else
					s.Line (depth, line);
				depth++;
			}
			DrawContent (s, depth);
			foreach (var v in subviews.ToArray ())
				v.Draw (s, depth);
		}

		internal virtual bool IsItem {
			get { return recognizers.Count > 0; }
		}

		internal virtual Action TapAction {
			get { return null; }
		}

		internal virtual IEnumerable<string> Names ()
		{
			yield return Outlet;
		}

		internal virtual void DrawContent (Screen s, int depth)
		{
		}
	}

	public class UIControl : UIView
	{
		public UIControl ()
		{
		}

		public UIControl (RectangleF frame) : base (frame)
		{
		}

		public bool Enabled { get; set; } = true;
		public event EventHandler TouchUpInside, ValueChanged, EditingChanged;

		internal void Raise (string which)
		{
			var handler = which == "tap" ? TouchUpInside : which == "value" ? ValueChanged : EditingChanged;
			handler?.Invoke (this, EventArgs.Empty);
		}

		internal override bool IsItem {
			get { return true; }
		}
	}

	public class UILabel : UIView
	{
		public UILabel ()
		{
		}

		public UILabel (RectangleF frame) : base (frame)
		{
		}

		public string Text { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont Font { get; set; }
		public UITextAlignment TextAlignment { get; set; }

		internal override string Describe ()
		{
			return string.IsNullOrEmpty (Text) ? base.Describe () : "label \"" + Text + "\"";
		}
	}

	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string> ();
		readonly Dictionary<UIControlState, UIImage> images = new Dictionary<UIControlState, UIImage> ();

		public UIButton ()
		{
		}

		public UIButton (RectangleF frame) : base (frame)
		{
		}

		/// <summary>
		/// The button type is ignored here, while UIKit gives a system button of that type.
		/// </summary>
		public UIButton (UIButtonType type)
		{
		}

		public readonly UILabel TitleLabel = new UILabel ();

		public void SetTitle (string title, UIControlState state)
		{
			titles [state] = title;
		}

		/// <summary>
		/// Does nothing here, so the color is never kept or shown, while UIKit keeps a title color
		/// for each control state.
		/// </summary>
		public void SetTitleColor (UIColor color, UIControlState state)
		{
		}

		public void SetBackgroundImage (UIImage image, UIControlState state)
		{
			images [state] = image;
		}

		string Title {
			get { return titles.TryGetValue (UIControlState.Normal, out var t) ? t : null; }
		}

		string Image {
			get { return images.TryGetValue (UIControlState.Normal, out var i) ? i?.Name : null; }
		}

		internal override string Describe ()
		{
			return "button " + (Title ?? Image ?? "") + (Title != null && Image != null ? " (" + Image + ")" : "") + (Enabled ? "" : " (disabled)");
		}

		internal override Action TapAction {
			get { return () => { if (Enabled) Raise ("tap"); }; }
		}

		internal override IEnumerable<string> Names ()
		{
			return new [] { Outlet, Title?.Trim (), Image, Path.GetFileNameWithoutExtension (Image ?? "") };
		}
	}

	public class UITextField : UIControl
	{
		public UITextField ()
		{
		}

		public UITextField (RectangleF frame) : base (frame)
		{
		}

		public string Text { get; set; } = "";
		public string Placeholder { get; set; }
		public bool SecureTextEntry { get; set; }
		public UITextBorderStyle BorderStyle { get; set; }

		internal void Type (string text)
		{
			if (!Enabled)
				return;
			Text = text;
			Raise ("editing");
		}

		internal override string Describe ()
		{
			var shown = string.IsNullOrEmpty (Text) ? "(" + Placeholder + ")" : "\"" + (SecureTextEntry ? new string ('*', Text.Length) : Text) + "\"";
			return "field " + shown + (Enabled ? "" : " (disabled)");
		}

		internal override IEnumerable<string> Names ()
		{
			return new [] { Outlet, Placeholder };
		}
	}

	public class UIImageView : UIView
	{
		public UIImageView ()
		{
		}

		public UIImageView (RectangleF frame) : base (frame)
		{
		}

		public UIImage Image { get; set; }

		internal override string Describe ()
		{
			return Image == null ? base.Describe () : "image " + Image.Describe ();
		}

		internal override IEnumerable<string> Names ()
		{
			return new [] { Outlet, Image?.Name };
		}
	}

	public class UIScrollView : UIView
	{
		public SizeF ContentSize { get; set; }
		public float ZoomScale { get; private set; } = 1;
		public Func<UIScrollView, UIView> ViewForZoomingInScrollView { get; set; }

		// Zooming needs the view to zoom, as on iOS; that view's frame grows with the scale.
		public void SetZoomScale (float scale, bool animated)
		{
			// No minimum or maximum zoom scale limits the scale here, while UIKit clamps to them,
			// and its default maximum of 1 stops a scroll view from zooming in until that maximum
			// is raised.
			var view = ViewForZoomingInScrollView?.Invoke (this);
			if (view == null)
				return;
			var f = view.Frame;
			view.Frame = new RectangleF (f.X, f.Y, f.Width * scale / ZoomScale, f.Height * scale / ZoomScale);
			ZoomScale = scale;
		}

		internal override string Describe ()
		{
			var line = base.Describe ();
			return ZoomScale == 1 ? line : (line ?? "view") + " zoomed " + ZoomScale + "x";
		}
	}

	public class UIActivityIndicatorView : UIView
	{
		public UIActivityIndicatorView ()
		{
		}

		public UIActivityIndicatorView (UIActivityIndicatorViewStyle style)
		{
		}

		public bool IsAnimating { get; private set; }

		public void StartAnimating ()
		{
			IsAnimating = true;
		}

		public void StopAnimating ()
		{
			IsAnimating = false;
		}

		internal override string Describe ()
		{
			return IsAnimating ? "(working...)" : null;
		}
	}

	public class UISegmentedControl : UIControl
	{
		internal List<string> Titles = new List<string> ();

		public UISegmentedControl ()
		{
		}

		public UISegmentedControl (object [] items)
		{
			Titles = items.Select (i => i.ToString ()).ToList ();
		}

		public int SelectedSegment { get; set; }

		internal void Choose (int index)
		{
			SelectedSegment = index;
			Raise ("value");
		}

		internal override string Describe ()
		{
			return "segments " + string.Join (" | ", Titles.Select ((t, i) => i == SelectedSegment ? "<" + t + ">" : t));
		}

		internal override IEnumerable<string> Names ()
		{
			return Titles.Append (Outlet);
		}
	}

	public class UIPickerViewModel : NSObject
	{
		public virtual int GetComponentCount (UIPickerView picker)
		{
			return 0;
		}

		public virtual int GetRowsInComponent (UIPickerView picker, int component)
		{
			return 0;
		}

		public virtual string GetTitle (UIPickerView picker, int row, int component)
		{
			return null;
		}

		public virtual void Selected (UIPickerView picker, int row, int component)
		{
		}

		public virtual float GetComponentWidth (UIPickerView picker, int component)
		{
			return 0;
		}
	}

	public class UIPickerView : UIView
	{
		UIPickerViewModel model;
		int [] selected = new int [0];

		public bool ShowSelectionIndicator { get; set; }

		public UIPickerViewModel Model {
			get { return model; }
			set {
				model = value;
				selected = new int [value.GetComponentCount (this)];
			}
		}

		public int SelectedRowInComponent (int component)
		{
			return selected [component];
		}

		internal void Pick (int component, int row)
		{
			selected [component] = row;
			model.Selected (this, row, component);
		}

		internal override string Describe ()
		{
			return "picker";
		}

		internal override bool IsItem {
			get { return true; }
		}

		internal override void DrawContent (Screen s, int depth)
		{
			for (int c = 0; c < selected.Length; c++) {
				var rows = Enumerable.Range (0, model.GetRowsInComponent (this, c)).Select (r => model.GetTitle (this, r, c));
				s.Line (depth, "component " + c + ": " + string.Join (" | ", rows.Select ((t, r) => r == selected [c] ? "<" + t + ">" : t)));
			}
		}
	}

	public class UISearchBarTextChangedEventArgs : EventArgs
	{
	}

	public class UISearchBar : UIView
	{
		bool editing;

		public UISearchBar (RectangleF frame) : base (frame)
		{
		}

		public string Text { get; set; } = "";
		public string Placeholder { get; set; }
		public bool ShowsCancelButton { get; set; }
		public event EventHandler OnEditingStarted, CancelButtonClicked;
		public event EventHandler<UISearchBarTextChangedEventArgs> TextChanged;
		public Func<UISearchBar, bool> ShouldEndEditing { get; set; }

		internal void Type (string text)
		{
			if (!editing) {
				editing = true;
				OnEditingStarted?.Invoke (this, EventArgs.Empty);
			}
			Text = text;
			TextChanged?.Invoke (this, new UISearchBarTextChangedEventArgs ());
		}

		public override bool ResignFirstResponder ()
		{
			if (editing && (ShouldEndEditing == null || ShouldEndEditing (this)))
				editing = false;
			return !editing;
		}

		internal override string Describe ()
		{
			return "search " + (Text.Length > 0 ? "\"" + Text + "\"" : "(" + Placeholder + ")") + (ShowsCancelButton ? " [tap: cancel]" : "");
		}

		internal override bool IsItem {
			get { return true; }
		}

		internal override Action TapAction {
			get { return () => { if (ShowsCancelButton) CancelButtonClicked?.Invoke (this, EventArgs.Empty); }; }
		}

		internal override IEnumerable<string> Names ()
		{
			return new [] { Outlet, "search", Placeholder };
		}
	}

	// Fetches the page in the background (LoadFinished, or LoadError when it cannot be had);
	// nothing is rendered but its address.
	public class UIWebView : UIView
	{
		string url, state;

		public event EventHandler LoadStarted, LoadFinished, LoadError;

		public void LoadRequest (NSUrlRequest request)
		{
			url = request.Url.AbsoluteString;
			state = "loading";
			LoadStarted?.Invoke (this, EventArgs.Empty);
			System.Threading.ThreadPool.QueueUserWorkItem (_ => {
				var data = NSData.FromUrl (request.Url);
				MainLoop.Post (() => {
					state = data == null ? "failed to load" : "loaded, " + data.Length + " bytes";
					(data == null ? LoadError : LoadFinished)?.Invoke (this, EventArgs.Empty);
				});
			});
		}

		internal override string Describe ()
		{
			return url == null ? "web page" : "web page " + url + " (" + state + ")";
		}
	}

	public class UIButtonEventArgs : EventArgs
	{
		public int ButtonIndex { get; internal set; }
	}

	// Show puts it on the screen; the shell's "alert INDEX" clicks a button and closes it.
	public class UIAlertView : UIView
	{
		internal static readonly List<UIAlertView> Shown = new List<UIAlertView> ();
		readonly List<string> buttons = new List<string> ();

		public UIAlertView ()
		{
		}

		public UIAlertView (string title, string message, NSObject del, string cancelButtonTitle, params string [] otherButtons)
		{
			Title = title;
			Message = message;
			if (cancelButtonTitle != null)
				buttons.Add (cancelButtonTitle);
			buttons.AddRange ((otherButtons ?? new string [0]).Where (b => b != null));
		}

		public string Title { get; set; }
		public string Message { get; set; }
		public event EventHandler<UIButtonEventArgs> Clicked;

		public void AddButton (string title)
		{
			buttons.Add (title);
		}

		public void Show ()
		{
			Shown.Add (this);
		}

		internal bool Click (int index)
		{
			if (index < 0 || index >= buttons.Count)
				return false;
			Shown.Remove (this);
			Clicked?.Invoke (this, new UIButtonEventArgs { ButtonIndex = index });
			return true;
		}

		internal void Draw (Screen s)
		{
			s.Line (0, "alert: " + Title + ": " + Message);
			s.Line (1, string.Join ("  ", buttons.Select ((b, i) => "(" + i + ") " + b)));
		}
	}

	public enum UIBarButtonSystemItem { Done, Cancel, Edit, Save, Add, FlexibleSpace }
	public enum UIBarButtonItemStyle { Plain, Bordered, Done }

	public class UIBarButtonItem : NSObject
	{
		public UIBarButtonItem ()
		{
		}

		public UIBarButtonItem (UIView customView)
		{
			CustomView = customView;
		}

		public UIBarButtonItem (UIBarButtonSystemItem item)
		{
			System = item;
		}

		/// <summary>
		/// Target and action are dropped here, so a tap only raises Clicked, while UIKit sends the
		/// action to the target.
		/// </summary>
		public UIBarButtonItem (string title, UIBarButtonItemStyle style, NSObject target, Selector action)
		{
			Title = title;
			Style = style;
		}

		internal UIBarButtonSystemItem? System;
		public UIView CustomView { get; set; }
		public string Title { get; set; }
		public UIBarButtonItemStyle Style { get; set; }
		public event EventHandler Clicked;

		internal void Draw (Screen s, int depth, string where)
		{
			if (System == UIBarButtonSystemItem.FlexibleSpace)
				return;
			if (CustomView != null)
				CustomView.Draw (s, depth);
			else
				s.Add (depth, where + "button " + (Title ?? System.ToString ()), this, () => Clicked?.Invoke (this, EventArgs.Empty), Title);
		}
	}

	public class UIToolbar : UIView
	{
		public UIToolbar (RectangleF frame) : base (frame)
		{
		}

		public UIBarButtonItem [] Items { get; set; }

		/// <summary>
		/// Does nothing here, so the image never shows, while UIKit draws the toolbar with it.
		/// </summary>
		public void SetBackgroundImage (UIImage image, UIToolbarPosition position, UIBarMetrics metrics)
		{
		}

		internal override string Describe ()
		{
			return "toolbar";
		}

		internal override void DrawContent (Screen s, int depth)
		{
			foreach (var item in Items ?? new UIBarButtonItem [0])
				item.Draw (s, depth, "");
		}
	}

	public class UIWindow : UIView
	{
		public UIWindow (RectangleF frame) : base (frame)
		{
		}

		public UIViewController RootViewController { get; set; }

		public void MakeKeyAndVisible ()
		{
			UIApplication.SharedApplication.KeyWindow = this;
			Refresh ();
		}

		List<UIViewController> visible = new List<UIViewController> ();

		// The controllers on screen, from the root to the top; a presented controller hides
		// everything below it.
		internal List<UIViewController> Chain ()
		{
			var chain = new List<UIViewController> ();
			for (var c = RootViewController; c != null;) {
				if (c.PresentedViewController != null) {
					chain.Clear ();
					c = c.PresentedViewController;
					continue;
				}
				chain.Add (c);
				c = (c as UINavigationController)?.TopViewController ?? (c as UITabBarController)?.SelectedViewController;
			}
			return chain;
		}

		internal UIViewController Top {
			get { return Chain ().LastOrDefault (); }
		}

		// Calls ViewWillDisappear and ViewWillAppear for what left or came on screen.
		internal void Refresh ()
		{
			var chain = Chain ();
			var old = visible;
			visible = chain;
			foreach (var c in old.Where (c => !chain.Contains (c)))
				c.ViewWillDisappear (true);
			foreach (var c in chain.Where (c => !old.Contains (c))) {
				var view = c.View;
				c.ViewWillAppear (true);
			}
		}

		internal void Draw (Screen s)
		{
			var chain = Chain ();
			var nav = chain.OfType<UINavigationController> ().LastOrDefault ();
			if (nav != null && !nav.NavigationBarHidden)
				nav.DrawBar (s);
			var top = chain.LastOrDefault ();
			if (top != null) {
				s.Line (0, "screen: " + top.GetType ().Name);
				top.DrawScreen (s);
			}
			var tabs = chain.OfType<UITabBarController> ().LastOrDefault ();
			if (tabs != null)
				tabs.DrawTabs (s);
		}
	}

	public class UIApplicationDelegate : NSObject
	{
		public virtual bool FinishedLaunching (UIApplication app, NSDictionary options)
		{
			return true;
		}

		public virtual void RegisteredForRemoteNotifications (UIApplication application, NSData deviceToken)
		{
		}

		public virtual void ReceivedRemoteNotification (UIApplication application, NSDictionary userInfo)
		{
		}
	}

	public class UIApplication : NSObject
	{
		public static UIApplication SharedApplication { get; internal set; }
		internal UIApplicationDelegate Delegate;
		internal UIWindow KeyWindow;

		// The badge stays on the home screen between launches, so it is kept in the device folder.
		public int ApplicationIconBadgeNumber {
			get { return File.Exists (Device.PathOf ("badge")) ? int.Parse (File.ReadAllText (Device.PathOf ("badge"))) : 0; }
			set {
				Directory.CreateDirectory (Device.Home);
				File.WriteAllText (Device.PathOf ("badge"), value.ToString ());
			}
		}
		public bool NetworkActivityIndicatorVisible { get; set; }

		/// <summary>
		/// Does nothing here, while UIKit shows or hides the status bar.
		/// </summary>
		public void SetStatusBarHidden (bool hidden, bool animated)
		{
		}

		// The device answers later, on the main thread, with the token kept in the device folder.
		public void RegisterForRemoteNotificationTypes (UIRemoteNotificationType types)
		{
			// The requested types are ignored and registration never fails here, unlike UIKit,
			// which can report a failure to the delegate instead of a token.
			MainLoop.Post (() => Delegate.RegisteredForRemoteNotifications (this, NSData.FromArray (Device.PushToken ())));
		}

		public static void Main (string [] args, string principalClassName, string delegateClassName)
		{
			Console.Write (TouchShell.Launch (delegateClassName));
			TouchShell.Run (Console.In, Console.Out);
		}
	}
}
