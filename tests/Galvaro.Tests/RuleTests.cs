// The rules, branches and error paths that the jobs rest on.
using System.Collections.Generic;
using System.Linq;
using galvaro.servers;
using UnityEngine;
using Xunit;
using static Client;

/// <summary>
/// Exercises the client's rules, branches and error paths through xUnit facts, driving the client
/// with helpers imported statically from Client: messages are fed in with Receive, time advances
/// with Frames or Until, and outgoing messages are read back with Sent. Each fact builds its own
/// state with Join, Spawn or Login before asserting, and a few facts set static fields directly
/// through reflection. Message bytes follow the layout the assertions show, where a leading type
/// byte is followed by big-endian values, so the pair 1,44 stands for 300.
/// </summary>
public class RuleTests {
	/// <summary>
	/// Collects the sent messages whose first byte is 1, which are the turn messages checked below.
	/// </summary>
	static List<byte[]> Turns() {
		return Sent(1).Where(m => m[0] == 1).ToList();
	}

	[Fact]
	public void UtilConversions() {
		// Big-endian: 258 is 1*256+2 and 500 is 1*256+244, left-padded to the requested width.
		Assert.Equal(new byte[] { 1, 2 }, Util.IntToBytes(258, 2));
		Assert.Equal(new byte[] { 0, 0, 1, 244 }, Util.IntToBytes(500, 4));
		Assert.Equal(258, Util.BytesToInt(1, 2));
		// Four bytes read as signed, so the bytes 255,255,255,254 give -2, while the two-byte read
		// below stays unsigned at 65535.
		Assert.Equal(-2, Util.BytesToInt(255, 255, 255, 254));
		Assert.Equal(65535, Util.BytesToInt(255, 255));
		Assert.Equal("1 second", Util.ParseTimeToString(1));
		Assert.Equal("0 seconds", Util.ParseTimeToString(0));
		Assert.Equal("1 minute and 5 seconds", Util.ParseTimeToString(65));
		// 3725 seconds is 1 hour, 2 minutes and 5 seconds, so from an hour up the text switches to
		// a clock form.
		Assert.Equal("01:02:05", Util.ParseTimeToString(3725));
		// Unlike C#'s %, the result is kept non-negative.
		Assert.Equal(4, Util.Mod(-1, 5));
		Assert.Equal(-0.75f, Util.SmoothLimit(-2f));
	}

	[Fact]
	public void SendDataItemBytes() {
		Assert.Equal(new byte[] { 0, 7 }, new SendDataItem(7, 2).ToBytes());
		// The string is written as its UTF-8 bytes, two for this letter.
		Assert.Equal(new byte[] { 0xC3, 0xAB }, new SendDataItem("ë").ToBytes());
		Assert.True(new SendDataItem(false, true).skip);
		Assert.False(new SendDataItem(true, true).skip);
		Assert.Equal(new byte[] { 0 }, new SendDataItem(false).ToBytes());
		Assert.Equal(new byte[] { 9, 9 }, new SendDataItem(new byte[] { 9, 9 }).ToBytes());
	}

	[Fact]
	public void HandshakeLeavesOutABlankName() {
		Join("   ");
		// With a whitespace-only name the handshake message is the type byte alone.
		Assert.Equal(new byte[] { 4 }, Sent(4).First(m => m[0] != 7));
	}

	[Fact]
	public void SendDirIgnoresRepeatsReversalsAndStackedTurns() {
		Join();
		Spawn(300, 300, 0);
		Frames(4 * DT);
		LocalPlayerMovement.SendDir(Player.RIGHT);
		LocalPlayerMovement.SendDir(Player.LEFT);
		LocalPlayerMovement.SendDir(Player.UP);
		Frames(7 * DT);
		LocalPlayerMovement.SendDir(Player.UP);
		Frames(DT);
		// Only one turn reaches the server, and its position bytes 1,45 and 1,44 decode to 301 and
		// 300.
		Assert.Equal(new[] { new byte[] { 1, 3, 1, 45, 1, 44 } }, Turns());
		Assert.Equal(Player.UP, Me.dir);
	}

	[Fact]
	public void CrossingTheOwnTrailIsAnUnconfirmedDeathThatReverts() {
		Join();
		Spawn(305, 310, Player.UP);
		// Corners decode to (300,300), (310,300), (310,310) and (305,310), a loop that the upward
		// move crosses.
		Receive(4, 0, 0, 1, 44, 1, 44, 1, 54, 1, 44, 1, 54, 1, 54, 1, 49, 1, 54);
		Assert.Equal(4, Me.trail.Length);
		Until(() => Me.isDead, "crossing the own trail");
		// The death is drawn at y 300 while the trail is cleared, and without a server
		// confirmation it is undone within 0.6 seconds.
		Assert.Equal(300, Mathf.Round(Me.drawPos.y));
		Assert.Equal(0, Me.trail.Length);
		Frames(0.6f);
		Assert.False(Me.isDead);
		Assert.Equal(5, Me.trail.Length);
	}

	[Fact]
	public void TrailAnswerKeepsCornersPushedMeanwhileUnlessTheTrailWasEmptied() {
		Join();
		Spawn(300, 300, 0);
		Receive(4, 0, 0, 1, 44, 1, 44);
		Assert.True(Trail.isRequestingMyTrail);
		Frames(13 * DT);
		LocalPlayerMovement.SendDir(Player.DOWN);
		Receive(4, 0, 0, 1, 44, 1, 44);
		// The DOWN corner at (301,300), pushed while the request was open, is added after the
		// answered corner.
		Assert.Equal(new[] { new Vector2(300, 300), new Vector2(301, 300) }, Me.trail.corners);
		Assert.False(Trail.isRequestingMyTrail);

		Trail.StartRequestMyTrail();
		Frames(11 * DT);
		LocalPlayerMovement.SendDir(Player.RIGHT);
		Assert.Single(Trail.trailPushesDuringRequest);
		Receive(16, 0, 0, 1, 45, 1, 46);
		Receive(4, 0, 0, 1, 45, 1, 46, 1, 50, 1, 46);
		// The answer's corners (301,302) and (306,302) replace the trail, and the RIGHT corner
		// pushed during the request is not kept.
		Assert.Equal(new[] { new Vector2(301, 302), new Vector2(306, 302) }, Me.trail.corners);
		Assert.False(Trail.skipTrailRequestResponse);
	}

	[Fact]
	public void ScoreReadsShortMessagesAndClampsTheRank() {
		Join();
		Receive(9, 0, 0, 0, 50, 1);
		Receive(11, 0, 5, 0, 0, 0, 9, 1, 'A');
		Frames(2f);
		// The rank message says 5, and the total shown is raised to 5 as well.
		Assert.Equal("Kills: <size=14>0</size>\nBlocks captured: <size=14>50</size>\nScore: <size=16>50</size>\nYour rank: <size=14>5</size> of <size=14>5</size>", Text("Score"));
		Receive(10, 0, 7);
		Frames(DT);
		Assert.EndsWith("<size=14>7</size> of <size=14>7</size>", Text("Score"));
	}

	[Fact]
	public void LastGameStatsShowOnlyWhatTheGameHad() {
		LastGameStats.ParseDeathStats(new byte[] { 13, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 60, 0, 0, 0, 0, 2 });
		Login();
		List<string> shown = new List<string>();
		for (int i = 0; i < 4; i++) {
			Frames(121 * DT);
			shown.Add(Text("LastGameStats"));
		}
		// Sampled every 121 frames, the panel moves through its lines and then stays on the last
		// one.
		Assert.Equal(new[] { "killed by the wall", "1 minute and 0 seconds alive", "1 block captured", "1 block captured" }, shown);
	}

	[Fact]
	public void TransitionCallsBackClosedAndOnTheWayOut() {
		Login();
		int closed = 0, opened = 0;
		Assert.True(Transition.DoTransition("HI", () => closed++, () => opened++));
		// A transition asked for while one is running is refused, and its callback never runs.
		Assert.False(Transition.DoTransition(() => closed += 10));
		Frames(0.45f);
		Assert.Equal(0, closed);
		Frames(0.1f);
		Assert.Equal(1, closed);
		Frames(3.1f);
		Assert.Equal(0, opened);
		Frames(0.3f);
		Assert.Equal(1, opened);
		Frames(0.6f);
		Assert.Null(Find("Transition"));
		Assert.Equal(1, closed);
	}

	static ServerGroup Group(float avgPing, int pingTries, int port) {
		ServerGroup group = new ServerGroup { avgPing = avgPing, servers = new[] { new Server { ip = "127.0.0.1", lobbies = new[] { new Lobby { port = port } } } } };
		// The ping try count is set through reflection.
		typeof(ServerGroup).GetProperty("pingTries").SetValue(group, pingTries);
		return group;
	}

	[Fact]
	public void TheGroupWithTheLowestAnsweredPingIsChosen() {
		SetStatic(typeof(Servers), "servers", new[] { Group(0, 0, 1), Group(0.3f, 2, 2), Group(0.1f, 1, 3) });
		// The first group has no answered pings, so its 0 average is skipped and the 0.1 group on
		// port 3 wins.
		Assert.Equal("ws://127.0.0.1:3/galvaro", Servers.GetServerIp());
		Assert.Equal(0.1f, AvgPing.thisServerAvgPing);
		ServerGroup empty = Group(0.05f, 4, 4);
		empty.servers = new Server[0];
		SetStatic(typeof(Servers), "servers", new[] { Group(0.1f, 1, 3), empty });
		// The lowest-ping group has no servers, so no address comes back.
		Assert.Null(Servers.GetServerIp());
	}

	[Fact]
	public void ASecondGamePlaysAfterGameOver() {
		Join();
		Spawn();
		Receive(13, 0, 0, 0, 10, 0, 1, 0, 2, 0, 0, 0, 60, 0, 0, 0, 5, 3);
		Until(() => Find("LoginScreen") != null, "back to Login");
		Frames(1f);
		Click("JoinButton");
		Until(() => LocalPlayerMovement.self != null && LocalPlayerMovement.self.didSendSecondReady, "second game");
		Frames(1f);
		Assert.NotNull(Find("Socket"));
		Assert.True(Socket.IsAlive);
	}
}
