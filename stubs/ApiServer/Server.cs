// Stand-in for the car owners' microblog service (in-memory, on loopback); not the real service.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using D = System.Collections.Generic.Dictionary<string, object>;
namespace ApiServer;

public class Status { public string Uid, Content, Lat, Long; public byte[] Picture; }

class Account
{
	public string Id, Name, Email, Password, Gender = "", Series = "", Mobile = "", Token;
	public double Lat, Long; public long Placed;
	public HashSet<string> Follows = new();
	public List<(string v, long t)> Visits = new();
}

public class Server
{
	HttpListener listener; readonly object gate = new();
	public int Port { get; }
	public TextWriter Out = Console.Out;
	public List<Status> Statuses = new();
	List<Account> accounts = new(); List<string[]> groups = new(), messages = new();
	Dictionary<string, (string m, string c)> codes = new();
	int lastGroup, lastMessage, status; string contentType, host; Dictionary<string, string> args;
	static readonly JsonSerializerOptions jsonOptions = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	const string JsonType = "application/json; charset=utf-8";

	public Server(int port) => Port = port;

	public string Token(string uid) { lock (gate) return Find(uid)?.Token; }

	public void Start()
	{
		listener = new HttpListener();
		listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
		listener.Start();
		new Thread(() => { while (true) { HttpListenerContext c; try { c = listener.GetContext(); } catch { return; } try { Handle(c); } catch { } } }) { IsBackground = true }.Start();
	}

	public void Stop() { try { listener.Close(); } catch { } }

	public static void Main(string[] a)
	{
		var e = Environment.GetEnvironmentVariable("API_SERVER");
		int port = a.Length > 0 ? int.Parse(a[0]) : Uri.TryCreate(e, UriKind.Absolute, out var u) ? u.Port : 5080;
		new Server(port).Start();
		Console.WriteLine($"ApiServer listening on http://127.0.0.1:{port}");
		Thread.Sleep(Timeout.Infinite);
	}

	void Handle(HttpListenerContext c)
	{
		var q = c.Request; byte[] b;
		lock (gate)
		{
			status = 200; contentType = JsonType;
			try { b = Answer(q); }
			catch { status = 500; contentType = JsonType; b = Json(Refuse("服务器错误")); }
		}
		var r = c.Response;
		r.StatusCode = status; r.ContentType = contentType; r.ContentLength64 = b.Length;
		r.OutputStream.Write(b); r.Close();
	}

	static byte[] Json(D d) => Encoding.UTF8.GetBytes(JsonSerializer.Serialize(d, jsonOptions));
	static D Ok(string msg = "", string key = null, object v = null) { var d = new D { ["ret"] = "100", ["msg"] = msg, ["errcode"] = "0" }; if (key != null) d[key] = v; return d; }
	static D Refuse(string msg) => new() { ["ret"] = "101", ["msg"] = msg, ["errcode"] = "1" };
	static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	static string LastDigits(string s) { var d = new string(s.Where(char.IsAsciiDigit).ToArray()); return d.Length > 11 ? d[^11..] : d; }

	void ReadArgs(string s)
	{
		foreach (var x in s.Split('&'))
		{
			if (x == "") continue;
			int i = x.IndexOf('=');
			args[WebUtility.UrlDecode(i < 0 ? x : x[..i])] = WebUtility.UrlDecode(i < 0 ? "" : x[(i + 1)..]);
		}
	}

	string Arg(string n) => args.TryGetValue(n, out var v) ? v : "";
	Account Find(string id) => accounts.Find(u => u.Id == id);

	D Describe(Account u, params (string, object)[] x)
	{
		var d = new D
		{
			["uid"] = u.Id, ["username"] = u.Name, ["domain"] = $"http://{host}/u/{u.Id}", ["gender"] = u.Gender,
			["face"] = $"http://{host}/face/{u.Id}.jpg", ["mobile"] = u.Mobile, ["series"] = u.Series, ["description"] = "",
			["province"] = "", ["city"] = "", ["level"] = "", ["vip_info"] = u.Series, ["validate"] = "0",
			["fans_count"] = accounts.Count(f => f.Follows.Contains(u.Id)) + "", ["follow_count"] = u.Follows.Count + "",
			["topic_count"] = Statuses.Count(s => s.Uid == u.Id) + ""
		};
		foreach (var (n, v) in x) d[n] = v;
		return d;
	}

	D Page(IEnumerable<D> xs, bool whole = false)
	{
		var a = xs.ToList();
		if (!(int.TryParse(Arg("count"), out int n) || int.TryParse(Arg("pagesize"), out n)) || n < 1) n = whole && Arg("page") == "" ? Math.Max(a.Count, 1) : 10;
		if (!int.TryParse(Arg("page"), out int g) || g < 1) g = 1;
		var d = Ok(); d["users"] = a.Skip((g - 1) * n).Take(n).ToList(); d["total_number"] = a.Count;
		return d;
	}

	byte[] Answer(HttpListenerRequest q)
	{
		host = q.Headers["Host"] ?? $"127.0.0.1:{Port}";
		args = new();
		var raw = q.RawUrl ?? "/";
		if (raw.All(ch => ch < 256)) raw = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(raw));
		int qi = raw.IndexOf('?');
		if (qi >= 0) ReadArgs(raw[(qi + 1)..]);
		var path = q.Url.AbsolutePath;
		var bodyStream = new MemoryStream(); q.InputStream.CopyTo(bodyStream); var body = bodyStream.ToArray();
		if (q.HttpMethod == "POST" && path != "/1/statuses/road_upload.json") ReadArgs(Encoding.UTF8.GetString(body));
		var u = Find(Arg("uid"));
		if (path.StartsWith("/face/") && path.EndsWith(".jpg"))
		{
			if (Find(path[6..^4]) == null) return NotFound();
			contentType = "image/jpeg"; return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "face.jpg"));
		}
		if (path.StartsWith("/u/"))
		{
			var x = Find(path[3..]);
			if (x == null) return NotFound();
			contentType = "text/html; charset=utf-8";
			Func<string, string> h = WebUtility.HtmlEncode;
			return Encoding.UTF8.GetBytes($"<html><head><meta charset=\"utf-8\"><title>{h(x.Name)}</title></head><body><h1>{h(x.Name)}</h1><p>车系: {h(x.Series)}</p><p>粉丝 {accounts.Count(f => f.Follows.Contains(x.Id))} 关注 {x.Follows.Count} 路况 {Statuses.Count(s => s.Uid == x.Id)}</p></body></html>");
		}
		var r = Route(path, u, body);
		if (r == null) return NotFound();
		return Json(r);
	}

	byte[] NotFound() { status = 404; contentType = JsonType; return Json(Refuse("接口不存在")); }

	D Route(string path, Account u, byte[] body)
	{
		switch (path)
		{
			case "/1/account/dologin.json":
				{
					var x = accounts.Find(x => x.Name == Arg("username") && x.Password == Arg("password"));
					return x == null ? Refuse("用户名或密码错误") : Ok("", "user", Describe(x));
				}
			case "/1/account/token.json":
				if (u == null) return Refuse("用户不存在");
				u.Token = Arg("token"); return Ok();
			case "/1/account/create.json":
				{
					string n = Arg("username"), e = Arg("email"), w = Arg("password");
					if (n != "" && accounts.Any(x => x.Name == n)) return Refuse("用户名已被使用");
					if (e != "" && accounts.Any(x => x.Email == e)) return Refuse("该邮箱已被注册");
					if (n == "" || e == "" || w == "") return Refuse("参数错误");
					var x = new Account { Id = accounts.Count + 1 + "", Name = n, Email = e, Password = w };
					accounts.Add(x); return Ok("", "user", Describe(x));
				}
			case "/1/account/find_password.json":
				{
					var x = accounts.Find(x => x.Email == Arg("email"));
					if (x == null) return Refuse("该邮箱尚未注册");
					const string cs = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
					x.Password = new string(Enumerable.Range(0, 8).Select(_ => cs[Random.Shared.Next(cs.Length)]).ToArray());
					// The new password is only written to Out, the console unless replaced, and is
					// not mailed as the reply says; reading Out is the only way to learn it.
					Out.WriteLine($"MAIL to {x.Email}: 您的新密码是 {x.Password}");
					return Ok("新密码已发送到您的邮箱");
				}
			case "/1/account/update_profile.json":
				if (u == null) return Refuse("用户不存在");
				u.Gender = Arg("gender"); u.Series = Arg("series"); return Ok("保存成功");
			case "/1/users/show.json":
				{
					if (u == null) return Refuse("用户不存在");
					var v = Find(Arg("visitor"));
					if (v != null && v != u) { u.Visits.RemoveAll(t => t.v == v.Id); u.Visits.Add((v.Id, Now)); }
					return Ok("", "user", Describe(u));
				}
			case "/1/contacts/send_code.json":
				{
					var m = Arg("mobile").Trim();
					if (m.Length != 11 || m[0] != '1' || !m.All(char.IsAsciiDigit)) return Refuse("手机号码格式不正确");
					var c = Random.Shared.Next(1000000).ToString("D6");
					codes[Arg("uid")] = (m, c);
					// The code is only written to Out and is not sent to the number as a text
					// message, although the reply says it was sent.
					Out.WriteLine($"SMS to {m}: 您的验证码是 {c}");
					return Ok("验证码已发送");
				}
			case "/1/contacts/verify_code.json":
				if (!codes.TryGetValue(Arg("uid"), out var pc) || pc.c != Arg("vcode").Trim()) return Refuse("验证码错误");
				codes.Remove(Arg("uid"));
				if (u != null) u.Mobile = pc.m;
				return Ok();
			case "/1/contacts/mobile_unbind.json":
				if (u != null) u.Mobile = "";
				return Ok();
			case "/1/contacts/get_mobile_user.json":
				{
					var up = Arg("mobiles").Split(',').Where(s => LastDigits(s) != "").ToList();
					return Page(accounts.Where(x => x != u && x.Mobile != "").Select(x => (x, m: up.Find(s => LastDigits(s) == LastDigits(x.Mobile))))
						.Where(t => t.m != null).Select(t => Describe(t.x, ("mobile", t.m))), whole: true);
				}
			case "/1/search/user.json":
				{
					var kw = Arg("keyword");
					return Page(kw == "" ? [] : accounts.Where(x => x.Name.Contains(kw, StringComparison.OrdinalIgnoreCase)).Select(x => Describe(x)));
				}
			case "/1/friendships/car.json":
				{
					var n = Arg("name");
					return Page(accounts.Where(x => x != u && n != "" && x.Series == n).Select(x => Describe(x)));
				}
			case "/1/friendships/visitors.json":
				return Page(u == null ? [] : Enumerable.Reverse(u.Visits).Select(t => Describe(Find(t.v), ("timestamp", t.t + ""))));
			case "/1/suggestions/users/may_interested.json":
				{
					if (u == null) return Page([]);
					return Page(accounts.Where(x => x != u)
						.Select(x => (x, n: u.Follows.Count(f => Find(f)?.Follows.Contains(x.Id) == true)))
						.OrderByDescending(t => t.n).Select(t => Describe(t.x, ("contact", t.n + ""), ("is_follow", u.Follows.Contains(t.x.Id) ? "1" : "0"))));
				}
			case "/1/lbs/get_around_people.json":
				{
					double.TryParse(Arg("lat"), NumberStyles.Float, CultureInfo.InvariantCulture, out var la);
					double.TryParse(Arg("long"), NumberStyles.Float, CultureInfo.InvariantCulture, out var lo);
					if (u != null) { u.Lat = la; u.Long = lo; u.Placed = Now; }
					var cl = Math.Cos(la * Math.PI / 180);
					return Page(accounts.Where(x => x != u && x.Placed > 0)
						.OrderBy(x => Math.Pow(x.Lat - la, 2) + Math.Pow((x.Long - lo) * cl, 2))
						.Select(x => Describe(x, ("timestamp", x.Placed + ""))));
				}
			case "/1/friendships/addfriend.json":
				{
					Account f = Find(Arg("fromUserId")), t = Find(Arg("toUserId"));
					if (f == null || t == null || f == t) return Refuse("关注失败");
					f.Follows.Add(t.Id); return Ok();
				}
			case "/1/statuses/road_update.json":
				if (u == null) return Refuse("用户不存在");
				Statuses.Add(new Status { Uid = u.Id, Content = Arg("content"), Lat = Arg("lat"), Long = Arg("long") });
				return Ok("发布成功");
			case "/1/statuses/road_upload.json":
				{
					int i = 0;
					while (i + 2 < body.Length && !(body[i] == 0x26 && body[i + 1] == 0xFF && body[i + 2] == 0xD8)) i++;
					if (i + 2 >= body.Length) return Refuse("请上传图片");
					var f = Encoding.UTF8.GetString(body, 0, i).Split("\\=/");
					string F(int j) => j < f.Length ? f[j] : "";
					var x = Find(F(1));
					if (x == null) return Refuse("用户不存在");
					Statuses.Add(new Status { Uid = x.Id, Content = F(0), Lat = F(2), Long = F(3), Picture = body[(i + 1)..] });
					return Ok("发布成功");
				}
			case "/1/grouping/getgroups.json":
				return Ok("", "userGroup", groups.Where(g => g[1] == Arg("uid")).Select(g => new D { ["id"] = g[0], ["uid"] = g[1], ["group_name"] = g[2], ["group_count"] = "0", ["group_url"] = "" }).ToList());
			case "/1/grouping/creatgroup.json":
				if (u == null) return Refuse("用户不存在");
				groups.Add([++lastGroup + "", u.Id, Arg("groupName")]);
				return Ok("", "data", lastGroup + "");
			case "/1/grouping/deleteonegroup.json":
				{
					if (groups.RemoveAll(g => g[0] == Arg("gid") && g[1] == Arg("uid")) > 0) return Ok("", "data", "1");
					var d = Refuse("分组不存在"); d["data"] = "0"; return d;
				}
			case "/1/direct_messages/conversation.json":
				{
					string a = Arg("uid"), b = Arg("touid");
					return Ok("", "Mails", messages.Where(m => m[1] == a && m[2] == b || m[1] == b && m[2] == a)
						.Select(m => new D { ["id"] = m[0], ["uid"] = m[1], ["touid"] = m[2], ["content"] = m[3], ["timestamp"] = m[4] }).ToList());
				}
			case "/1/direct_messages/new.json":
				if (Arg("text") == "") return Refuse("内容不能为空");
				if (u == null || Find(Arg("touid")) == null) return Refuse("用户不存在");
				messages.Add([++lastMessage + "", u.Id, Arg("touid"), Arg("text"), Now + ""]);
				return Ok();
		}
		return null;
	}
}
