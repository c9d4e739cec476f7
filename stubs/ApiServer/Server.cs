// Stand-in for the car owners' microblog service (in-memory, on loopback); not the real service.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using D = System.Collections.Generic.Dictionary<string, object>;
namespace ApiServer;

public class Status { public string Uid, Content, Lat, Long; public byte[] Picture; }

class U
{
	public string Id, Name, Email, Pwd, Gender = "", Series = "", Mobile = "", Token;
	public double Lat, Long; public long Pt;
	public HashSet<string> Fol = new();
	public List<(string v, long t)> Vis = new();
}

public class Server
{
	HttpListener l; readonly object k = new();
	public int Port { get; }
	public TextWriter Out = Console.Out;
	public List<Status> Statuses = new();
	List<U> us = new(); List<string[]> gs = new(), ms = new();
	Dictionary<string, (string m, string c)> codes = new();
	int gid, mid, st; string ct, host; Dictionary<string, string> p;
	static readonly JsonSerializerOptions jo = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	const string JT = "application/json; charset=utf-8";

	public Server(int port) => Port = port;

	public string Token(string uid) { lock (k) return Find(uid)?.Token; }

	public void Start()
	{
		l = new HttpListener();
		l.Prefixes.Add($"http://127.0.0.1:{Port}/");
		l.Start();
		new Thread(() => { while (true) { HttpListenerContext c; try { c = l.GetContext(); } catch { return; } try { Handle(c); } catch { } } }) { IsBackground = true }.Start();
	}

	public void Stop() { try { l.Close(); } catch { } }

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
		lock (k)
		{
			st = 200; ct = JT;
			try { b = Do(q); }
			catch { st = 500; ct = JT; b = J(No("服务器错误")); }
		}
		var r = c.Response;
		r.StatusCode = st; r.ContentType = ct; r.ContentLength64 = b.Length;
		r.OutputStream.Write(b); r.Close();
	}

	static byte[] J(D d) => Encoding.UTF8.GetBytes(JsonSerializer.Serialize(d, jo));
	static D Ok(string msg = "", string key = null, object v = null) { var d = new D { ["ret"] = "100", ["msg"] = msg, ["errcode"] = "0" }; if (key != null) d[key] = v; return d; }
	static D No(string msg) => new() { ["ret"] = "101", ["msg"] = msg, ["errcode"] = "1" };
	static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	static string Norm(string s) { var d = new string(s.Where(char.IsAsciiDigit).ToArray()); return d.Length > 11 ? d[^11..] : d; }

	void Args(string s)
	{
		foreach (var x in s.Split('&'))
		{
			if (x == "") continue;
			int i = x.IndexOf('=');
			p[Uri.UnescapeDataString(i < 0 ? x : x[..i])] = Uri.UnescapeDataString(i < 0 ? "" : x[(i + 1)..]);
		}
	}

	string A(string n) => p.TryGetValue(n, out var v) ? v : "";
	U Find(string id) => us.Find(u => u.Id == id);

	D Us(U u, params (string, object)[] x)
	{
		var d = new D
		{
			["uid"] = u.Id, ["username"] = u.Name, ["domain"] = $"http://{host}/u/{u.Id}", ["gender"] = u.Gender,
			["face"] = $"http://{host}/face/{u.Id}.jpg", ["mobile"] = u.Mobile, ["series"] = u.Series, ["description"] = "",
			["province"] = "", ["city"] = "", ["level"] = "", ["vip_info"] = "", ["validate"] = "0",
			["fans_count"] = us.Count(f => f.Fol.Contains(u.Id)) + "", ["follow_count"] = u.Fol.Count + "",
			["topic_count"] = Statuses.Count(s => s.Uid == u.Id) + ""
		};
		foreach (var (n, v) in x) d[n] = v;
		return d;
	}

	D List(IEnumerable<D> xs)
	{
		var a = xs.ToList();
		if (!(int.TryParse(A("count"), out int n) || int.TryParse(A("pagesize"), out n)) || n < 1) n = 10;
		if (!int.TryParse(A("page"), out int g) || g < 1) g = 1;
		var d = Ok(); d["users"] = a.Skip((g - 1) * n).Take(n).ToList(); d["total_number"] = a.Count;
		return d;
	}

	byte[] Do(HttpListenerRequest q)
	{
		host = q.Headers["Host"] ?? $"127.0.0.1:{Port}";
		p = new();
		var raw = q.RawUrl ?? "/";
		if (raw.All(ch => ch < 256)) raw = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(raw));
		int qi = raw.IndexOf('?');
		if (qi >= 0) Args(raw[(qi + 1)..]);
		var path = q.Url.AbsolutePath;
		var ms0 = new MemoryStream(); q.InputStream.CopyTo(ms0); var body = ms0.ToArray();
		if (q.HttpMethod == "POST" && path != "/1/statuses/road_upload.json") Args(Encoding.UTF8.GetString(body));
		var u = Find(A("uid"));
		if (path.StartsWith("/face/") && path.EndsWith(".jpg"))
		{
			if (Find(path[6..^4]) == null) return NotFound();
			ct = "image/jpeg"; return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "face.jpg"));
		}
		if (path.StartsWith("/u/"))
		{
			var x = Find(path[3..]);
			if (x == null) return NotFound();
			ct = "text/html; charset=utf-8";
			Func<string, string> h = WebUtility.HtmlEncode;
			return Encoding.UTF8.GetBytes($"<html><head><meta charset=\"utf-8\"><title>{h(x.Name)}</title></head><body><h1>{h(x.Name)}</h1><p>车系: {h(x.Series)}</p><p>粉丝 {us.Count(f => f.Fol.Contains(x.Id))} 关注 {x.Fol.Count} 路况 {Statuses.Count(s => s.Uid == x.Id)}</p></body></html>");
		}
		var r = Route(path, u, body);
		if (r == null) return NotFound();
		return J(r);
	}

	byte[] NotFound() { st = 404; ct = JT; return J(No("接口不存在")); }

	D Route(string path, U u, byte[] body)
	{
		switch (path)
		{
			case "/1/account/dologin.json":
				{
					var x = us.Find(x => x.Name == A("username") && x.Pwd == A("password"));
					return x == null ? No("用户名或密码错误") : Ok("", "user", Us(x));
				}
			case "/1/account/token.json":
				if (u == null) return No("用户不存在");
				u.Token = A("token"); return Ok();
			case "/1/account/create.json":
				{
					string n = A("username"), e = A("email"), w = A("password");
					if (n != "" && us.Any(x => x.Name == n)) return No("用户名已被使用");
					if (e != "" && us.Any(x => x.Email == e)) return No("该邮箱已被注册");
					if (n == "" || e == "" || w == "") return No("参数错误");
					var x = new U { Id = us.Count + 1 + "", Name = n, Email = e, Pwd = w };
					us.Add(x); return Ok("", "user", Us(x));
				}
			case "/1/account/find_password.json":
				{
					var x = us.Find(x => x.Email == A("email"));
					if (x == null) return No("该邮箱尚未注册");
					const string cs = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
					x.Pwd = new string(Enumerable.Range(0, 8).Select(_ => cs[Random.Shared.Next(cs.Length)]).ToArray());
					Out.WriteLine($"MAIL to {x.Email}: 您的新密码是 {x.Pwd}");
					return Ok("新密码已发送到您的邮箱");
				}
			case "/1/account/update_profile.json":
				if (u == null) return No("用户不存在");
				u.Gender = A("gender"); u.Series = A("series"); return Ok("保存成功");
			case "/1/users/show.json":
				{
					if (u == null) return No("用户不存在");
					var v = Find(A("visitor"));
					if (v != null && v != u) { u.Vis.RemoveAll(t => t.v == v.Id); u.Vis.Add((v.Id, Now)); }
					return Ok("", "user", Us(u));
				}
			case "/1/contacts/send_code.json":
				{
					var m = A("mobile").Trim();
					if (m.Length != 11 || m[0] != '1' || !m.All(char.IsAsciiDigit)) return No("手机号码格式不正确");
					var c = Random.Shared.Next(1000000).ToString("D6");
					codes[A("uid")] = (m, c);
					Out.WriteLine($"SMS to {m}: 您的验证码是 {c}");
					return Ok("验证码已发送");
				}
			case "/1/contacts/verify_code.json":
				if (!codes.TryGetValue(A("uid"), out var pc) || pc.c != A("vcode").Trim()) return No("验证码错误");
				codes.Remove(A("uid"));
				if (u != null) u.Mobile = pc.m;
				return Ok();
			case "/1/contacts/mobile_unbind.json":
				if (u != null) u.Mobile = "";
				return Ok();
			case "/1/contacts/get_mobile_user.json":
				{
					var up = A("mobiles").Split(',').Where(s => Norm(s) != "").ToList();
					return List(us.Where(x => x != u && x.Mobile != "").Select(x => (x, m: up.Find(s => Norm(s) == Norm(x.Mobile))))
						.Where(t => t.m != null).Select(t => Us(t.x, ("mobile", t.m))));
				}
			case "/1/search/user.json":
				{
					var kw = A("keyword");
					return List(kw == "" ? [] : us.Where(x => x.Name.Contains(kw, StringComparison.OrdinalIgnoreCase)).Select(x => Us(x)));
				}
			case "/1/friendships/car.json":
				{
					var n = A("name");
					return List(us.Where(x => x != u && n != "" && x.Series == n).Select(x => Us(x)));
				}
			case "/1/friendships/visitors.json":
				return List(u == null ? [] : Enumerable.Reverse(u.Vis).Select(t => Us(Find(t.v), ("timestamp", t.t + ""))));
			case "/1/suggestions/users/may_interested.json":
				{
					if (u == null) return List([]);
					return List(us.Where(x => x != u && !u.Fol.Contains(x.Id))
						.Select(x => (x, n: u.Fol.Count(f => Find(f)?.Fol.Contains(x.Id) == true)))
						.OrderByDescending(t => t.n).Select(t => Us(t.x, ("contact", t.n + ""), ("is_follow", "0"))));
				}
			case "/1/lbs/get_around_people.json":
				{
					double.TryParse(A("lat"), NumberStyles.Float, CultureInfo.InvariantCulture, out var la);
					double.TryParse(A("long"), NumberStyles.Float, CultureInfo.InvariantCulture, out var lo);
					if (u != null) { u.Lat = la; u.Long = lo; u.Pt = Now; }
					var cl = Math.Cos(la * Math.PI / 180);
					return List(us.Where(x => x != u && x.Pt > 0)
						.OrderBy(x => Math.Pow(x.Lat - la, 2) + Math.Pow((x.Long - lo) * cl, 2))
						.Select(x => Us(x, ("timestamp", x.Pt + ""))));
				}
			case "/1/friendships/addfriend.json":
				{
					U f = Find(A("fromUserId")), t = Find(A("toUserId"));
					if (f == null || t == null || f == t) return No("关注失败");
					f.Fol.Add(t.Id); return Ok();
				}
			case "/1/statuses/road_update.json":
				if (u == null) return No("用户不存在");
				Statuses.Add(new Status { Uid = u.Id, Content = A("content"), Lat = A("lat"), Long = A("long") });
				return Ok("发布成功");
			case "/1/statuses/road_upload.json":
				{
					int i = 0;
					while (i + 2 < body.Length && !(body[i] == 0x26 && body[i + 1] == 0xFF && body[i + 2] == 0xD8)) i++;
					if (i + 2 >= body.Length) return No("请上传图片");
					var f = Encoding.UTF8.GetString(body, 0, i).Split("\\=/");
					string F(int j) => j < f.Length ? f[j] : "";
					var x = Find(F(1));
					if (x == null) return No("用户不存在");
					Statuses.Add(new Status { Uid = x.Id, Content = F(0), Lat = F(2), Long = F(3), Picture = body[(i + 1)..] });
					return Ok("发布成功");
				}
			case "/1/grouping/getgroups.json":
				return Ok("", "userGroup", gs.Where(g => g[1] == A("uid")).Select(g => new D { ["id"] = g[0], ["uid"] = g[1], ["group_name"] = g[2], ["group_count"] = "0", ["group_url"] = "" }).ToList());
			case "/1/grouping/creatgroup.json":
				if (u == null) return No("用户不存在");
				gs.Add([++gid + "", u.Id, A("groupName")]);
				return Ok("", "data", gid + "");
			case "/1/grouping/deleteonegroup.json":
				{
					if (gs.RemoveAll(g => g[0] == A("gid") && g[1] == A("uid")) > 0) return Ok("", "data", "1");
					var d = No("分组不存在"); d["data"] = "0"; return d;
				}
			case "/1/direct_messages/conversation.json":
				{
					string a = A("uid"), b = A("touid");
					return Ok("", "Mails", ms.Where(m => m[1] == a && m[2] == b || m[1] == b && m[2] == a)
						.Select(m => new D { ["id"] = m[0], ["uid"] = m[1], ["touid"] = m[2], ["content"] = m[3], ["timestamp"] = m[4] }).ToList());
				}
			case "/1/direct_messages/new.json":
				if (A("text") == "") return No("内容不能为空");
				if (u == null || Find(A("touid")) == null) return No("用户不存在");
				ms.Add([++mid + "", u.Id, A("touid"), A("text"), Now + ""]);
				return Ok();
		}
		return null;
	}
}
