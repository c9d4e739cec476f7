using MonoTouch.UIKit;

namespace CarWeiboClient
{
	/// <summary>
	/// A user as the service gives it; every value is the service's string. image is the face
	/// picture once a list has downloaded it.
	/// </summary>
	public class User
	{
		public string uid;
		public string username;
		public string domain;
		public string gender;
		public string face;
		public string mobile;
		public string series;
		public string description;
		public string province;
		public string city;
		public string level;
		public string vip_info;
		public string validate;
		public string fans_count;
		public string follow_count;
		public string topic_count;
		public string contact;
		public string is_follow;
		public string timestamp;
		public UIImage image;
	}

	public class Emotion
	{
		public string id;
		public string filename;
		public string value;
	}

	/// <summary>
	/// A private message: uid sent content to touid at timestamp (Unix seconds).
	/// </summary>
	public class Email
	{
		public string uid;
		public string touid;
		public string content;
		public string timestamp;
	}

	public class WeiBo
	{
	}

	public class CarClass
	{
	}

	public class CarSeries
	{
	}

	public class CarStyle
	{
	}

	public class Comment
	{
	}

	public class MailUser
	{
	}

	public class QueCatory
	{
	}
}
