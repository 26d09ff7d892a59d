// Stand-in for the websocket-sharp client that the game was built with, which is not served here:
// the client members the scripts call, over System.Net.WebSockets.ClientWebSocket.
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace WebSocketSharp {
	public enum WebSocketState { Connecting, Open, Closing, Closed }

	public class MessageEventArgs : EventArgs {
		public byte[] RawData { get; internal set; }
	}

	public class ErrorEventArgs : EventArgs {
		public string Message { get; internal set; }
	}

	public class CloseEventArgs : EventArgs { }

	public class WebSocket {
		readonly Uri url;
		readonly ClientWebSocket socket = new ClientWebSocket();
		Task sending = Task.CompletedTask;
		int closed;

		public WebSocket(string url) {
			this.url = new Uri(url);
			TcpTimeout = TimeSpan.FromSeconds(5);
		}

		public event EventHandler OnOpen;
		public event EventHandler<MessageEventArgs> OnMessage;
		public event EventHandler<ErrorEventArgs> OnError;
		public event EventHandler<CloseEventArgs> OnClose;

		public TimeSpan TcpTimeout { get; set; }
		public WebSocketState ReadyState { get; private set; }

		/// <summary>
		/// Blocks until the socket is open or TcpTimeout has passed; a failed connect raises OnError
		/// and then OnClose. Messages are raised whole from a background thread.
		/// </summary>
		public void Connect() {
			try {
				using (CancellationTokenSource timeout = new CancellationTokenSource(TcpTimeout)) {
					socket.ConnectAsync(url, timeout.Token).GetAwaiter().GetResult();
				}
			} catch (Exception e) {
				if (OnError != null) OnError(this, new ErrorEventArgs { Message = e.Message });
				Closed();
				return;
			}
			ReadyState = WebSocketState.Open;
			if (OnOpen != null) OnOpen(this, EventArgs.Empty);
			new Thread(Receive) { IsBackground = true }.Start();
		}

		void Receive() {
			byte[] buffer = new byte[64 * 1024];
			List<byte> message = new List<byte>();
			try {
				while (socket.State == System.Net.WebSockets.WebSocketState.Open) {
					WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
					if (result.MessageType == WebSocketMessageType.Close) break;
					message.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
					if (result.EndOfMessage) {
						byte[] data = message.ToArray();
						message.Clear();
						if (OnMessage != null) OnMessage(this, new MessageEventArgs { RawData = data });
					}
				}
			} catch (Exception) {
			}
			Closed();
		}

		/// <summary>
		/// Sends go out one at a time, in order; completed is told whether this one went.
		/// </summary>
		public void SendAsync(byte[] data, Action<bool> completed) {
			lock (socket) {
				sending = sending.ContinueWith(_ => {
					bool sent = false;
					try {
						socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None).GetAwaiter().GetResult();
						sent = true;
					} catch (Exception) {
					}
					if (completed != null) completed(sent);
				});
			}
		}

		/// <summary>
		/// Closes the socket and raises OnClose before it returns.
		/// </summary>
		public void Close() {
			if (ReadyState == WebSocketState.Open) {
				ReadyState = WebSocketState.Closing;
				try {
					using (CancellationTokenSource timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2))) {
						socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, timeout.Token).GetAwaiter().GetResult();
					}
				} catch (Exception) {
				}
			}
			Closed();
		}

		void Closed() {
			ReadyState = WebSocketState.Closed;
			if (Interlocked.Exchange(ref closed, 1) == 0 && OnClose != null) OnClose(this, new CloseEventArgs());
		}
	}
}
