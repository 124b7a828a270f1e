// Stand-in of the game's own HTTP server (the funcs/*.php and thankYou addresses of the scripts): a small
// in-memory server on 127.0.0.1, routed on the last path segment and op=. Every answer is computed from
// what it was sent. Start: dotnet run --project stubs/GameServer -- PORT [VERSION]; then point the game at
// it with http_proxy=http://127.0.0.1:PORT.
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Http;

public class GameServer
{
	class User { public string name = "", email, gender, ageRange; public int coins, games, wins; }
	class Challenge { public int id, created; public string challengerId, parms, highscorerId; public float highscore; }
	class Match { public int id; public string[] ids = new string[3], players = new string[3]; public string parms; public bool joined, cancelled; public Dictionary<string, string> shots = new(); }

	readonly Dictionary<string, User> users = new();
	readonly List<Challenge> challenges = new();
	readonly Dictionary<string, float> timeoutScores = new();
	readonly Dictionary<string, int> crossbarScores = new();
	readonly Dictionary<string, Dictionary<string, float>> dcScores = new();
	readonly List<Match> matches = new();
	readonly List<string> feedback = new(), playerRequests = new();
	readonly string version;
	int seq;

	public GameServer(string version) { this.version = version; }

	public static void Main(string[] args)
	{
		start(int.Parse(args[0]), args.Length > 1 ? args[1] : "1.0").WaitForShutdown();
	}

	public static WebApplication start(int port, string version)
	{
		WebApplicationBuilder builder = WebApplication.CreateBuilder();
		builder.Logging.ClearProviders();
		WebApplication app = builder.Build();
		app.Urls.Add("http://127.0.0.1:" + port);
		GameServer server = new GameServer(version);
		app.Run(async ctx => {
			string answer;
			lock (server) answer = server.answer(ctx.Request.Path.Value.Split('/').Last(), ctx.Request.Query);
			Console.WriteLine("[server] " + ctx.Request.Path + ctx.Request.QueryString + " -> " + (answer ?? "404"));
			ctx.Response.StatusCode = answer == null ? 404 : 200;
			await ctx.Response.WriteAsync(answer ?? "not found");
		});
		app.Start();
		return app;
	}

	static string b64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));

	static string num(float f) => f.ToString(CultureInfo.InvariantCulture);

	User user(string id)
	{
		if (!users.TryGetValue(id ?? "", out User u)) users[id ?? ""] = u = new User();
		return u;
	}

	string name(string id) => users.TryGetValue(id, out User u) ? u.name : "";

	int level(string id) => 1 + user(id).wins / 3;

	// count_rec_rec..., best first, a record id*name64*score
	string board<T>(IEnumerable<KeyValuePair<string, T>> scores, Func<T, string> show) where T : IComparable<T>
	{
		var rows = scores.OrderByDescending(p => p.Value).ToList();
		return string.Join("_", new[] { rows.Count.ToString() }.Concat(rows.Select(p => p.Key + "*" + b64(name(p.Key)) + "*" + show(p.Value))));
	}

	// N_T_rec..., new ones first: N of them are newer than lastCheck, T is the new lastCheck
	string challengeList(IEnumerable<Challenge> list, string lastCheck)
	{
		int.TryParse(lastCheck, out int last);
		var rows = list.OrderByDescending(c => c.created).ToList();
		return string.Join("_", new[] { rows.Count(c => c.created > last).ToString(), seq.ToString() }.Concat(rows.Select(c =>
			c.id + "*" + b64(name(c.challengerId)) + "*" + c.parms + "*" + num(c.highscore) + "*" + b64(name(c.highscorerId)) + "*" + c.challengerId)));
	}

	// A setup computed from a seed: ball x,y,z | target x,y,z | figures
	static string setup(int seed)
	{
		Random r = new Random(seed);
		return r.Next(-25, 25) + ",0.11," + r.Next(15, 33) + "|" + r.Next(-3, 3) + "," + r.Next(0, 2) + ",50|" + r.Next(0, 8);
	}

	static string day(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

	List<string> dcBoard(string date) =>
		dcScores.TryGetValue(date, out var s) ? s.OrderByDescending(p => p.Value).Select(p => p.Key).ToList() : new List<string>();

	string answer(string page, IQueryCollection q)
	{
		string p(string key) => q[key].ToString();
		string[] ids = p("ids").Split(',');
		switch (page) {
		case "addUser.php":
			User u = user(p("id"));
			u.name = p("name");
			u.email = p("email");
			u.gender = p("gender");
			u.ageRange = p("ageRange");
			return "1";
		case "updateCoins.php":
			user(p("idUser")).coins = int.Parse(p("coins"));
			return "1";
		case "feedback.php":
			feedback.Add(p("msg"));
			return "1";
		case "requestPlayer.php":
			playerRequests.Add(p("player"));
			return "1";
		case "updateTimeoutScore.php":
			timeoutScores[p("idUser")] = float.Parse(p("score"), CultureInfo.InvariantCulture);
			return "1";
		case "updateCrossbarScore.php":
			crossbarScores[p("idUser")] = int.Parse(p("score"));
			return "1";
		case "addChallenge.php":
			challenges.Add(new Challenge { id = challenges.Count + 1, created = ++seq, challengerId = p("id"), parms = p("params"),
				highscore = float.Parse(p("score"), CultureInfo.InvariantCulture), highscorerId = p("id") });
			return "1";
		case "updateChallenge.php":
			Challenge c = challenges.FirstOrDefault(x => x.id.ToString() == p("id"));
			float score = float.Parse(p("score"), CultureInfo.InvariantCulture);
			if (c == null) return null;
			if (score > c.highscore) {
				c.highscore = score;
				c.highscorerId = p("userId");
			}
			return "1";
		case "getChallenges.php":
			return challengeList(challenges.Where(x => ids.Contains(x.challengerId)), p("lastCheck"));
		case "getMyChallenges.php":
			return challengeList(challenges.Where(x => x.challengerId == p("id")), p("lastCheck"));
		case "getTimeoutScores.php":
			return board(timeoutScores.Where(s => ids.Contains(s.Key)), num);
		case "getCrossbarScores.php":
			return board(crossbarScores.Where(s => ids.Contains(s.Key)), s => s.ToString());
		case "getTimeoutGlobalScores.php":
			return board(timeoutScores, num);
		case "getCrossbarGlobalScores.php":
			return board(crossbarScores, s => s.ToString());
		case "DC.php":
			return dc(p);
		case "Multiplayer.php":
			return multiplayer(p);
		case "thankYou":
			return "Thank you!\n" + string.Join("\n", users.Values.Select(x => x.name).Where(n => n != "").OrderBy(n => n));
		}
		return null;
	}

	string dc(Func<string, string> p)
	{
		DateTime now = DateTime.UtcNow;
		string today = day(now), yesterday = day(now.AddDays(-1));
		switch (p("op")) {
		case "params":
			return setup(now.Year * 1000 + now.DayOfYear);
		case "add":
			if (!dcScores.ContainsKey(p("date"))) dcScores[p("date")] = new Dictionary<string, float>();
			var scores = dcScores[p("date")];
			float score = float.Parse(p("score"), CultureInfo.InvariantCulture);
			if (!scores.ContainsKey(p("userId")) || scores[p("userId")] < score) scores[p("userId")] = score;
			return "1";
		case "result":
			int rank = dcBoard(yesterday).IndexOf(p("userId")) + 1;
			// Not placed yesterday: a place past every reward.
			return string.Join("_", new[] { now.ToString("HH:mm", CultureInfo.InvariantCulture), today, yesterday, (rank > 0 ? rank : 1000000).ToString() }
				.Concat(dcBoard(today).Select(id => id + "*" + b64(name(id)))));
		}
		return null;
	}

	string multiplayer(Func<string, string> p)
	{
		Match m = matches.FirstOrDefault(x => x.id.ToString() == p("idMatch"));
		switch (p("op")) {
		case "getCurrentVersion":
			return version;
		case "getMyLevel":
			return level(p("id")).ToString();
		case "getScores":
			string[] ids = p("ids").Split(',');
			return board(users.Where(u => ids.Contains(u.Key) && u.Value.games > 0).Select(u => new KeyValuePair<string, int>(u.Key, u.Value.wins)), s => s.ToString());
		case "getGlobalScores":
			return board(users.Where(u => u.Value.games > 0).Select(u => new KeyValuePair<string, int>(u.Key, u.Value.wins)), s => s.ToString());
		case "find":
			string id = p("idUser");
			Match waiting = matches.FirstOrDefault(x => !x.joined && !x.cancelled && x.ids[1] != id);
			if (waiting == null) {
				waiting = new Match { id = matches.Count + 1, parms = setup(matches.Count + Environment.TickCount) };
				waiting.ids[1] = id;
				waiting.players[1] = p("selectedPlayer");
				matches.Add(waiting);
				return "1*" + waiting.id + "**" + waiting.parms;
			}
			waiting.joined = true;
			waiting.ids[2] = id;
			waiting.players[2] = p("selectedPlayer");
			return "2*" + waiting.id + "*" + waiting.players[1] + "*" + waiting.parms + "*" + name(waiting.ids[1]) + "*" + level(waiting.ids[1]);
		case "checkPlayer2":
			if (m == null || !m.joined) return "";
			return m.ids[2] + "*" + m.id + "*" + m.players[2] + "*" + name(m.ids[2]) + "*" + level(m.ids[2]);
		case "addShotData":
			if (m == null || m.cancelled) return null;
			m.shots[p("playerNb") + "_" + p("shotNb")] = p("shotData");
			return "1";
		case "checkOppShot":
			if (m == null || m.cancelled) return null;
			return m.shots.GetValueOrDefault((p("playerNb") == "1" ? "2" : "1") + "_" + p("turn"), "");
		case "incrementGames":
			user(p("id")).games++;
			return "1";
		case "setWinner":
			if (m == null) return null;
			if (m.ids[int.Parse(p("playerNb"))] == p("id")) user(p("id")).wins++;
			return "1";
		case "cancel":
			if (m == null) return null;
			m.cancelled = true;
			return "1";
		}
		return null;
	}
}
