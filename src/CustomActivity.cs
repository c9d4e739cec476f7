using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	/// <summary>
	/// An activity indicator centred over the view it is given, hidden until show.
	/// </summary>
	public class CustomActivity : NSObject
	{
		UIActivityIndicatorView indicator;

		public CustomActivity (UIView view)
		{
			indicator = new UIActivityIndicatorView (UIActivityIndicatorViewStyle.WhiteLarge);
			indicator.Center = view.Center;
			view.AddSubview (indicator);
		}

		public void show ()
		{
			indicator.Superview.AddSubview (indicator);
			indicator.StartAnimating ();
		}

		public void hide ()
		{
			indicator.StopAnimating ();
		}

		public override void Dispose ()
		{
			indicator.RemoveFromSuperview ();
		}
	}
}
