/*
 * Keeps a static list of Player components and hands them out by id, creating a player the first
 * time an unknown id is asked for; id 0 is also registered as LocalPlayerMovement.myPlayer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerManager : MonoBehaviour {
	
	public enum PlayerLists {
		Game
	}
	
	private static List <Player> players = new List <Player> ();
	
	void Awake () {
		players = new List <Player> ();
	}

	public static Player GetPlayer (int id, PlayerLists fromList = PlayerLists.Game) {
		
		List <Player> list;
		switch (fromList) {
			case PlayerLists.Game:
				list = players;
				break;
			default:
				return null;
		}
		foreach (Player p in list) {
			if (p.id == id) {
				return p;
			}
		}
		// id doesn't exist, so add it
		GameObject obj = new GameObject ("player");
		Player script = obj.AddComponent <Player> ();
		script.Create (id);
		list.Add (script);
		if (script.isMyPlayer) {
			LocalPlayerMovement.myPlayer = script;
		}
		return script;
	}
	
	public static void RemovePlayer (int id) {
		// Walks backwards so RemoveAt does not shift unvisited entries; every entry with the id is
		// removed.
		for (int i=players.Count-1; i>=0; i--) {
			Player p = players[i];
			if (id == p.id) {
				p.Remove ();
				players.RemoveAt (i);
			}
		}
	}
}
