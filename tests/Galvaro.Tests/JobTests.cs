// One short test a job (J1 to J16), through the scenes as the host builds them.
using System.Linq;
using System.Reflection;
using galvaro.servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Client;

/// <summary>
/// The tests share static engine and client state and Client's one server; each calls Login or
/// Join, which reset the last run, before it checks anything.
/// </summary>
public class JobTests {
	/// <summary>
	/// Unlike Sent, it neither waits nor clears: it counts everything received since Join or the
	/// last Sent emptied the list.
	/// </summary>
	static int Count(int action) {
		lock (server.received) return server.received.Count(m => m[0] == action);
	}

	[Fact]
	public void J1_ServerListAndPing() {
		Login();
		Until(() => Servers.GetServerInfo() != null && Servers.GetServerInfo().serverGroup.pingTries >= 4, "four pings");
		ServerGroup group = Servers.GetServerInfo().serverGroup;
		Assert.Equal("ws://127.0.0.1:" + PORT + "/galvaro", Servers.GetServerIp());
		Assert.True(group.avgPing > 0);
		Assert.Equal(group.avgPing, AvgPing.thisServerAvgPing);
		Until(() => !group.PingWsAlive, "ping socket closed");

		string said = Printed(() => {
			// Nothing is expected to answer on port 1, so the stub WWW yields empty text, which
			// the client cannot parse.
			Login("http://127.0.0.1:1/json/servers.json");
			Until(() => printed.ToString().Contains("couldn't parse serversJson, no connection?"), "no-server message");
		});
		Assert.Null(Servers.GetServerIp());
	}

	[Fact]
	public void J2_LoginScreen() {
		PlayerPrefs.SetString("name", "Zed");
		SetStatic(typeof(LoginScreen), "firstStart", true);
		Login();
		Frames(0.1f);
		Assert.Equal("Zed", Find("NameField").GetComponent<InputField>().text);
		Assert.Equal("", Text("Notification"));
		Assert.Equal("build 13", Text("VersionText"));
		Input.PressKey(KeyCode.Escape);
		Frames(0.05f);
		Assert.True(Engine.quitRequested);

		// With both flags set, the first Login shows no notice; the second, with the flags as the
		// first left them, reports the failed connect.
		MyDeath.closedBecauseOfDeath = LoginScreen.serverDidSendReady = true;
		Login();
		Frames(0.05f);
		Assert.Equal("", Text("Notification"));
		Login();
		Frames(0.05f);
		Assert.Equal("Couldn't connect to the server :/", Text("Notification"));
	}

	[Fact]
	public void J3_Join() {
		Join("Al");
		Assert.Equal("Al", PlayerPrefs.GetString("name"));
		Assert.True(Socket.IsAlive);
		Assert.NotNull(Find("Transition"));
		Until(() => Find("Transition") == null, "transition open");

		Login();
		Until(() => Servers.GetServerInfo() != null, "server list");
		// An outdated version makes JoinButton open a dialog; Yes goes through
		// Application.OpenURL, which the stub only prints.
		Servers.isLatestMobileVersion = false;
		Click("JoinButton");
		Assert.Contains("out of date", Text("DialogText"));
		Assert.Contains("open url: https://", Printed(() => Click("Yes")));
		Frames(0.05f);
		Assert.Null(Find("Dialog"));
		Click("JoinButton");
		Assert.DoesNotContain("open url", Printed(() => Click("No")));
		Frames(0.05f);
		Assert.Null(Find("Dialog"));
		Assert.Null(Find("Transition"));
	}

	[Fact]
	public void J4_Handshake() {
		Join("Al");
		Until(() => Count(4) == 2, "second READY");
		Frames(0.5f);
		// Pings (first byte 7) depend on timing, so they are left out before the exact order is
		// checked.
		byte[][] sent = Sent(4).Where(m => m[0] != 7).ToArray();
		// Action 2 then the name: 65 and 108 are 'A' and 'l'.
		Assert.Equal(new byte[] { 2, 65, 108 }, sent[0]);
		Assert.Equal(new byte[] { 4 }, sent[1]);
		Assert.Equal(new byte[] { 4 }, sent[2]);
		Assert.Equal(3, sent.Length);
		Spawn(300, 300, 0);
		Frames(0.5f);
		Assert.InRange(Me.pos.x, 302.5f, 303.5f);
	}

	[Fact]
	public void J5_Players() {
		Join();
		Spawn();
		// Player 1 at x and y 1 × 256 + 64 = 320 going dir 1, laid out as in Client.Spawn.
		Receive(2, 1, 64, 1, 64, 0, 1, 1);
		Receive(15, 0, 1, 7);
		Receive(8, 0, 1, 'B', 'o', 'b', ' ', 'S', 'H', 'I', 'T');
		Player bob = PlayerManager.GetPlayer(1);
		Frames(0.5f);
		Assert.InRange(bob.pos.y, 322.5f, 323.5f);
		// The map y is drawn negated, so 323 lies near -323; the wider range lets the drawing lag
		// behind.
		Assert.InRange(bob.transform.position.y, -323.5f, -320f);
		TextMesh name = bob.transform.GetChild(3).GetComponent<TextMesh>();
		Assert.Equal("Bob ****", name.text);
		Assert.Equal(Colors.green.brighter.color, name.color);
		// Equal here means the same instance, which holds because the stub's MeshRenderer.material
		// returns what was assigned.
		Assert.Equal(Colors.green.brighter, bob.transform.GetChild(0).GetComponent<MeshRenderer>().material);
		Receive(7, 0, 1);
		Frames(0.05f);
		Assert.True(bob == null);
	}

	[Fact]
	public void J6_Steering() {
		Join();
		Spawn(300, 300, 0);
		// Own trail start at (300, 300), 1 × 256 + 44 each way; Sent(8) waits for action 8 and
		// clears the list.
		Receive(4, 0, 0, 1, 44, 1, 44);
		Sent(8);
		Frames(13 * DT);
		Input.PressKey(KeyCode.DownArrow);
		Frames(DT);
		// Direction 1 (DOWN) at x 1 × 256 + 45 = 301, y 300; that corner becomes the trail's
		// second point.
		Assert.Equal(new byte[] { 1, 1, 1, 45, 1, 44 }, Sent(1).First(m => m[0] == 1));
		Assert.Equal(Player.DOWN, Me.dir);
		Assert.Equal(new Vector2(301, 300), Me.trail.corners.Last());
		Assert.Equal(2, Me.trail.Length);

		Frames(15 * DT);
		Input.SetTouch(0, new Vector2(100, 100));
		Frames(DT);
		Input.SetTouch(0, new Vector2(300, 100));
		Input.EndTouch(0);
		Frames(DT);
		// Direction 0 at (301, 302): the turn lies ahead, so dir stays DOWN until the player
		// reaches it three frames later.
		Assert.Equal(new byte[] { 1, 0, 1, 45, 1, 46 }, Sent(1).First(m => m[0] == 1));
		Assert.Equal(Player.DOWN, Me.dir);
		Frames(3 * DT);
		Assert.Equal(Player.RIGHT, Me.dir);
		Assert.Equal(new Vector2(301, 302), Me.trail.corners.Last());
		Assert.Equal(0, Count(6));
	}

	[Fact]
	public void J7_Honk() {
		Join();
		Spawn();
		Receive(15, 0, 1, 7);
		Input.SetKey(KeyCode.Space, true);
		// Space is held 0.4 s (24 frames); the byte sent with action 6 grows with the hold, here
		// about 100, while a 1.5 s touch later gives 255.
		Frames(0.4f);
		Input.SetKey(KeyCode.Space, false);
		Frames(0.05f);
		Assert.InRange(Sent(6).First(m => m[0] == 6)[1], 95, 110);
		GameObject ring = Find("Honk");
		Assert.Equal(Me.gameObject, ring.transform.parent.gameObject);
		Receive(20, 0, 1, 128);
		Assert.Equal(2, Named("Honk").Count);
		Frames(1.1f);
		Assert.Empty(Named("Honk"));

		Input.SetTouch(0, new Vector2(10, 10));
		Frames(1.5f);
		Input.EndTouch(0);
		Frames(0.05f);
		Assert.Equal(255, Sent(6).First(m => m[0] == 6)[1]);
	}

	[Fact]
	public void J8_Territory() {
		Join();
		Spawn();
		// An area from (298, 298), 1 × 256 + 42, 2 by 2, with a skin byte for each of its four
		// blocks.
		Receive(6, 1, 42, 1, 42, 0, 2, 0, 2, 5, 255, 7, 5);
		Receive(3, 1, 48, 1, 48, 1, 50, 1, 49, 7, 1);
		Receive(6, 0, 10, 0, 10, 0, 1, 0, 1, 5);
		Material[] mats = Named("block").Select(b => b.GetComponent<MeshRenderer>().material).ToArray();
		Assert.Equal(7, mats.Length);
		// Skin 5 gives blue, 7 green and 255 the own block material; message 3 adds two green
		// blocks and the area at (10, 10) one blue: seven in all.
		Assert.Equal(new[] { Colors.blue.brighter, Materials.self.blockMat, Colors.green.brighter, Colors.blue.brighter, Colors.green.brighter, Colors.green.brighter, Colors.blue.brighter }, mats);
		Assert.Equal(new Vector3(299, -298, 0), Named("block")[2].transform.position);
		Receive(2, 1, 44, 1, 44, 0, 0, 0);
		Frames(0.05f);
		Assert.Equal(6, Named("block").Count);
		Assert.DoesNotContain(Named("block"), b => b.transform.position.x == 10);
	}

	[Fact]
	public void J9_Trails() {
		Join();
		Spawn();
		Assert.NotEmpty(Sent(8));
		Receive(4, 0, 1, 1, 64, 1, 64, 1, 64, 1, 48, 1, 48, 1, 48);
		Player bob = PlayerManager.GetPlayer(1);
		Assert.Equal(3, bob.trail.Length);
		Assert.Equal(3, Named("trailLine").Count);
		// The trail empties at once, but its lines stay a while and are gone within 0.6 s.
		Receive(16, 0, 1, 1, 48, 1, 50);
		Assert.Equal(0, bob.trail.Length);
		Frames(0.6f);
		Assert.Empty(Named("trailLine"));
	}

	[Fact]
	public void J10_DeathsAndHits() {
		Join();
		Spawn();
		Receive(2, 1, 64, 1, 64, 0, 1, 1);
		Receive(15, 0, 1, 7);
		Receive(5, 0, 1);
		Player bob = PlayerManager.GetPlayer(1);
		// Message 5 breaks player 1 into 8 to 12 deadpart pieces, which drift while deadMat fades
		// to alpha 0 by 1.8 s.
		Assert.InRange(Named("deadpart").Count, 8, 12);
		Vector3 start = Named("deadpart")[0].transform.position;
		Frames(1.8f);
		Assert.NotEqual(start, Named("deadpart")[0].transform.position);
		Assert.True(bob.isDead);
		Assert.Equal(0, bob.deadMat.color.a);

		Receive(18, 0, 1, 7, 1, 48, 1, 48);
		TextMesh points = Find("+500").GetComponent<TextMesh>();
		float y = points.transform.localPosition.y;
		Frames(0.3f);
		Assert.True(points.transform.localPosition.y > y);
		Frames(0.8f);
		Assert.Null(Find("+500"));

		// x 1 going dir 2 runs into the map border and kills the own player.
		Spawn(1, 300, 2);
		Until(() => Me.isDead, "own death on the border");
		Transform cam = Find("Main Camera").transform;
		Frames(0.1f);
		Assert.NotEqual(0, cam.rotation.eulerAngles.z);
		Receive(2, 0, 5, 1, 44, 0, 0, 0);
		Frames(0.5f);
		Assert.False(Me.isDead);
		Assert.DoesNotContain(Named("deadpart"), p => p.transform.parent == Me.transform);
	}

	[Fact]
	public void J11_Hud() {
		Join();
		Spawn();
		Receive(9, 0, 0, 0, 100, 0, 2);
		Receive(10, 0, 3);
		Receive(11, 0, 5, 0, 0, 1, 244, 3, 'B', 'o', 'b', 0, 0, 0, 100, 2, 'A', 'l');
		Receive(14, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 128);
		Frames(3f);
		// 1100 matches 100 blocks plus 500 for each of the 2 kills; 1 × 256 + 244 = 500 is Bob's
		// score in message 11.
		Assert.Equal("Kills: <size=14>2</size>\nBlocks captured: <size=14>100</size>\nScore: <size=16>1100</size>\nYour rank: <size=14>3</size> of <size=14>5</size>", Text("Score"));
		Assert.Equal("#1\n#2", Text("LeaderboardNo"));
		Assert.Equal("Bob\nAl", Text("LeaderboardNames"));
		Assert.Equal("500\n100", Text("LeaderboardScores"));
		Texture2D tex = Find("MinimapImage").GetComponent<Image>().sprite.texture;
		Assert.Equal(0.4f, tex.GetPixel(1, 159).a);
		Assert.Equal(0.4f, tex.GetPixel(0, 0).a);
		Assert.Equal(0f, tex.GetPixel(0, 2).a);
		RectTransform marker = Find("MinimapPlayer").GetComponent<RectTransform>();
		// Map position over 600, the size Spawn sent as 2 × 256 + 88; y 300 gives 0.5.
		Assert.Equal(Me.pos.x / 600, marker.anchorMin.x, 3);
		Assert.Equal(0.5f, marker.anchorMax.y, 3);
	}

	[Fact]
	public void J12_Ping() {
		Join();
		Sent(4);
		AvgPing.thisServerAvgPing = 10;
		// The new value moves 20% from 10 toward the round trip since lastPingTime: for 0.05 s, 10
		// + (0.05 − 10) × 0.2 = 8.01.
		Until(() => AvgPing.thisServerAvgPing != 10, "a PONG");
		float sentAt = (float)typeof(AvgPing).GetField("lastPingTime", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AvgPing.self);
		Assert.Equal(Mathf.Lerp(10f, Time.time - sentAt, 0.2f), AvgPing.thisServerAvgPing, 4);
		AvgPing.thisServerAvgPing = 10;
		Frames(1.05f);
		Until(() => Count(7) >= 2 && AvgPing.thisServerAvgPing != 10, "a second PONG");
		AvgPing.thisServerAvgPing = 1;
		Receive(2, 1, 44, 1, 44, 0, 0, 0);
		// With thisServerAvgPing 1, the received x 300 is moved ahead along dir 0 for the ping, to
		// about 302.4 to 303.
		Assert.InRange(Me.serverPos.x, 302.4f, 303f);
	}

	[Fact]
	public void J13_OwnDeath() {
		Join();
		Spawn();
		Receive(13, 0, 0, 0, 10, 0, 1, 0, 2, 0, 0, 0, 60, 0, 0, 0, 5, 1, 'B', 'o', 'b');
		Frames(1.6f);
		Assert.Equal("GAME OVER", string.Concat(Named("front").Select(f => f.GetComponent<Text>()).Where(t => t != null).Select(t => t.text)));
		Until(() => Find("LoginScreen") != null, "back to Login");
		Assert.False(Socket.IsAlive);
		Assert.Equal("", Text("Notification"));
		Frames(2.1f);
		Assert.Equal("killed by Bob", Text("LastGameStats"));

		Join();
		Spawn();
		Receive(13, 0, 0, 0, 10, 0, 1, 0, 2, 0, 0, 0, 60, 0, 0, 0, 5, 2);
		// Skipping the transition removes the char pieces, and the return to Login still follows.
		MyDeath.SkipDeathTransition();
		Frames(1.6f);
		Assert.Empty(Named("char"));
		Until(() => Find("LoginScreen") != null, "back to Login");
	}

	[Fact]
	public void J14_LostConnection() {
		Join();
		Spawn();
		// A DISCONNECT put straight into Socket's queue, with the server side left open.
		lock (Socket.socketMessages) Socket.socketMessages.Add(new SocketMessage(SocketMessage.Types.DISCONNECT));
		Until(() => Find("LoginScreen") != null, "back to Login");
		Frames(0.05f);
		Assert.Equal("The connection was lost :/", Text("Notification"));
	}

	[Fact]
	public void J15_Camera() {
		Join();
		Spawn();
		Frames(0.5f);
		Camera cam = Find("Main Camera").GetComponent<Camera>();
		// 0.05 × 720 / (1280 / 430) ≈ 12.09, so the size follows screen height over width.
		Assert.Equal(0.05f * 720 / (1280 / 430f), cam.orthographicSize, 3);
		Assert.InRange(cam.transform.position.x, Me.pos.x - 4, Me.pos.x);
		Assert.Equal(-10, cam.transform.position.z);
		Screen.width = 2000;
		Frames(0.05f);
		Screen.width = 1280;
		// Width is back at 1280, so this is the size set during the frames at 2000: 36 / (2000 /
		// 430) ≈ 7.74.
		Assert.Equal(0.05f * 720 / (2000 / 430f), cam.orthographicSize, 3);
	}

	[Fact]
	public void J16_Quit() {
		Login();
		Until(() => Servers.GetServerInfo() != null, "server list");
		ServerGroup group = Servers.GetServerInfo().serverGroup;
		Assert.True(group.PingWsAlive);
		// Engine.Quit closes the ping socket before it returns, with no frame run.
		Engine.Quit();
		Assert.False(group.PingWsAlive);

		Join();
		Engine.Quit();
		Assert.False(Socket.IsAlive);
	}
}
