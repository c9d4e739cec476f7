// Stand-in for MonoTouch.Dialog: only the members the app calls. The elements are drawn as the
// rows of a table, so the shell lists them and drives them like any other row.
using System.Collections;
using System.Collections.Generic;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace MonoTouch.Dialog
{
	public class Element : NSObject
	{
		public string Caption;

		public Element (string caption)
		{
			Caption = caption;
		}

		public virtual UITableViewCell GetCell (UITableView tv)
		{
			var cell = new UITableViewCell (UITableViewCellStyle.Default, null);
			cell.TextLabel.Text = Caption;
			return cell;
		}

		public virtual void Selected (DialogViewController dvc, UITableView tableView, NSIndexPath path)
		{
		}
	}

	public class StyledStringElement : Element
	{
		readonly NSAction tapped;

		public StyledStringElement (string caption, NSAction tapped) : base (caption)
		{
			this.tapped = tapped;
		}

		public UITableViewCellAccessory Accessory { get; set; }
		public UIImage Image { get; set; }
		/// <summary>
		/// Font is stored but never applied in GetCell here, unlike MonoTouch.Dialog, whose styled
		/// element sets the cell label's font from it.
		/// </summary>
		public UIFont Font { get; set; }

		public override UITableViewCell GetCell (UITableView tv)
		{
			var cell = base.GetCell (tv);
			cell.Accessory = Accessory;
			cell.ImageView.Image = Image;
			return cell;
		}

		public override void Selected (DialogViewController dvc, UITableView tableView, NSIndexPath path)
		{
			tapped?.Invoke ();
		}
	}

	// Keeps its own text entry, so what was typed stays when the table is drawn again.
	public class EntryElement : Element
	{
		readonly UITextField entry;

		public EntryElement (string caption, string placeholder, string value) : this (caption, placeholder, value, false)
		{
		}

		public EntryElement (string caption, string placeholder, string value, bool isPassword) : base (caption)
		{
			entry = new UITextField { Placeholder = placeholder, Text = value ?? "", SecureTextEntry = isPassword };
			entry.Outlet = caption;
		}

		public string Value {
			get { return entry.Text; }
			set { entry.Text = value; }
		}

		public override UITableViewCell GetCell (UITableView tv)
		{
			var cell = base.GetCell (tv);
			cell.AddSubview (entry);
			return cell;
		}
	}

	public class Section : NSObject, IEnumerable<Element>
	{
		internal readonly List<Element> Elements = new List<Element> ();
		internal string Caption, Footer;
		internal UIView HeaderView;

		public Section (string caption = null, string footer = null)
		{
			Caption = caption;
			Footer = footer;
		}

		public Section (UIView header)
		{
			HeaderView = header;
		}

		public void Add (Element element)
		{
			Elements.Add (element);
		}

		public IEnumerator<Element> GetEnumerator ()
		{
			return Elements.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}

	public class RootElement : Element, IEnumerable<Section>
	{
		internal readonly List<Section> Sections = new List<Section> ();

		public RootElement (string caption) : base (caption)
		{
		}

		public void Add (Section section)
		{
			Sections.Add (section);
		}

		public IEnumerator<Section> GetEnumerator ()
		{
			return Sections.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}

	public class DialogViewController : UITableViewController
	{
		RootElement root;

		public DialogViewController (UITableViewStyle style, RootElement root) : this (style, root, false)
		{
		}

		/// <summary>
		/// The pushing flag is ignored in this stub. In MonoTouch.Dialog it decides whether the
		/// controller shows a back button when it appears.
		/// </summary>
		public DialogViewController (UITableViewStyle style, RootElement root, bool pushing) : base (style)
		{
			this.root = root;
		}

		public RootElement Root {
			get { return root; }
			set {
				root = value;
				TableView.ReloadData ();
			}
		}

		public override void LoadView ()
		{
			base.LoadView ();
			TableView.Source = new Source (this);
		}

		public void ReloadData ()
		{
			TableView.ReloadData ();
		}

		class Source : UITableViewSource
		{
			readonly DialogViewController dvc;

			public Source (DialogViewController dvc)
			{
				this.dvc = dvc;
			}

			Section At (int section)
			{
				return dvc.root.Sections [section];
			}

			public override int NumberOfSections (UITableView tableView)
			{
				return dvc.root == null ? 0 : dvc.root.Sections.Count;
			}

			public override int RowsInSection (UITableView tableview, int section)
			{
				return At (section).Elements.Count;
			}

			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				return At (indexPath.Section).Elements [indexPath.Row].GetCell (tableView);
			}

			public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
			{
				At (indexPath.Section).Elements [indexPath.Row].Selected (dvc, tableView, indexPath);
			}

			public override string TitleForHeader (UITableView tableView, int section)
			{
				return At (section).Caption;
			}

			public override UIView GetViewForHeader (UITableView tableView, int section)
			{
				return At (section).HeaderView;
			}

			public override string TitleForFooter (UITableView tableView, int section)
			{
				return At (section).Footer;
			}
		}
	}
}
