/*
 * Opens a WebSocket to the server address from Servers and turns its connect, message and
 * disconnect events into SocketMessage entries in a shared, locked list. Each frame, Update drains
 * that list on the main thread, so the handlers can safely touch Unity objects. Each incoming
 * binary message starts with one byte naming a ReceiveAction, and OnMessage reads big-endian
 * fields after that byte to update players, trails, blocks, score and UI. Send builds outgoing
 * messages as one SendAction byte followed by the bytes of every data item that is not skipped. On
 * open the client sends its name if it has a usable one, then READY; on close it returns to the
 * Login scene.
 */
using System;
using System.Collections.Generic;
using WebSocketSharp;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public class Socket : MonoBehaviour {

	/// <summary>
	/// Shared by every instance and by the static Send, Close and IsAlive; each DoConnect replaces
	/// it.
	/// </summary>
	static WebSocket ws;
	/// <summary>
	/// The first byte of each incoming message is cast to this enum, so member order is the wire
	/// code: NONE is 0, UPDATE_BLOCKS 1, PLAYER_POS 2, and so on up to PONG at 21.
	/// </summary>
	public enum ReceiveAction {
		NONE,
		UPDATE_BLOCKS,
		PLAYER_POS,
		FILL_AREA,
		SET_TRAIL,
		PLAYER_DIE,
		CHUNK_OF_BLOCKS,
		REMOVE_PLAYER,
		PLAYER_NAME,
		MY_SCORE,
		MY_RANK,
		LEADERBOARD,
		MAP_SIZE,
		YOU_DED,
		MINIMAP,
		PLAYER_SKIN,
		EMPTY_TRAIL_WITH_LAST_POS,
		READY,
		PLAYER_HIT_LINE,
		REFRESH_AFTER_DIE,
		PLAYER_HONK,
		PONG,
	}
	/// <summary>
	/// The first byte of each outgoing message is cast from this enum, so member order is the wire
	/// code: UPDATE_DIR is 1, READY 4, PING 7.
	/// </summary>
	public enum SendAction {
		NONE,
		UPDATE_DIR,
		SET_USERNAME,
		SKIN,
		READY,
		REQUEST_CLOSE,
		HONK,
		PING,
		REQUEST_MY_TRAIL,
	}

	public Score scoreText;
	public Leaderboard leaderBoardText;
	public Minimap minimap;

	/// <summary>
	/// The socket callbacks fill it and Update empties it; every access locks on the list itself.
	/// </summary>
	public static List<SocketMessage> socketMessages = new List<SocketMessage>();

	public static bool IsAlive {
		get {
			return ws != null && ws.ReadyState == WebSocketState.Open;
		}
	}

	// Use this for initialization
	void Start () {
		DoConnect();
	}

	void DoConnect() {
		string ip = Servers.GetServerIp();
		// With no server address the client does not try to connect and returns to Login instead.
		if (ip == null) {
			print ("no server ip found!");
			SceneManager.LoadScene("Login");
			return; 
		}
		print ("server ip is " + ip);
		// Clearing happens before the new socket exists, so a queued DISCONNECT from the previous
		// socket cannot send the new game back to Login.
		lock (socketMessages) socketMessages.Clear(); // events of the last game's socket
		ws = new WebSocket(ip);
		// The handlers only enqueue events; the real work runs later in Update on the main thread.
		ws.OnOpen += (sender, e) => {
			lock (socketMessages) {
				socketMessages.Add(
					new SocketMessage(SocketMessage.Types.CONNECT)
				);
			}

		};
		ws.OnMessage += (sender, e) => {
			lock (socketMessages) {
				socketMessages.Add(
					new SocketMessage(SocketMessage.Types.MESSAGE, e.RawData)
				);
			}
		};
		// Errors are only logged; if the connection ends, OnClose still runs through the
		// DISCONNECT event.
		ws.OnError += (sender, e) => {
			print ("ws error: " + e.Message);
		};
		ws.OnClose += (sender, e) => {
			lock (socketMessages) {
				socketMessages.Add(
					new SocketMessage(SocketMessage.Types.DISCONNECT)
				);
			}
		};
		// Sets an eight-second limit on how long the TCP connection may take before failing.
		ws.TcpTimeout = TimeSpan.FromSeconds(8);
		ws.Connect();
	}
	void OnApplicationQuit() {
		if (IsAlive) {
			ws.Close();
			print ("websocket closed");
		}
	}

	// Update is called once per frame
	void Update () {
		List<SocketMessage> socketMessagesList;
		// Copying the list out and clearing it keeps the lock short, so handlers run without
		// holding it and can't stall the socket thread.
		lock (socketMessages) {
			socketMessagesList = socketMessages.ToList();
			socketMessages.Clear();
		}
		// Events are handled in the order they arrived, and one frame may handle several.
		foreach (SocketMessage socketMessage in socketMessagesList) {
			if (socketMessage.type == SocketMessage.Types.CONNECT) {
				OnOpen();
			}
			if (socketMessage.type == SocketMessage.Types.DISCONNECT) {
				OnClose();
			}
			if (socketMessage.type == SocketMessage.Types.MESSAGE) {
				OnMessage(socketMessage.message);
			}
		}
	}

	void OnOpen () {
		string name = PlayerPrefs.GetString("name");
		// only send name to server if it's valid
		if (!string.IsNullOrEmpty(name) && name.Trim().Length > 0) {
		    print ("send name " + name);
		    Socket.Send (SendAction.SET_USERNAME, new SendDataItem(name));
		}
		
		print ("client is ready");
		// READY goes out after the name, so the server receives the username first.
		Socket.Send (SendAction.READY);
	}
	void OnClose () {
		print ("closed");
		// DoTransition returns false and skips the callback when a transition is already running,
		// so the scene would never load through it; the fallback below loads Login directly.
		bool transition = Transition.DoTransition(() => {
			SceneManager.LoadScene("Login");
		});
		if (!transition) {
			//fallback for when failure occurs during login screen transition
			SceneManager.LoadScene("Login");
		}
	}
	//call this method to finalize the websocket, for when returning to the main menu
	public static void Close() {
		ws.Close();
	}
	/// <summary>
	/// Returns whether the message was queued; if the socket is not open, nothing is sent and the
	/// result is false. Example: Send(SendAction.READY) with no items sends the single byte 4.
	/// Items with skip set add no bytes.
	/// </summary>
	public static bool Send (SendAction action, params SendDataItem[] data) {
		if (ws != null && ws.ReadyState == WebSocketState.Open) {
			List<byte> msg = new List<byte>();
			msg.Add((byte)action);
			foreach(SendDataItem datum in data) {
				if (!datum.skip) {
					msg.AddRange(datum.ToBytes());
				}
			}
			ws.SendAsync(msg.ToArray(), null);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each handler below is a separate if on the action byte, and each checks a minimum length so
	/// its indexes stay in range. A message that is too short, or that is empty, is ignored without
	/// a message.
	/// </summary>
	void OnMessage (byte[] data) {
		if (data.Length > 0) {
			ReceiveAction action = (ReceiveAction)data[0];
			// PLAYER_POS layout: x (2 bytes), y (2), player id (2), direction (1). An optional
			// ninth byte, checked further down, makes the position get added to the trail.
			if ( action == ReceiveAction.PLAYER_POS && data.Length > 7 ) {
				int x = Util.BytesToInt(data[1], data[2]);
				int y = Util.BytesToInt(data[3], data[4]);
				int id = Util.BytesToInt(data[5], data[6]);
				Player player = PlayerManager.GetPlayer(id);
				player.MoveRelativeToServerPosNextFrame();
				int dir = data[7];
				Vector2 realPos = new Vector2(x, y);
				Vector2 predPos = realPos;
				// The lead is half the average ping times 6; for example, an average of 0.1 gives
				// a lead of 0.3 units.
				float correctionAmount = AvgPing.thisServerAvgPing / 2f * 6f;
				bool useCorrectionPos = true;
				// The local player's reported position is pushed forward along the reported
				// direction by correctionAmount. DOWN adds Vector2.up, so y grows downward on this
				// grid.
				if (player.isMyPlayer) { //correct position of the local player
					switch (dir) {
					case Player.RIGHT:
						predPos += Vector2.right * correctionAmount;
						break;
					case Player.DOWN:
						predPos += Vector2.up * correctionAmount;
						break;
					case Player.LEFT:
						predPos -= Vector2.right * correctionAmount;
						break;
					case Player.UP:
						predPos -= Vector2.up * correctionAmount;
						break;
					}
                    // If the player already moves this way, has no different pending turn, and is
                    // within 2.5 units of the prediction on both axes, the local position is kept
                    // so it does not snap.
                    if (player.dir == dir &&
                        LocalPlayerMovement.myNextDir == dir &&
                        Mathf.Abs(predPos.x - player.pos.x) < 2.5f &&
                        Mathf.Abs(predPos.y - player.pos.y) < 2.5f) 
					{
						useCorrectionPos = false;
					}
					// Each server position is compared with the oldest recorded client-side move.
					// A match means the server confirmed that move, so no correction is applied. A
					// mismatch discards all recorded moves.
					if (LocalPlayerMovement.lastClientsideMoves.Count > 0) { //hack-y solution to avoid lag after query
						ClientSideMove move = LocalPlayerMovement.lastClientsideMoves[0];
						LocalPlayerMovement.lastClientsideMoves.RemoveAt(0);
						if (move.dir == dir && move.pos == realPos) {
							useCorrectionPos = false;
						} else {
							LocalPlayerMovement.lastClientsideMoves = new List<ClientSideMove>();
						}
					}
					// When correcting, the local direction is forced to the server's, and the
					// whole trail is requested again so it matches.
					if (useCorrectionPos) {
						LocalPlayerMovement.myNextDir = dir;
                        LocalPlayerMovement.ChangeMyDir(dir, realPos);
                        Trail.StartRequestMyTrail();
					}
					// serverPos keeps the predicted position, not the raw one.
					player.serverPos = predPos;
					player.serverDir = dir;
					BlockManager.RemoveBlocksOutsideViewport (player.pos);
				} else {
					// Other players only take the direction here; their position is set in the
					// next block.
					player.dir = dir;
				}
				// Remote players always reach this block, because their flag never turns false;
				// for them predPos equals realPos.
				if (useCorrectionPos) {
					player.pos = predPos;
					if (data.Length > 8) {
						player.trail.AddCoord(realPos); //add last coord
					}
				}
				player.SetDrawPos();
			}
			// FILL_AREA layout: four 2-byte coordinates, then a 1-byte skin id and a 1-byte player
			// id, so at least 11 bytes are needed.
			if ( action == ReceiveAction.FILL_AREA && data.Length > 10 ) {
				int bottomLeftX = Util.BytesToInt(data[1], data[2]);
				int bottomLeftY = Util.BytesToInt(data[3], data[4]);
				int topRightX = Util.BytesToInt(data[5], data[6]);
				int topRightY = Util.BytesToInt(data[7], data[8]);
				int blockSkinID = data[9];
				int playerID = data[10];
				BlockManager.FillArea(bottomLeftX, bottomLeftY, topRightX, topRightY, blockSkinID, playerID);
			}
			// SET_TRAIL layout: a 2-byte player id, then 4 bytes per corner (x, then y). The
			// length must be 3 + 4n; for example, 11 bytes carry two corners.
			if ( action == ReceiveAction.SET_TRAIL && data.Length > 2 && (data.Length - 3) % 4 == 0 ) {
				int id = Util.BytesToInt(data[1], data[2]);
				Player player = PlayerManager.GetPlayer(id);
				List<Vector2> trail = new List<Vector2>();
				bool disableRubberBanding = true;
				for (int i = 3; i < data.Length; i += 4) {
					Vector2 pos = new Vector2(Util.BytesToInt(data[i], data[i+1]), Util.BytesToInt(data[i+2], data[i+3]));
					trail.Add(pos);
				}
				if (player.isMyPlayer) {
					// If the trail was emptied while a request was pending, the response does not
					// get the buffered pushes; they are discarded instead.
					if (Trail.skipTrailRequestResponse) {
						Trail.skipTrailRequestResponse = false;
						Trail.trailPushesDuringRequest = new List<Vector2>();
					} else {
						// A response to our own request gets the corners pushed locally while
						// waiting, and rubber banding stays enabled only in this case.
						if (Trail.isRequestingMyTrail) {
							Trail.isRequestingMyTrail = false;
							disableRubberBanding = false;
							foreach (Vector2 push in Trail.trailPushesDuringRequest) {
								trail.Add(push);
							}
							Trail.trailPushesDuringRequest = new List<Vector2>();
						}
						if (player.trail.Length <= 0 && trail.Count > 0) {
							Trail.StartRequestMyTrail(); //if we recieved a non-empty trail, but it's locally empty (has not corners), an extra request is made to ensure that no piece is ever missing
						}
					}
				}
				player.trail.SetCorners(trail.ToArray(), disableRubberBanding);
			}
			// EMPTY_TRAIL_WITH_LAST_POS layout: player id, x, y. If the local trail was being
			// requested, the next SET_TRAIL response is marked to be skipped.
			if ( action == ReceiveAction.EMPTY_TRAIL_WITH_LAST_POS && data.Length > 6 ) {
				int playerId = Util.BytesToInt(data[1], data[2]);
				int x = Util.BytesToInt(data[3], data[4]);
				int y = Util.BytesToInt(data[5], data[6]);
				Player player = PlayerManager.GetPlayer(playerId);
				player.trail.Remove(new Vector2(x, y), true, false);
				if (player.isMyPlayer && Trail.isRequestingMyTrail) {
					Trail.skipTrailRequestResponse = true;
				}
			}
			if ( action == ReceiveAction.PLAYER_DIE && data.Length > 2 ) {
				int id = Util.BytesToInt(data[1], data[2]);
				Player player = PlayerManager.GetPlayer(id);
				// The death position is optional; without it, the player dies where it is.
				if (data.Length > 6) {
					int x = Util.BytesToInt(data[3], data[4]);
					int y = Util.BytesToInt(data[5], data[6]);
					player.pos = new Vector2(x, y);
				}
				player.Die(true);
			}
			if ( action == ReceiveAction.CHUNK_OF_BLOCKS ) {
				// There is no length check here; ParseReceivedChunk gets the whole message,
				// including the action byte.
				BlockManager.self.ParseReceivedChunk(data); //for initial connect
			}
			if (data.Length > 2 && action == ReceiveAction.REMOVE_PLAYER) {
				int id = Util.BytesToInt(data[1], data[2]);
				PlayerManager.RemovePlayer(id);
			}
			if (data.Length > 3 && action == ReceiveAction.PLAYER_NAME) {
				int id = Util.BytesToInt(data[1], data[2]);
				Player player = PlayerManager.GetPlayer(id);
				string name = string.Empty;
				// The name starts at offset 3. Decoding errors are only logged and leave the name
				// empty; any other exception is rethrown.
				try {
			    	name = System.Text.Encoding.UTF8.GetString(data, 3, data.Length - 3);
				}
				catch (Exception exception){
			    	if (exception is System.ArgumentException || exception is System.Text.DecoderFallbackException) {
						print ("error decoding player name " + exception);
					} else {
						throw;
					}
				}
				name = WordFilter.Filter(name);
				player.SetName(name);
			}
			if (data.Length > 4 && action == ReceiveAction.MY_SCORE) {
				int blocks = Util.BytesToInt(data[1], data[2], data[3], data[4]);
				int kills = 0;
				if (data.Length > 6) {
					kills = Util.BytesToInt(data[5], data[6]);
				}
				scoreText.blocks = blocks;
				scoreText.kills = kills;
				// Each kill is worth 500; for example, 1200 blocks and 3 kills give a score of
				// 2700.
				scoreText.score = blocks + kills * 500;
			}
			if (data.Length > 2 && action == ReceiveAction.MY_RANK) {
				scoreText.rank = Util.BytesToInt(data[1], data[2]);
				scoreText.myRankSent = true;
			}
			if (data.Length > 2 && action == ReceiveAction.LEADERBOARD) {
				// The two bytes after the action hold the total player count; the leaderboard
				// parses the whole message, including those bytes.
				scoreText.totalPlayers = Util.BytesToInt(data[1], data[2]);
				leaderBoardText.ParseData(data);
			}
			if (data.Length > 2 && action == ReceiveAction.MAP_SIZE) {
				BlockManager.mapSize = Util.BytesToInt(data[1], data[2]);
			}
			if (action == ReceiveAction.YOU_DED) {
                // The death stats are optional; a one-byte YOU_DED still starts the death
                // transition.
                if (data.Length > 1) {
                    LastGameStats.ParseDeathStats(data);
                }
                MyDeath.closedBecauseOfDeath = true;
                MyDeath.allowSkipDeathTransition = true;
				MyDeath.StartDeathTransitionTimeout();
			}
			if (action == ReceiveAction.MINIMAP) {
				minimap.ParseData(data);
			}
			if (data.Length > 3 && action == ReceiveAction.PLAYER_SKIN) {
				int id = Util.BytesToInt(data[1], data[2]);
				Player player =	PlayerManager.GetPlayer(id);
				player.SetSkin(data[3]);
			}
			if (action == ReceiveAction.READY) {
				print ("server is ready");
				Transition.Resume();
				LoginScreen.serverDidSendReady = true;
				// didSendSecondReady stores the result of Send, so if the socket was not open the
				// second READY is tried again on the next server READY.
				if (!LocalPlayerMovement.self.didSendSecondReady) {
					LocalPlayerMovement.self.didSendSecondReady = Socket.Send (SendAction.READY);
				}
			}
			if (data.Length > 7 && action == ReceiveAction.PLAYER_HIT_LINE) { //player hit a line

				int playerID = Util.BytesToInt(data[1], data[2]);
				Player player = PlayerManager.GetPlayer(playerID);

				int blockSkinID = data[3];
				// A skin id outside 0 to 11 gives a null colour here.
				ColorGroup color = Util.GetColorForBlockSkinId(blockSkinID);

				int x = Util.BytesToInt(data[4], data[5]);
				int y = Util.BytesToInt(data[6], data[7]);

				HitLine.Create(new Vector2(x, y), player.brightColor, color);

				// cam shake if it's me
				if (player.isMyPlayer) {
					CamControls.DoCamShakeDir(player.dir, 10f);
				}
			}
			if (data.Length > 3 && action == ReceiveAction.PLAYER_HONK) { //player honks
				int playerID = Util.BytesToInt(data[1], data[2]);
				Player player = PlayerManager.GetPlayer(playerID);
				// A one-byte honk id is passed to the player unchanged.
				int honkID = data[3];
				player.DoHonk(honkID);
			}
			if (action == ReceiveAction.PONG) {
				AvgPing.Pong();
			}
		}
	}


}
