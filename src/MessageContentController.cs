/*
 * Shows one conversation. LoadMessages fetches every mail between self and uid and makes one row
 * per mail, labelled 我 or with this controller's Title plus its time. It then rebuilds Root with
 * the entry and a 发送 row. Send posts the text and, on ret "100", clears the entry and queues
 * LoadMessages again, so the list is rebuilt from the service rather than appended to.
 */
using System;
using System.Json;
using System.Threading;
using MonoTouch.Dialog;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
	/// <summary>
	/// The private messages between self and the user uid, oldest first, with an entry and a send
	/// button. image is the other user's face, shown beside their messages.
	/// </summary>
	public class MessageContentController : DialogViewController
	{
		string uid;
		User self;
		UIImage image;
		EntryElement textElement = new EntryElement ("私信", "写点什么吧", string.Empty);
		CustomActivity ca;

		public MessageContentController (string uid, User self, UIImage image) : base (UITableViewStyle.Plain, null)
		{
			this.uid = uid;
			this.self = self;
			this.image = image;
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			ca = new CustomActivity (View);
			ca.show ();
			ThreadPool.QueueUserWorkItem (LoadMessages);
		}

		void LoadMessages (object state)
		{
			InvokeOnMainThread (delegate {
				Section messages = new Section ("");
				try {
					string url = "http://api.carportal.example/1/direct_messages/conversation.json?uid=" + self.uid + "&touid=" + uid;
					MailsReturn mr = JsonHelper.ParseJsonToMailsReturn ((JsonObject)NetLibrary.GetData (url));
					foreach (Email mail in mr.Mails) {
						// Senders are told apart by uid alone; the other user's rows carry image
						// and use Title, set by the caller, as their name.
						bool mine = mail.uid == self.uid;
						// A timestamp that is missing or won't parse prints as the epoch in local
						// time, through ConvertIntDateTime.
						string when = JsonHelper.ConvertIntDateTime (mail.timestamp).ToString ("MM-dd HH:mm");
						messages.Add (new StyledStringElement ((mine ? "我" : Title) + " " + when + ": " + mail.content, null) { Image = mine ? null : image });
					}
				} catch (Exception) {
					Alert.showmsg ("下载数据失败");
				}
				// Root is replaced even after a failed download, so the entry and 发送 row stay
				// usable above an empty list.
				Root = new RootElement ("") { messages, new Section ("") { textElement, new StyledStringElement ("发送", Send) } };
				ca.hide ();
			});
		}

		void Send ()
		{
			try {
				string url = "http://api.carportal.example/1/direct_messages/new.json";
				string param = "uid=" + self.uid + "&touid=" + uid + "&text=" + Uri.EscapeDataString (textElement.Value);
				JsonValue json = NetLibrary.PostData (url, param);
				// ret is read straight from the JsonValue here; ToString gives the JSON text with
				// its quotes, hence the Replace. A reply without ret throws and shows 发送失败.
				if (json ["ret"].ToString ().Replace ("\"", "") == "100") {
					textElement.Value = string.Empty;
					ca.show ();
					ThreadPool.QueueUserWorkItem (LoadMessages);
				} else {
					Alert.showmsg (json ["msg"].ToString ().Replace ("\"", ""));
				}
			} catch (Exception) {
				Alert.showmsg ("发送失败");
			}
		}

		public override void ViewWillAppear (bool animated)
		{
			NavigationController.NavigationBarHidden = false;
		}
	}
}
