// Stand-in for the game's web service (the URLs of src/WebServiceURL.cs, /Pisti/api/...), a small HTTP/1.1
// server on loopback. The game reaches it through http_proxy, so requests come in absolute form
// ("GET http://host/Pisti/api/... HTTP/1.1"); origin form works too. Anything not under /Pisti/api/ is 404.
// Answers are shaped as the callers in src/ parse them.
//
// Plain rules:
// - Ids, passwords and answers are kept as the create-user screen sends them (spaces turned into "_") and
//   what other screens send is compared after the same replacement. Path segments are URL-unescaped.
// - getuser/{id}/{pwd}/{mode}: {"UserId","Avatar","message"}; message "" when the user exists and (mode 1
//   only) the password fits, "Kullanici bulunamadi" (starts with "K") for an unknown id, "Sifre hatali" else.
// - A finished game (updatescore) earns 10 x winLose + pisti + 2 x double-pisti points (winLose is 1 or -1),
//   kept as a record with the time; mode 2 is online, any other mode offline. The answer is
//   {"score1": the user's total of that kind}. Any id may hold scores, with or without an account.
// - Offline points give the daily, monthly and yearly tables (points of records in this calendar day, month,
//   year, local time); online points give the online table (all-time total). A rank is 1 + the number of ids
//   with more points in that table, 0 when the id has none there.
// - getscores/{mode}: mode 1 daily, 2 monthly, 3 yearly, 4 online (the order of the main menu's leaders):
//   at most 250 entries {"userId","name","score1","system"}, most points first. getsiralamalar: the first of
//   each table ("null" and null values when a table is empty). getscore/{id}: {"score1": offline total,
//   "score2": online total}. name and system come from the id's latest score; the avatar from its account.
// - createmessage/{id}/{text}/...: the chat line is kept and printed to stdout.
// - Users, scores and chat live in memory; with env PISHTI_SERVER_DATA set they are also loaded from and
//   saved to that file (JSON).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

public sealed class WebService : IDisposable
{
	public class User { public string Id, Password, Question, Answer; public long Avatar; }
	public class Score { public string Id, Name; public long System, Avatar, Points; public int Mode; public DateTime Time; }
	public class Data { public Dictionary<string, User> Users = new Dictionary<string, User>(); public List<Score> Scores = new List<Score>(); public List<string> Chat = new List<string>(); }

	static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	readonly TcpListener listener;
	readonly List<TcpClient> clients = new List<TcpClient>();
	readonly object gate = new object();
	readonly string file = Environment.GetEnvironmentVariable("PISHTI_SERVER_DATA");
	Data data = new Data();
	bool disposed;

	public int Port { get; }

	public static WebService Start(int port) => new WebService(port);

	WebService(int port)
	{
		if (!string.IsNullOrEmpty(file) && File.Exists(file))
			data = JsonSerializer.Deserialize<Data>(File.ReadAllText(file), Opts) ?? new Data();
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		new Thread(AcceptLoop) { IsBackground = true, Name = "web-accept" }.Start();
	}

	public void Dispose()
	{
		lock (gate)
		{
			if (disposed) return;
			disposed = true;
			foreach (var c in clients) c.Close();
			clients.Clear();
		}
		listener.Stop();
	}

	void AcceptLoop()
	{
		while (true)
		{
			TcpClient c;
			try { c = listener.AcceptTcpClient(); } catch { return; }
			lock (gate)
			{
				if (disposed) { c.Close(); return; }
				clients.Add(c);
			}
			new Thread(() => Serve(c)) { IsBackground = true, Name = "web-conn" }.Start();
		}
	}

	void Serve(TcpClient c)
	{
		try
		{
			var s = new BufferedStream(c.GetStream());
			while (true)
			{
				string line = ReadLine(s);
				if (line == null) break;
				if (line.Length == 0) continue;
				var parts = line.Split(' ');
				if (parts.Length < 3) break;
				long length = 0;
				string h, conn = null, proxyConn = null;
				while (!string.IsNullOrEmpty(h = ReadLine(s)))
				{
					int i = h.IndexOf(':');
					if (i < 0) continue;
					string name = h.Substring(0, i).Trim(), value = h.Substring(i + 1).Trim();
					if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) long.TryParse(value, out length);
					if (name.Equals("Connection", StringComparison.OrdinalIgnoreCase)) conn = value.ToLowerInvariant();
					if (name.Equals("Proxy-Connection", StringComparison.OrdinalIgnoreCase)) proxyConn = value.ToLowerInvariant();
				}
				if (h == null) break;
				string c1 = conn ?? proxyConn ?? string.Empty;
				bool keep = c1.Contains("close") ? false : c1.Contains("keep-alive") || parts[2] == "HTTP/1.1";
				for (; length > 0 && s.ReadByte() >= 0; length--) { }
				string body = Handle(parts[1]);
				byte[] b = Encoding.UTF8.GetBytes(body ?? "Not Found");
				string head = (body != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: " + (body != null ? "application/json" : "text/plain")
					+ "; charset=utf-8\r\nContent-Length: " + b.Length + "\r\nConnection: " + (keep ? "keep-alive" : "close") + "\r\n\r\n";
				s.Write(Encoding.ASCII.GetBytes(head));
				s.Write(b);
				s.Flush();
				if (!keep) break;
			}
		}
		catch (Exception) { }
		finally
		{
			lock (gate) clients.Remove(c);
			c.Close();
		}
	}

	static string ReadLine(Stream s)
	{
		var b = new List<byte>();
		int x;
		while ((x = s.ReadByte()) >= 0 && x != '\n') b.Add((byte)x);
		if (x < 0 && b.Count == 0) return null;
		if (b.Count > 0 && b[b.Count - 1] == '\r') b.RemoveAt(b.Count - 1);
		return Encoding.UTF8.GetString(b.ToArray());
	}

	// The answer body for a request target, or null for 404.
	string Handle(string target)
	{
		int i = target.IndexOf("://");
		if (i >= 0) { i = target.IndexOf('/', i + 3); target = i < 0 ? "/" : target.Substring(i); }
		i = target.IndexOf('?');
		if (i >= 0) target = target.Substring(0, i);
		const string prefix = "/Pisti/api/";
		if (!target.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return null;
		var a = target.Substring(prefix.Length).Split('/').Select(Uri.UnescapeDataString).ToArray();
		string Arg(int n) => n < a.Length ? a[n] : string.Empty;
		string Key(int n) => Arg(n).Replace(' ', '_');
		lock (gate)
		{
			if (disposed) return null;
			User u;
			switch (a[0].ToLowerInvariant())
			{
				case "getuser":
					data.Users.TryGetValue(Key(1), out u);
					string msg = u == null ? "Kullanici bulunamadi" : Arg(3) == "1" && u.Password != Key(2) ? "Sifre hatali" : string.Empty;
					return Json(new Dictionary<string, object> { ["UserId"] = u?.Id ?? Key(1), ["Avatar"] = u?.Avatar ?? 0, ["message"] = msg });
				case "createuser":
					if (Key(1).Length == 0 || data.Users.ContainsKey(Key(1))) return "false";
					long.TryParse(Arg(4), out long av);
					data.Users[Key(1)] = new User { Id = Key(1), Password = Key(2), Avatar = av, Question = Arg(7), Answer = Key(8) };
					return Save("true");
				case "updateuser":
					if (!data.Users.TryGetValue(Key(1), out u) || !long.TryParse(Arg(3), out av)) return "false";
					u.Avatar = av;
					return Save("true");
				case "updatepassword":
					if (!data.Users.TryGetValue(Key(1), out u) || u.Password != Key(2) || Key(3).Trim().Length == 0) return "false";
					u.Password = Key(3);
					return Save("true");
				case "selectquestion":
					// The caller cuts the first and last character off, so the text goes between quotes as it is.
					return data.Users.TryGetValue(Key(1), out u) ? "\"" + u.Question + "\"" : "0";
				case "controlanswer":
					return data.Users.TryGetValue(Key(1), out u) && u.Answer == Key(2) ? "\"" + u.Password + "\"" : "-9999";
				case "updatescore":
				{
					// {id}/{name}/{country}/{avatar}/{hands}/{winLose}/{pisti}/{double}/{money}/{rival}/{system}/{version}/{mode}
					long.TryParse(Arg(4), out av);
					long.TryParse(Arg(6), out long win);
					long.TryParse(Arg(7), out long pisti);
					long.TryParse(Arg(8), out long dbl);
					long.TryParse(Arg(11), out long sys);
					int.TryParse(Arg(13), out int mode);
					var sc = new Score { Id = Key(1), Name = Arg(2), Avatar = av, System = sys, Mode = mode == 2 ? 2 : 1, Time = DateTime.Now,
						Points = 10 * Math.Sign(win) + pisti + 2 * dbl };
					data.Scores.Add(sc);
					Save(null);
					return Json(new Dictionary<string, object> { ["score1"] = Total(sc.Id, sc.Mode).ToString() });
				}
				case "getscore":
					return Json(new Dictionary<string, object> { ["score1"] = Total(Key(1), 1).ToString(), ["score2"] = Total(Key(1), 2).ToString() });
				case "getrating":
					return Json(new Dictionary<string, object> { ["daily"] = Rank(Key(1), 1), ["monthly"] = Rank(Key(1), 2), ["yearly"] = Rank(Key(1), 3), ["online"] = Rank(Key(1), 4) });
				case "getscores":
				{
					int.TryParse(Arg(1), out int mode);
					return Json(Table(mode).Take(250).Select(p => { var l = Latest(p.Key); return new Dictionary<string, object> { ["userId"] = p.Key, ["name"] = l.Name, ["score1"] = p.Value.ToString(), ["system"] = l.System }; }).ToList());
				}
				case "getsiralamalar":
				{
					var d = new Dictionary<string, object>();
					void Leader(int mode, string id, string name, string system, string avatar)
					{
						var top = Table(mode).Select(p => p.Key).FirstOrDefault();
						var l = top == null ? null : Latest(top);
						d[id] = top ?? "null";
						d[name] = l?.Name;
						d[system] = l?.System;
						d[avatar] = top == null ? null : data.Users.TryGetValue(top, out var tu) ? tu.Avatar : l.Avatar;
					}
					Leader(1, "gunluk", "gunlukName", "gunlukSystem", "gunlukAvatar");
					Leader(2, "aylik", "aylikName", "aylikSystem", "aylikAvatar");
					Leader(3, "score", "name", "system", "avatar");
					Leader(4, "online", "onlineName", "onlineSystem", "onlineAvatar");
					return Json(d);
				}
				case "createmessage":
					string chat = DateTime.Now.ToString("s") + " chat " + Arg(1) + ": " + Arg(2);
					data.Chat.Add(chat);
					Console.WriteLine(chat);
					return Save("true");
			}
			return null;
		}
	}

	// Points per id in a table (1 daily, 2 monthly, 3 yearly: offline records of this day/month/year; 4 online), most first.
	List<KeyValuePair<string, long>> Table(int mode)
	{
		var now = DateTime.Now;
		Func<Score, bool> f = mode switch
		{
			1 => s => s.Mode == 1 && s.Time.Date == now.Date,
			2 => s => s.Mode == 1 && s.Time.Year == now.Year && s.Time.Month == now.Month,
			3 => s => s.Mode == 1 && s.Time.Year == now.Year,
			4 => s => s.Mode == 2,
			_ => s => false
		};
		return data.Scores.Where(f).GroupBy(s => s.Id).Select(g => new KeyValuePair<string, long>(g.Key, g.Sum(s => s.Points)))
			.OrderByDescending(p => p.Value).ThenBy(p => p.Key, StringComparer.Ordinal).ToList();
	}

	long Rank(string id, int mode)
	{
		var t = Table(mode);
		var mine = t.Where(p => p.Key == id).ToList();
		return mine.Count == 0 ? 0 : 1 + t.Count(p => p.Value > mine[0].Value);
	}

	long Total(string id, int mode) => data.Scores.Where(s => s.Id == id && s.Mode == mode).Sum(s => s.Points);

	Score Latest(string id) => data.Scores.Last(s => s.Id == id);

	string Save(string answer)
	{
		if (!string.IsNullOrEmpty(file)) File.WriteAllText(file, JsonSerializer.Serialize(data, Opts));
		return answer;
	}

	static string Json(object o) => JsonSerializer.Serialize(o, Opts);
}
