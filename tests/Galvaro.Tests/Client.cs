// Drives the client as the host does: the host's scenes, the stand-in engine's frames, a real
// connection to the stand-in server, and incoming messages through Socket's queue.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Client {
	public const float DT = 1 / 60f;
	public const int PORT = 18080;
	public static readonly GameServer server = new GameServer(PORT);

	static Client() {
		server.Start();
		Scenes.Register();
	}

	public static void Frames(float seconds) {
		for (int i = Mathf.RoundToInt(seconds / DT); i > 0; i--) Engine.Frame(DT);
	}

	public static void Until(Func<bool> done, string what) {
		Stopwatch clock = Stopwatch.StartNew();
		while (!done()) {
			if (clock.Elapsed.TotalSeconds > 10) throw new TimeoutException(what);
			Engine.Frame(DT);
			Thread.Sleep(1);
		}
	}

	public static void SetStatic(Type type, string field, object value) {
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	/// <summary>
	/// Ends the last run as the host does, then loads Login anew.
	/// </summary>
	public static void Login(string url = "http://127.0.0.1:18080/json/servers.json") {
		Engine.Quit();
		Engine.Reset();
		SetStatic(typeof(Servers), "objectExists", false);
		SetStatic(typeof(Servers), "servers", new galvaro.servers.ServerGroup[0]);
		Trail.isRequestingMyTrail = Trail.skipTrailRequestResponse = false;
		Scenes.serversJsonUrl = url;
		SceneManager.LoadScene("Login");
		Engine.Frame(DT);
	}

	public static GameObject Find(string name) {
		return Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
	}

	public static void Click(string name) {
		Program.Click(Find(name));
	}

	/// <summary>
	/// From Login through JoinButton to a Game that has sent its second READY.
	/// </summary>
	public static void Join(string name = "Al") {
		Login();
		Until(() => Servers.GetServerInfo() != null, "server list");
		Find("NameField").GetComponent<InputField>().text = name;
		lock (server.received) server.received.Clear();
		Click("JoinButton");
		Until(() => LocalPlayerMovement.self != null && LocalPlayerMovement.self.didSendSecondReady, "second READY");
	}

	public static void Receive(params int[] data) {
		lock (Socket.socketMessages) Socket.socketMessages.Add(new SocketMessage(SocketMessage.Types.MESSAGE, data.Select(b => (byte)b).ToArray()));
		Engine.Frame(DT);
	}

	/// <summary>
	/// Map 600, own skin 5, the own player at x, y going dir with no ping to correct for; the own player is then Me.
	/// </summary>
	public static void Spawn(int x = 300, int y = 300, int dir = 0) {
		AvgPing.thisServerAvgPing = 0;
		Receive(12, 2, 88);
		Receive(15, 0, 0, 5);
		Receive(2, x >> 8, x & 255, y >> 8, y & 255, 0, 0, dir);
	}

	public static Player Me { get { return LocalPlayerMovement.myPlayer; } }

	/// <summary>
	/// The messages the server got since the last call, once those with the given first bytes
	/// have come; no frame runs meanwhile.
	/// </summary>
	public static List<byte[]> Sent(params int[] actions) {
		Stopwatch clock = Stopwatch.StartNew();
		while (true) {
			lock (server.received) if (actions.All(a => server.received.Any(m => m[0] == a))) break;
			if (clock.Elapsed.TotalSeconds > 10) throw new TimeoutException("sent " + string.Join(",", actions));
			Thread.Sleep(1);
		}
		lock (server.received) {
			List<byte[]> sent = server.received.ToList();
			server.received.Clear();
			return sent;
		}
	}

	public static List<GameObject> Named(string name) {
		return Engine.Objects.Where(o => o.activeInHierarchy && o.name == name).ToList();
	}

	public static string Text(string name) {
		return Find(name).GetComponent<Text>().text;
	}

	public static StringWriter printed;

	/// <summary>
	/// What the client printed while act ran; act can read it so far in printed.
	/// </summary>
	public static string Printed(Action act) {
		TextWriter was = Console.Out;
		printed = new StringWriter();
		Console.SetOut(printed);
		try {
			act();
		} finally {
			Console.SetOut(was);
		}
		return printed.ToString();
	}
}
