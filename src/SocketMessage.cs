/*
 * Carries one socket event from the WebSocket callbacks to Socket.Update: its kind, plus the raw
 * bytes for MESSAGE events.
 */
using UnityEngine;
public struct SocketMessage {
	public enum Types {
		CONNECT,
		DISCONNECT,
		MESSAGE,
	}
	public SocketMessage(Types type, byte[] message = null) {
		this.type = type;
		this.message = message;
	}
	public Types type { get; private set; }
	public byte[] message { get; private set; }
}
