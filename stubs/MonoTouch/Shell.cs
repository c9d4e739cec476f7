// Stand-in for the phone's main thread and touch screen: the main queue with its
// SynchronizationContext, and the touch shell that prints the screen after every command and
// reads the next one (tap, type, pick, seg, edit, alert, touch, twice, choose, cancel, notify, quit).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	static class MainLoop
	{
		static readonly Queue<Action> queue = new Queue<Action> ();
		internal static Thread Thread;
		// What the main thread threw, as an app crash; the shell prints it above the next screen.
		internal static readonly StringBuilder Crashes = new StringBuilder ();
		static int idle;

		class Context : SynchronizationContext
		{
			public override void Post (SendOrPostCallback d, object state)
			{
				MainLoop.Post (() => d (state));
			}

			public override void Send (SendOrPostCallback d, object state)
			{
				Invoke (() => d (state));
			}
		}

		internal static void Start ()
		{
			lock (queue)
				queue.Clear ();
			Crashes.Clear ();
			Thread = Thread.CurrentThread;
			idle = Enumerable.Range (0, 5).Min (_ => {
				Thread.Sleep (2);
				return BusyThreads ();
			});
			SynchronizationContext.SetSynchronizationContext (new Context ());
		}

		internal static void Post (Action action)
		{
			lock (queue) {
				queue.Enqueue (action);
				Monitor.PulseAll (queue);
			}
		}

		internal static void Invoke (NSAction action)
		{
			if (Thread.CurrentThread == Thread) {
				action ();
				return;
			}
			using (var done = new ManualResetEventSlim ()) {
				Post (() => {
					try {
						action ();
					} finally {
						done.Set ();
					}
				});
				done.Wait ();
			}
		}

		// Runs main-thread work until none is pending or arriving: the queue is empty and no
		// thread-pool work is queued or running for a few rounds in a row.
		internal static void RunUntilQuiet ()
		{
			var clock = Stopwatch.StartNew ();
			for (int calm = 0; calm < 4 && clock.ElapsedMilliseconds < 60000;) {
				Action next = null;
				lock (queue) {
					if (queue.Count > 0)
						next = queue.Dequeue ();
					else
						Monitor.Wait (queue, 5);
				}
				if (next != null) {
					calm = 0;
					try {
						next ();
					} catch (Exception e) {
						Crashes.AppendLine ("!! " + e);
					}
				} else
					calm = Busy () ? 0 : calm + 1;
			}
		}

		// Pool threads at work beyond those the host keeps busy (counted when the app started).
		static int BusyThreads ()
		{
			ThreadPool.GetAvailableThreads (out int free, out int io);
			ThreadPool.GetMaxThreads (out int max, out io);
			return max - free;
		}

		// Drawing asks tables for cells, and a cell may start work of its own.
		internal static bool Pending ()
		{
			lock (queue)
				return queue.Count > 0 || Busy ();
		}

		static bool Busy ()
		{
			return BusyThreads () > idle || ThreadPool.PendingWorkItemCount > 0;
		}
	}

	// An item of the printed screen that a command can name by its number or by a name.
	class Item
	{
		public int Number;
		public string [] Names;
		public object Target;
		public Action Tap;
	}

	class Screen
	{
		readonly StringBuilder text = new StringBuilder ();
		internal readonly List<Item> Items = new List<Item> ();

		internal void Line (int depth, string line)
		{
			text.Append (' ', depth * 2).AppendLine (line);
		}

		internal void Add (int depth, string line, object target, Action tap, params string [] names)
		{
			var item = new Item { Number = Items.Count + 1, Target = target, Tap = tap, Names = names.Where (n => !string.IsNullOrEmpty (n)).ToArray () };
			Items.Add (item);
			Line (depth, "[" + item.Number + "] " + line);
		}

		public override string ToString ()
		{
			return text.ToString ();
		}
	}

	public static class TouchShell
	{
		static Screen screen;
		static UIApplicationDelegate appDelegate;

		// Starts the app on the calling thread, which becomes its main thread, and gives the first screen.
		public static string Launch (string delegateName)
		{
			MainLoop.Start ();
			Device.UseApiServer ();
			NSUserDefaults.Reset ();
			UIAlertView.Shown.Clear ();
			UIApplication.SharedApplication = new UIApplication ();
			var type = AppDomain.CurrentDomain.GetAssemblies ().SelectMany (a => a.GetTypes ())
				.First (t => t.GetCustomAttribute<RegisterAttribute> ()?.Name == delegateName);
			appDelegate = (UIApplicationDelegate) Activator.CreateInstance (type);
			UIApplication.SharedApplication.Delegate = appDelegate;
			MainLoop.Post (() => appDelegate.FinishedLaunching (UIApplication.SharedApplication, null));
			return Settle ();
		}

		// Runs one command on the main thread, waits until the app is quiet, gives the screen.
		public static string Do (string command)
		{
			string error = null;
			MainLoop.Post (() => error = Run (command.Trim ()));
			var shown = Settle ();
			return error == null ? shown : error + "\n" + shown;
		}

		public static void Run (TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine ()) != null && line.Trim () != "quit") {
				if (line.Trim ().Length > 0)
					output.Write (Do (line));
			}
		}

		static string Settle ()
		{
			for (int round = 0; round < 5 && (round == 0 || MainLoop.Pending ()); round++) {
				MainLoop.RunUntilQuiet ();
				screen = Draw ();
			}
			var crashes = MainLoop.Crashes.ToString ();
			MainLoop.Crashes.Clear ();
			return crashes + screen;
		}

		static string Run (string command)
		{
			var words = command.Split (new [] { ' ' }, 2);
			var rest = words.Length > 1 ? words [1].Trim () : "";
			var app = UIApplication.SharedApplication;
			var alert = UIAlertView.Shown.LastOrDefault ();
			if (words [0] == "notify") {
				appDelegate.ReceivedRemoteNotification (app, new NSDictionary ());
				return null;
			}
			if (alert != null) {
				if (words [0] != "alert")
					return "an alert is open: answer it with alert INDEX";
				return alert.Click (int.Parse (rest)) ? null : "no such button";
			}
			var top = app.KeyWindow?.Top;
			switch (words [0]) {
			case "touch":
				var xy = rest.Split (' ').Select (float.Parse).ToArray ();
				top.TouchesBegan (new NSSet (new UITouch (new System.Drawing.PointF (xy [0], xy [1]))), null);
				return null;
			case "choose":
			case "cancel":
				var picker = top as UIImagePickerController;
				if (picker == null)
					return "no image picker is open";
				return picker.Answer (words [0] == "choose" ? rest : null);
			}
			string arg = null;
			var name = rest;
			if (words [0] == "type" || words [0] == "pick" || words [0] == "seg") {
				var split = rest.Split (new [] { ' ' }, words [0] == "type" ? 2 : 3);
				name = split [0];
				arg = words [0] == "type" ? (split.Length > 1 ? split [1] : "") : string.Join (" ", split.Skip (1));
			}
			var item = Find (name, i => words [0] == "tap" ? i.Tap != null : words [0] == "type" ? i.Target is UITextField || i.Target is UISearchBar
				: words [0] == "edit" ? i.Target is UITableView.Row : words [0] == "pick" ? i.Target is UIPickerView : words [0] != "seg" || i.Target is UISegmentedControl);
			if (item == null)
				return "no item " + name;
			switch (words [0]) {
			case "tap":
				if (item.Tap == null)
					return "item " + name + " cannot be tapped";
				item.Tap ();
				return null;
			case "type":
				if (item.Target is UITextField field)
					field.Type (arg);
				else if (item.Target is UISearchBar bar)
					bar.Type (arg);
				else
					return "item " + name + " takes no text";
				return null;
			case "pick":
				var numbers = arg.Split (' ').Select (int.Parse).ToArray ();
				((UIPickerView) item.Target).Pick (numbers [0], numbers [1]);
				return null;
			case "seg":
				((UISegmentedControl) item.Target).Choose (int.Parse (arg));
				return null;
			case "edit":
				var row = item.Target as UITableView.Row;
				if (row == null)
					return "item " + name + " is not a table row";
				row.Table.CommitEdit (row.Path);
				return null;
			case "twice":
				return ((UIView) item.Target).DoubleTap () ? null : "item " + name + " takes no double tap";
			}
			return "unknown command " + words [0];
		}

		// By number, or by name: the first item of that name that takes the command, else the first.
		static Item Find (string name, Func<Item, bool> fits)
		{
			if (int.TryParse (name, out int n))
				return screen.Items.FirstOrDefault (i => i.Number == n);
			var named = screen.Items.Where (i => i.Names.Contains (name));
			return named.FirstOrDefault (fits) ?? named.FirstOrDefault ();
		}

		static Screen Draw ()
		{
			var s = new Screen ();
			s.Line (0, "");
			var app = UIApplication.SharedApplication;
			var window = app.KeyWindow;
			if (window != null)
				window.Draw (s);
			if (app.ApplicationIconBadgeNumber != 0)
				s.Line (0, "badge: " + app.ApplicationIconBadgeNumber);
			if (app.NetworkActivityIndicatorVisible)
				s.Line (0, "network activity");
			var alert = UIAlertView.Shown.LastOrDefault ();
			if (alert != null)
				alert.Draw (s);
			return s;
		}
	}
}
