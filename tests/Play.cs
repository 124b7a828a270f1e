// Plays the game through the host example, against the game server stand-in started once on 127.0.0.1.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	static int users;
	public static readonly int port;

	static Play()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		GameServer.start(port, "1.0");
	}

	public static string newUser() => "u" + Environment.ProcessId + "x" + ++users;

	// Opens a scene as a signed-in user (none when id is null) with the named friends, on a new data folder unless one is given.
	public static string start(string scene, string id = null, string friends = "", string data = null)
	{
		Environment.SetEnvironmentVariable("FB_USER_ID", id ?? "");
		Environment.SetEnvironmentVariable("FB_USER_NAME", id == null ? "" : "N" + id);
		Environment.SetEnvironmentVariable("FB_USER_GENDER", "female");
		Environment.SetEnvironmentVariable("FB_USER_AGE", "18-24");
		Environment.SetEnvironmentVariable("FB_FRIENDS", friends);
		return Host.start(scene, data ?? Directory.CreateTempSubdirectory("game").FullName);
	}

	// Opens a scene as a signed-in user: signs in from home, then goes there.
	public static string signedIn(string scene, string id, string friends = "", string data = null)
	{
		start("home", id, friends, data);
		run("mainOnline fbLogin", "wait 1");
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		return run("wait 1");
	}

	public static string run(params string[] lines) => string.Concat(lines.Select(Host.run));

	// Asks the server directly, as another player's game would.
	public static string server(string query) => new WWW("http://test.example/funcs/" + query).text;

	public static string text(string name) => GameObject.Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;

	public static bool shown(string name) => GameObject.Find(name) != null;
}
