using UnityEngine;

/// <summary>
/// Measures the round trip to the game server; thisServerAvgPing is in seconds and starts from the
/// chosen group's ping (Servers.GetServerIp).
/// </summary>
public class AvgPing : MonoBehaviour {
	public static AvgPing self { get; private set; }
	
	public static float thisServerAvgPing;
	
	float lastPingTime;
	bool waitingForPong;
	
	void Awake(){
		self = this;
		lastPingTime = Time.time;
	}
	
	/// <summary>
	/// About once a second, with no ping out, a PING is sent.
	/// </summary>
	void Update(){
		if(Socket.IsAlive && !waitingForPong && Time.time - lastPingTime >= 1f){
			lastPingTime = Time.time;
			waitingForPong = Socket.Send(Socket.SendAction.PING);
		}
	}
	
	/// <summary>
	/// Each answer moves the average a fifth of the way to the measured round trip.
	/// </summary>
	public static void Pong(){
		if(!self.waitingForPong) return;
		self.waitingForPong = false;
		float ping = Time.time - self.lastPingTime;
		thisServerAvgPing = Mathf.Lerp(thisServerAvgPing, ping, 0.2f);
	}
}
