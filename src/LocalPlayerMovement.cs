/*
 * Turns direction input for the local player into grid-aligned turns. It keeps one instance behind
 * static accessors, and its player, pending turn and move list live on that instance. SendDir
 * rejects redundant, reversing or backward turns and snaps the turn point to the nearest grid
 * line. It then either turns at once through ChangeMyDir or stores the turn in myNextDir and
 * changeDirAt. Either way it reports the turn to the server. ChangeMyDir applies a turn, extends
 * the trail and logs client-side moves.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalPlayerMovement : MonoBehaviour {
	
	public static LocalPlayerMovement self { get; private set; }
	
	public static Player myPlayer{
		get{ return self._myPlayer; }
		set{ self._myPlayer = value; }
	}
	Player _myPlayer;
	
	public static int myNextDir{
		get{ return self._myNextDir; }
		set{ self._myNextDir = value; }
	}
	int _myNextDir;
	
	
	public static bool changeDirAtIsHorizontal{
		get{ return self._changeDirAtIsHorizontal; }
		set{ self._changeDirAtIsHorizontal = value; }
	}
	bool _changeDirAtIsHorizontal;
	public static int changeDirAt{
		get{ return self._changeDirAt; }
		set{ self._changeDirAt = value; }
	}
	int _changeDirAt;
	
	
	public static List<ClientSideMove> lastClientsideMoves{
		get{ return self._lastClientsideMoves; }
		set{ self._lastClientsideMoves = value; }
	}
	List<ClientSideMove> _lastClientsideMoves = new List<ClientSideMove>();
	
	
	Vector2 lastChangeMyDirPos;
	public bool didSendSecondReady;
	
	void Awake(){
		self = this;
	}
	
	public static void ChangeMyDir(int dir, Vector2 pos, bool extendTrail = true, bool isClientSide = true) {
		self.ChangeMyDirSelf(dir, pos, extendTrail, isClientSide);
	}
	/// <summary>
	/// Sets direction and position together and remembers the position. SendDir uses it to refuse a
	/// turn that is not past the last one.
	/// </summary>
	void ChangeMyDirSelf(int dir, Vector2 pos, bool extendTrail = true, bool isClientSide = true) {
		if(myPlayer != null){
			myNextDir = myPlayer.dir = dir;
			lastChangeMyDirPos = myPlayer.pos = pos;
			
			if(extendTrail) myPlayer.trail.AddCoord(pos);
			if(isClientSide) lastClientsideMoves.Add(new ClientSideMove(dir, pos));
		}
	}
	
	public static void SendDir(int dir) {
		self.SendDirSelf(dir);
	}
	void SendDirSelf(int dir) {
		if(
			!Socket.IsAlive ||
			myPlayer == null ||
			myPlayer.dir == dir ||
			(dir == Player.LEFT && myPlayer.dir == Player.RIGHT) ||
			(dir == Player.RIGHT && myPlayer.dir == Player.LEFT) ||
			(dir == Player.UP && myPlayer.dir == Player.DOWN) ||
			(dir == Player.DOWN && myPlayer.dir == Player.UP)
		){ return; }
		
		bool isHorizontal = (dir == Player.LEFT || dir == Player.RIGHT);
		
		// A horizontal turn happens while moving vertically, so the moving axis is y, and vice
		// versa. That coordinate is rounded to the grid line where the turn will happen.
		float currentAxis = myPlayer.pos[isHorizontal ? 1 : 0];
		Vector2 thisChangeMyDirPos = myPlayer.pos;
		thisChangeMyDirPos[isHorizontal ? 1 : 0] = Mathf.RoundToInt(currentAxis);
		
		
		// Rejects a turn point at or behind the last turn along the current heading. This stops
		// two turns at the same grid point.
		if(
			(myPlayer.dir == Player.RIGHT && thisChangeMyDirPos.x <= lastChangeMyDirPos.x) ||
			(myPlayer.dir == Player.DOWN  && thisChangeMyDirPos.y <= lastChangeMyDirPos.y) ||
			(myPlayer.dir == Player.LEFT  && thisChangeMyDirPos.x >= lastChangeMyDirPos.x) ||
			(myPlayer.dir == Player.UP    && thisChangeMyDirPos.y >= lastChangeMyDirPos.y)
		){ return; }
		
		bool doneAtCornerAndCanChangeImmediately = false;
		float currentAxisDecimal = currentAxis - Mathf.Floor(currentAxis);
		// For direction values 0 and 1, a fractional part below 0.45 means the rounded point is
		// already reached. For the other values, the fraction must be above 0.55. For example, y =
		// 5.3 rounds to 5 and turns now for values 0 or 1, and is otherwise queued at 5. Fractions
		// of 0.45–0.55 are always queued.
		if(myPlayer.dir <= 1){
			if(currentAxisDecimal < 0.45f){
				doneAtCornerAndCanChangeImmediately = true;
			}
		}else{
			if(currentAxisDecimal > 0.55f){
				doneAtCornerAndCanChangeImmediately = true;
			}
		}
		
		
		if(doneAtCornerAndCanChangeImmediately){
			ChangeMyDir(dir, thisChangeMyDirPos);
		}else{
			myNextDir = dir;
			changeDirAt = Mathf.RoundToInt(currentAxis);
			changeDirAtIsHorizontal = isHorizontal;
		}
		
		// The server receives the direction as 1 byte and the rounded turn point as two 2-byte
		// values, even when the turn is only queued.
		Socket.Send(Socket.SendAction.UPDATE_DIR,
			new SendDataItem(dir, 1),
			new SendDataItem(Mathf.RoundToInt(thisChangeMyDirPos.x), 2),
			new SendDataItem(Mathf.RoundToInt(thisChangeMyDirPos.y), 2)
		);
	}
	
	void Update(){
		if(Input.GetKeyDown(KeyCode.UpArrow)) SendDir(Player.UP);
		if(Input.GetKeyDown(KeyCode.DownArrow)) SendDir(Player.DOWN);
		if(Input.GetKeyDown(KeyCode.LeftArrow)) SendDir(Player.LEFT);
		if(Input.GetKeyDown(KeyCode.RightArrow)) SendDir(Player.RIGHT);
		
		if(Input.GetKeyDown(KeyCode.Space)) Honk.HonkStart();
		// Holding space measures the honk length between key down and key up.
		if(Input.GetKeyUp(KeyCode.Space)) Honk.HonkEnd();
	}
}

/// <summary>
/// A direction change made locally, with the position where it happened.
/// </summary>
public class ClientSideMove {
	public int dir;
	public Vector2 pos;
	
	public ClientSideMove(int dir, Vector2 pos){
		this.dir = dir;
		this.pos = pos;
	}
}
