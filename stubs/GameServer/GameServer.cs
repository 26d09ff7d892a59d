// Stand-in for the game's server, which is not rebuilt here. On 127.0.0.1 only: serves
// /json/servers.json, takes game clients on ws://127.0.0.1:PORT/galvaro (prints what they send,
// answers the first READY with READY and each PING with PONG, sends them the hex lines typed on
// standard input) and echoes ws://127.0.0.1:7999/ping for the ping of the server list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class GameServer {
	public const int PING_PORT = 7999;
	// Socket.SendAction, by number
	static readonly string[] sendActions = { "NONE", "UPDATE_DIR", "SET_USERNAME", "SKIN", "READY", "REQUEST_CLOSE", "HONK", "PING", "REQUEST_MY_TRAIL" };
	const byte READY = 4, PING = 7, READY_ANSWER = 17, PONG = 21;

	readonly HttpListener listener = new HttpListener();
	readonly int port;
	readonly int requiredVersion;
	readonly List<WebSocket> clients = new List<WebSocket>();

	/// <summary>
	/// Every message the game clients sent, in order.
	/// </summary>
	public readonly List<byte[]> received = new List<byte[]>();

	public GameServer(int port = 8080, int requiredVersion = 13) {
		this.port = port;
		this.requiredVersion = requiredVersion;
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Prefixes.Add("http://127.0.0.1:" + PING_PORT + "/");
	}

	public static void Main(string[] args) {
		GameServer server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 8080, args.Length > 1 ? int.Parse(args[1]) : 13);
		server.Start();
		Console.WriteLine("game server on 127.0.0.1:" + server.port + ", ping on " + PING_PORT + "; type hex lines to send, end the input to stop");
		string line;
		while ((line = Console.ReadLine()) != null) {
			try {
				server.Send(line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(h => Convert.ToByte(h, 16)).ToArray());
			} catch (FormatException) {
				Console.WriteLine("not hex bytes: " + line);
			}
		}
		server.Stop();
	}

	public void Start() {
		listener.Start();
		new Thread(() => {
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;
				}
				Task.Run(() => Handle(context));
			}
		}) { IsBackground = true }.Start();
	}

	public void Stop() {
		lock (clients) {
			foreach (WebSocket ws in clients) ws.Abort();
		}
		listener.Close();
	}

	/// <summary>
	/// Sends one message to every connected game client.
	/// </summary>
	public void Send(byte[] data) {
		lock (clients) {
			foreach (WebSocket ws in clients) SendTo(ws, data);
		}
	}

	static void SendTo(WebSocket ws, byte[] data) {
		lock (ws) {
			try {
				ws.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
			} catch (Exception) {
			}
		}
	}

	async Task Handle(HttpListenerContext context) {
		string path = context.Request.Url.AbsolutePath;
		int localPort = context.Request.LocalEndPoint.Port;
		if (path == "/json/servers.json" && localPort == port) {
			string json = "{\"groups\":[{\"pingIp\":\"127.0.0.1\",\"servers\":[{\"ip\":\"127.0.0.1\",\"lobbies\":[{\"port\":" + port + ",\"hash\":\"\"}]}]}],\"requiredMobileVersion\":" + requiredVersion + "}";
			byte[] body = Encoding.UTF8.GetBytes(json);
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
			return;
		}
		bool game = path == "/galvaro" && localPort == port;
		bool ping = path == "/ping" && localPort == PING_PORT;
		if (!context.Request.IsWebSocketRequest || !(game || ping)) {
			context.Response.StatusCode = 404;
			context.Response.Close();
			return;
		}
		WebSocket ws = (await context.AcceptWebSocketAsync(null)).WebSocket;
		if (game) {
			Console.WriteLine("client connected");
			lock (clients) clients.Add(ws);
		}
		bool answeredReady = false;
		byte[] buffer = new byte[64 * 1024];
		try {
			while (ws.State == WebSocketState.Open) {
				WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (result.MessageType == WebSocketMessageType.Close) break;
				byte[] data = buffer.Take(result.Count).ToArray();
				if (ping) {
					SendTo(ws, data);
					continue;
				}
				lock (received) received.Add(data);
				string name = data.Length > 0 && data[0] < sendActions.Length ? sendActions[data[0]] : "?";
				Console.WriteLine("client sent " + name + " [" + BitConverter.ToString(data).Replace('-', ' ') + "]");
				if (data.Length > 0 && data[0] == READY && !answeredReady) {
					answeredReady = true;
					SendTo(ws, new byte[] { READY_ANSWER });
				}
				if (data.Length > 0 && data[0] == PING) SendTo(ws, new byte[] { PONG });
			}
			await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
		} catch (Exception) {
		}
		if (game) {
			Console.WriteLine("client gone");
			lock (clients) clients.Remove(ws);
		}
	}
}
