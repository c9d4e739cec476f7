/*
 * Turns the service's parsed JSON replies into the app's return objects. Every parser reads the
 * common ret, msg and errcode through Get, then fills its own payload: users go through ParseUser,
 * while groups and mails are built field by field. Callers cast NetLibrary's result to JsonObject
 * and test ret themselves.
 */
using System;
using System.Collections.Generic;
using System.Json;

namespace CarWeiboClient
{
	/// <summary>
	/// Reads the service's replies: "ret" ("100" is success), "msg" and "errcode", then the payload.
	/// </summary>
	public class JsonHelper
	{
		static string Get (JsonValue json, string key)
		{
			// A missing key gives null rather than throwing, so absent fields simply stay null on
			// the result objects.
			return json.ContainsKey (key) ? (string)json [key] : null;
		}

		static User ParseUser (JsonValue json)
		{
			User user = new User ();
			// Fills every public string field of User from the JSON key with the same name. A
			// string field added to User is therefore read without touching this method, and
			// renaming a field changes which key it reads. The UIImage field is skipped and stays
			// null.
			foreach (var field in typeof(User).GetFields ()) {
				if (field.FieldType == typeof(string))
					field.SetValue (user, Get (json, field.Name));
			}
			return user;
		}

		public static LoginReturn ParseJsonToLoginReturn (JsonObject json)
		{
			LoginReturn lr = new LoginReturn { ret = Get (json, "ret"), msg = Get (json, "msg"), errcode = Get (json, "errcode") };
			if (json.ContainsKey ("user"))
				lr.user = ParseUser (json ["user"]);
			return lr;
		}

		public static UserInfoReturn ParseJsonToUserInfoReturn (JsonObject json)
		{
			UserInfoReturn ur = new UserInfoReturn { ret = Get (json, "ret"), msg = Get (json, "msg"), errcode = Get (json, "errcode") };
			if (json.ContainsKey ("user"))
				ur.user = ParseUser (json ["user"]);
			return ur;
		}

		public static UsersReturn ParseJsonToUsersReturn (JsonObject json)
		{
			UsersReturn ur = new UsersReturn { ret = Get (json, "ret"), msg = Get (json, "msg"), errcode = Get (json, "errcode") };
			if (json.ContainsKey ("users")) {
				foreach (JsonValue item in json ["users"])
					ur.users.Add (ParseUser (item));
			}
			// If total_number is absent or not a number, TryParse fails and leaves total_number at
			// 0.
			int.TryParse (Get (json, "total_number"), out ur.total_number);
			return ur;
		}

		/// <summary>
		/// The address-book match gives the same list, each user's mobile as it was uploaded.
		/// </summary>
		public static UsersReturn ParseJsonToTxlUsersReturn (JsonObject json)
		{
			return ParseJsonToUsersReturn (json);
		}

		public static SystemReturn ParseJsonToSystemReturn (JsonObject json)
		{
			return new SystemReturn { ret = Get (json, "ret"), msg = Get (json, "msg"), errcode = Get (json, "errcode"), face = Get (json, "face") };
		}

		public static GroupReturn ParseJsonToGroupReturn (JsonObject json)
		{
			// userGroup is created here, so the result always carries a list, empty when the key
			// is absent. MainScreenViewController appends it straight into its own groups.
			GroupReturn gr = new GroupReturn { ret = Get (json, "ret"), msg = Get (json, "msg"), errcode = Get (json, "errcode"), userGroup = new List<Group> () };
			if (json.ContainsKey ("userGroup")) {
				foreach (JsonValue item in json ["userGroup"])
					gr.userGroup.Add (new Group { id = Get (item, "id"), uid = Get (item, "uid"), group_name = Get (item, "group_name"), group_count = Get (item, "group_count"), group_url = Get (item, "group_url") });
			}
			return gr;
		}

		public static MailsReturn ParseJsonToMailsReturn (JsonObject json)
		{
			MailsReturn mr = new MailsReturn { ret = Get (json, "ret"), msg = Get (json, "msg"), errcode = Get (json, "errcode") };
			if (json.ContainsKey ("Mails")) {
				foreach (JsonValue item in json ["Mails"])
					mr.Mails.Add (new Email { uid = Get (item, "uid"), touid = Get (item, "touid"), content = Get (item, "content"), timestamp = Get (item, "timestamp") });
			}
			return mr;
		}

		/// <summary>
		/// Unix seconds to local time; a missing or unreadable value gives the epoch.
		/// </summary>
		public static DateTime ConvertIntDateTime (string seconds)
		{
			long value;
			long.TryParse (seconds, out value);
			// Example: "90" is 90 seconds past the epoch, converted from UTC to the device's time
			// zone; null or "abc" leaves value at 0. Values outside the range DateTimeOffset
			// accepts throw.
			return DateTimeOffset.FromUnixTimeSeconds (value).LocalDateTime;
		}
	}
}
