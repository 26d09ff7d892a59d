/*
 * Holds one server group read from JSON, plus a websocket that measures the group's round-trip
 * time. StartPing connects. Ping, which the caller polls, sends one zero byte when the socket is
 * open and no reply is pending. Each reply adds the elapsed seconds to the running mean avgPing,
 * and after four replies the socket is closed.
 */
using System;
using WebSocketSharp;

namespace galvaro.servers
{
  	[Serializable]
  	public class ServerGroup {

  		public float avgPing;
  		public string pingIp;
  		public Server[] servers;

  		WebSocket ws;
  		bool waitingForPing = false;
  		DateTime lastPingTime;
  		public int pingTries {
  			get;
  			private set;
		}

  		public bool PingWsAlive {
  			get {
  				return ws != null && ws.ReadyState == WebSocketState.Open;
			}
		}

  		public void StartPing() {
			ws = new WebSocket("ws://" + pingIp + ":7999/ping");
			ws.OnMessage += delegate(object sender, MessageEventArgs e) {
				if (waitingForPing) {
					float ping = (float) (DateTime.Now - lastPingTime).TotalSeconds;
					// Running mean: with avgPing 0.1 after 1 try and a new ping of 0.3, the result
					// is (0.1*1 + 0.3)/2 = 0.2.
					avgPing = (avgPing * pingTries) + ping;
					pingTries++;
					avgPing /= pingTries;
					lastPingTime = DateTime.Now;
					waitingForPing = false;
					if (pingTries >= 4) {
						ws.Close();
					}
				}
			};
			ws.OnError += delegate(object sender, ErrorEventArgs e) {
				UnityEngine.Debug.Log("ping ws error: " + e.Message);
			};
			ws.OnClose += delegate(object sender, CloseEventArgs e) {
				UnityEngine.Debug.Log("ping server closed");
			};
			ws.TcpTimeout = TimeSpan.FromSeconds(5);
			ws.Connect();
		}
		
		public void Ping() {
			// The waitingForPing check keeps only one ping in flight, so each reply is timed
			// against its own send.
			if (ws != null && ws.ReadyState == WebSocketState.Open && !waitingForPing) {
				waitingForPing = true;
				lastPingTime = DateTime.Now;
				ws.SendAsync(new byte[] { 0 }, null);
			}
		}
		
		public void ClosePing() {
			if (ws != null && ws.ReadyState == WebSocketState.Open) {
				ws.Close();
			}
		}
		
	}
}
