/*
 * Persists across scene loads and downloads the server group list as JSON once on start. It then
 * pings every group from Update until each has four replies or no open socket. The static servers
 * array is shared with GetServerInfo, which picks the group with the lowest average ping and then
 * a random server and lobby. GetServerIp turns that choice into a websocket address and records
 * the group's ping.
 */
using UnityEngine;
using System.Collections;
using WebSocketSharp;
using galvaro.servers;

public class Servers : MonoBehaviour
{

	// Private variables
	
	static ServerGroup[] servers = new ServerGroup[0];
	private bool donePing;
	private static bool objectExists = false;
	public static bool isLatestMobileVersion = true;
	public string serversJsonUrl = "http://game.example/json/servers.json";

	// MonoBehaviour functions
	
	void Awake() {
		// objectExists is static, so any later copy of this object destroys itself and only the
		// first survives scene changes.
		if (objectExists) {
			Destroy(gameObject);
		} else {
			DontDestroyOnLoad(gameObject);
			objectExists = true; 
		}
	}

	void Start() {
		StartCoroutine(GetServers());
	}

	IEnumerator GetServers() { // fetches server groups from json
		WWW www = new WWW(serversJsonUrl);
		yield return www;
		ServersJson serversJson = JsonUtility.FromJson<ServersJson>(www.text);
		print("serversJson received");
		// If parsing gives null, servers keeps its earlier value and no pinging starts.
		if (serversJson == null) {
			print("couldn't parse serversJson, no connection?");
			yield break;
		}
		servers = serversJson.groups;
		// The client counts as current when the server requires this version or lower.
		isLatestMobileVersion = serversJson.requiredMobileVersion <= Version.version;
		print("serversJson parsed");
		foreach (ServerGroup grp in servers) { // start pinging servers
			grp.StartPing();
		}
	}

	void Update() { // poll ping websockets
		if (!donePing) {
			donePing = true;
			// donePing is cleared again while any group has fewer than four replies and an open
			// socket, or while the list is still empty. Once a frame finds every group finished,
			// polling stops for good.
			if (servers != null && servers.Length > 0) {
				foreach (ServerGroup grp in servers) {
					grp.Ping();
					if (grp.pingTries < 4 && grp.PingWsAlive) donePing = false;
				}
			} else {
				donePing = false;
			}
		}
	}

	void OnApplicationQuit() { // disconnect ping websocket from the server before closing
		if (servers != null) {
			foreach (ServerGroup grp in servers) {
				grp.ClosePing();
			}
		}
	}

	// public static functions
	
	public static string GetServerIp() {
		ServerInfo serverInfo = GetServerInfo();
		if (serverInfo == null) return null;
		AvgPing.thisServerAvgPing = serverInfo.serverGroup.avgPing;
		return "ws://" + serverInfo.server.ip + ":" + serverInfo.lobby.port + "/galvaro";
	}
	
	public static ServerInfo GetServerInfo() { // finds and returns the closest server
		if (servers == null || servers.Length <= 0) return null;
		ServerGroup closestServerGroup = null;
		float lowestAvgPing = Mathf.Infinity;
		foreach (ServerGroup serverGroup in servers) {
			// Groups with no replies are skipped even though their avgPing is 0. For example,
			// group A with 0.08 over 2 tries beats group B with 0 over 0 tries.
			if (serverGroup.avgPing < lowestAvgPing && serverGroup.pingTries > 0) {
				lowestAvgPing = serverGroup.avgPing;
				closestServerGroup = serverGroup;
			}
		}
		// If no group has answered yet, a random group is used.
		if (closestServerGroup == null) closestServerGroup = servers[UnityEngine.Random.Range(0, servers.Length)];
		if (closestServerGroup.servers.Length <= 0) return null;
		Server randomServer = closestServerGroup.servers[UnityEngine.Random.Range(0, closestServerGroup.servers.Length)];
		Lobby randomLobby = randomServer.lobbies[UnityEngine.Random.Range(0, randomServer.lobbies.Length)];
		return new ServerInfo(closestServerGroup, randomServer, randomLobby);
	}
	
}
