/*
 * Holds reply objects for the web API and an XML reader for emotion data. Most reply types share
 * ret, msg and errcode plus a payload field, filled by a parser. Constructors that create their
 * list or user make the payload non-null before parsing; LoginReturn, CarClassReturn and
 * GroupReturn leave it null. XmlHelper wraps one XmlDocument: load it with Load or LoadXml first,
 * then query by XPath or read emotion lists.
 */
using System.Collections.Generic;
using System.Json;
using System.Xml;
using MonoTouch.Dialog;
using MonoTouch.UIKit;

namespace CarWeiboClient
{
		/// <summary>
		/// LoginViewController treats ret "100" as success, shows msg otherwise, and saves user.
		/// user stays null until the parser sets it.
		/// </summary>
		public class LoginReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public User user;
				public string request;
		}
		public class MainScreenData
		{
				public string ret;
				public string msg;
				public string errcode;
				public List<WeiBo> weibos;//微博
				public string request;
				public int total_number;
				/// <summary>
				/// An empty list lets callers iterate weibos even when the parser adds nothing.
				/// </summary>
				public MainScreenData ()
				{
						weibos = new List<WeiBo> ();
				}
		}
		public class CarClassReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				/// <summary>
				/// Has no initializer, so it is null until assigned.
				/// </summary>
				public List<CarClass> carBrand;
				public string request;
		}
		public class CarSeriesReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public List<CarSeries> carSeries;
				public string request;
				public CarSeriesReturn ()
				{
						carSeries = new List<CarSeries> ();
				}
		}
		public class CarStyleReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public List<CarStyle> carStyle;
				public string request;
				public CarStyleReturn ()
				{
						carStyle = new List<CarStyle> ();
				}
		}
		public class GroupReturn
		{
				/// <summary>
				/// Also null until assigned.
				/// </summary>
				public List<Group> userGroup;
				public string ret;
				public string msg;
				public string errcode;
				public string request;
		}
		public class DeleteGroupReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public string data;
		}
		public class SystemReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public string face;
		}
		public class UsersReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public List<User> users;
				public int total_number;
				public UsersReturn ()
				{
						users = new List<User> ();
				}
		}
		public class CommentReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public List<Comment> comments;
				public CommentReturn ()
				{
						comments = new List<Comment> ();
				}
		}
		public class MailUserstReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public List<MailUser> Mails;
				public MailUserstReturn ()
				{
						Mails = new List<MailUser> ();
				}
		}
		public class MailsReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public List<Email> Mails;
				public MailsReturn ()
				{
						Mails = new List<Email> ();
				}
		}
		public class QueCatRet
		{
				public string ret;
				public string msg;
				public string errcode;
				public List<QueCatory> Cats;
				public QueCatRet ()
				{
						Cats = new List<QueCatory> ();
				}
		}
		public class UserInfoReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public User user;
				/// <summary>
				/// Pre-created, so user is non-null before parsing fills it.
				/// </summary>
				public UserInfoReturn ()
				{
						user = new User ();
				}
		}
		public class ArroundUserReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				public List<User> users;
				public ArroundUserReturn ()
				{
						users = new List<User> ();
				}
		}
		public class InfoReturn
		{
				public string ret;
				public string msg;
				public string errcode;
				/// <summary>
				/// Every count here is a string; nothing in this type converts them.
				/// </summary>
				public string index;
				public string message;
				public string visits;
				public string fans;
				public string comment;
				public string pm;
				public string at;
				public string member;
		}
		/// <summary>
		/// 解析XML助力类
		/// </summary>
		class XmlHelper
		{
				/// <summary>
				/// xml对象
				/// </summary>
				XmlDocument xmlDoc = null;
				string FileName = string.Empty;
				/// <summary>
				/// 构造函数
				/// </summary>
				public XmlHelper ()
				{
						xmlDoc = new XmlDocument ();
						// A null resolver stops loading from fetching external DTDs or entities.
						xmlDoc.XmlResolver = null;
				}
				/// <summary>
				/// 从文件加载xml
				/// </summary>
				public void Load (string fileName)
				{
						xmlDoc.Load (fileName);
						// Only file loads set FileName; LoadXml leaves it unchanged.
						this.FileName = fileName;
				}
				/// <summary>
				/// 加载xml字符串
				/// </summary>
				public void LoadXml (string xml)
				{
						xmlDoc.LoadXml (xml);
				}
				/// <summary>
				/// XPATH表达式是否存在
				/// </summary>
				public bool IsExists (string xpath)
				{
						// Searches relative to the root element. If nothing is loaded,
						// DocumentElement is null and this throws NullReferenceException.
						return xmlDoc.DocumentElement.SelectSingleNode (xpath) != null;
				}
				/// <summary>
				/// 用xpath表达式是否存在节点
				/// </summary>
				public bool IsExists (XmlNode xn, string xpath)
				{
						return xn.SelectSingleNode (xpath) != null;
				}
				/// <summary>
				/// 用XPATH表达式，选择节点
				/// </summary>
				public XmlNodeList SelectNodes (string xpath)
				{
						return xmlDoc.DocumentElement.SelectNodes (xpath);
				}
				/// <summary>
				/// 用XPATH表达式，选择节点
				/// </summary>
				public XmlNodeList SelectNodes (XmlNode xn, string xpath)
				{
						return xn.SelectNodes (xpath);
				}
				/// <summary>
				/// 用XPATH表达式，选择节点,并把选中节点的innertext值返回
				/// </summary>
				public string SelectSingleNode (XmlNode xn, string xpath)
				{
						// Returns the first match's inner text, or an empty string when none
						// matches. The XPath is evaluated twice.
						return IsExists (xn, xpath) ? xn.SelectSingleNode (xpath).InnerText : string.Empty;
				}
				/// <summary>
				/// 用XPATH表达式，返回单一节点
				/// </summary>
				public XmlNode SelectSingleNode (string xpath)
				{
						return IsExists (xpath) ? xmlDoc.DocumentElement.SelectSingleNode (xpath) : null;
				}
				/// <summary>
				/// 获取表情列表
				/// </summary>
				public List<Emotion> GetAllEmotion ()
				{
						List<Emotion> list = new List<Emotion> ();
						// "//emotion" matches every emotion element anywhere, including inside
						// views, in document order. Each needs id, name and value attributes,
						// since a missing one gives null and .Value throws; name goes into
						// filename.
						XmlNodeList emotionNodes = xmlDoc.SelectNodes ("//emotion");
						foreach (XmlNode item in emotionNodes) {
								list.Add (new Emotion () { id = item.Attributes ["id"].Value, filename = item.Attributes ["name"].Value, value = item.Attributes ["value"].Value });
						}
						return list;
				}
				/// <summary>
				/// 由Num获取表情列表
				/// </summary>
				/// <param name="Num">num标识</param>
				/// <returns>表情列表</returns>
				public List<Emotion> GetEmotionsByView (string Num)
				{
						List<Emotion> rtn = new List<Emotion> ();
						XmlNodeList viewNodes = xmlDoc.SelectNodes ("//view");
						foreach (XmlNode item in viewNodes) {
								// Reads only the first view whose id equals Num, taking its direct
								// emotion children, then breaks. Example: views 1 and 2 with Num
								// "2" return view 2's emotions; no match returns an empty list.
								if (item.Attributes ["id"].Value == Num) {
										XmlNodeList emos = item.SelectNodes ("emotion");
										foreach (XmlNode imgnode in emos) {
												rtn.Add (new Emotion () { id = imgnode.Attributes ["id"].Value, filename = imgnode.Attributes ["name"].Value, value = imgnode.Attributes ["value"].Value });
										}
										break;
								}

						}
						return rtn;
				}

		}
}
