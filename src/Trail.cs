using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Trail : MonoBehaviour
{

	// Public variables
	
	public static bool isRequestingMyTrail = false;
	public static bool skipTrailRequestResponse = false;
	
	public Player player;
	public List<Vector2> corners = new List<Vector2>();

	// Private variables

	private List<TrailPart> trailParts = new List<TrailPart>();
	private Material lineMat;
	private Material shadowMat;
	private List<OldTrail> oldTrails = new List<OldTrail>();

	// Public functions
	
	public static List<Vector2> trailPushesDuringRequest = new List<Vector2>();
	/// <summary>
	/// Clears pushes from any earlier request before asking the server, so only corners added while
	/// this request is open get recorded.
	/// </summary>
	public static void StartRequestMyTrail() {
		isRequestingMyTrail = true;
		trailPushesDuringRequest = new List<Vector2>();
		Socket.Send(Socket.SendAction.REQUEST_MY_TRAIL);
	}
	
	public int Length {
		get {
			return corners.Count;
		}
	}

	/// <summary>
	/// Does nothing until a first TrailPart exists; the first corner comes only from SetCorners.
	/// </summary>
	public void AddCoord(Vector2 coord) { // adds a new coord
		SetMaterials();
		// The previous part is closed at the new coord and a zero-length part starts there, which
		// Update then stretches to the player.
		if (trailParts.Count > 0) {
			TrailPart prevTrailPart = trailParts[trailParts.Count - 1];
			prevTrailPart.SetEndPos(coord);

			// Direction of the turn for drawing the new zero-length part: 180 when moving left, 90
			// when moving up in data space (y shrinks), -90 when y grows, 0 when moving right.
			float fallbackAngle = 0;
			if (prevTrailPart.startPos.x > coord.x) fallbackAngle = 180;
			else if (prevTrailPart.startPos.y > coord.y) fallbackAngle = 90;
			else if (prevTrailPart.startPos.y < coord.y) fallbackAngle = -90;

			TrailPart trailPart = new TrailPart(coord, coord, this, fallbackAngle, lineMat, shadowMat);
			trailParts.Add(trailPart);
			corners.Add(coord);

			// Corners added while our own trail request is pending are kept so they are not lost
			// when the response replaces the corners.
			if (player.isMyPlayer && isRequestingMyTrail) {
				trailPushesDuringRequest.Add(coord);
			}
		}
	}

	public void Remove(bool animate = true, bool causedByUncertainDeath = false) { // removes the whole trail
		Remove(Vector2.zero, false, animate, causedByUncertainDeath);
	}

	public void Remove(Vector2 lastPos, bool animate = true, bool causedByUncertainDeath = false) { // removes the whole trail
		Remove(lastPos, true, animate, causedByUncertainDeath);
	}

	/// <summary>
	/// With useLastPos the trail is first closed at lastPos so the fading copy ends where the
	/// player stopped.
	/// </summary>
	void Remove(Vector2 lastPos, bool useLastPos, bool animate, bool causedByUncertainDeath) { // removes the whole trail
		if (useLastPos) AddCoord(lastPos);
		if (animate) {
			SetMaterials();
			// The fading copy takes over the current parts and corners; a dead player's trail
			// fades at speed 0.6, others at 2.
			oldTrails.Add(new OldTrail(trailParts, corners, lineMat, shadowMat, player.isDead ? 0.6f : 2f, causedByUncertainDeath));
		} else {
			foreach (TrailPart oldPart in trailParts) {
				oldPart.Remove();
			}
		}
		// A new list is needed because the old one may now belong to the OldTrail and be
		// restored later.
		corners = new List<Vector2>();
		// Parts are never reused after removal; either the OldTrail or Destroy owns them now.
		trailParts = new List<TrailPart>();
	}
	
	/// <summary>
	/// Only trails removed by an uncertain death are brought back; the restore is not animated and
	/// the faded copy is destroyed.
	/// </summary>
	public void RevertRemove() {
		foreach (OldTrail oldTrail in oldTrails) {
			if (oldTrail.causedByUncertainDeath) {
				SetCorners(oldTrail.oldCorners, false);
				oldTrail.Remove();
			}
		}
		oldTrails.RemoveAll(oldTrail => oldTrail.causedByUncertainDeath); // destroyed above
	}

	public void SetCorners(Vector2[] corners, bool animate = true) { // replaces this trails corners with the supplied 'corners'
		SetCorners(corners.ToList<Vector2>(), animate);
	}
	
	/// <summary>
	/// The supplied list is kept by reference, not copied.
	/// </summary>
	public void SetCorners(List<Vector2> corners, bool animate = true) { // replaces this trails corners with the supplied 'corners'
		Remove(animate, false); // removes the trail's lines
		this.corners = corners;
		SetMaterials();
		GenerateTrailParts();
		UpdateLastPosWithPlayerPos();
	}

	/// <summary>
	/// Each corner gets a part ending at the next corner; the last one is zero length until
	/// UpdateLastPosWithPlayerPos stretches it.
	/// </summary>
	void GenerateTrailParts() { // re-populates the trailparts variable
		for (int i = 0; i < corners.Count; i++) {
			Vector2 pos = corners[i];
			Vector2 pos2;
			if (i < corners.Count - 1) {
				pos2 = corners[i + 1];
			} else {
				pos2 = pos;
			}
			TrailPart trailPart = new TrailPart(pos, pos2, this, 0, lineMat, shadowMat);
			trailParts.Add(trailPart);
		}
	}
	
	/// <summary>
	/// Materials are looked up once unless forced; if no colors are found for the skin, the parts
	/// keep their current materials.
	/// </summary>
	public void SetMaterials(bool force = false) { // updates the materials of all TrailParts in this trail
		if (force || lineMat == null || shadowMat == null) {
			ColorGroup colors = Util.GetColorForBlockSkinId(player.skinBlock);
			if (colors != null) {
				lineMat = colors.line;
				shadowMat = colors.darker;
				foreach (TrailPart trailPart in trailParts) {
					trailPart.SetMaterials(lineMat, shadowMat);
				}
			}
		}
	}

	// Private functions

	void UpdateLastPosWithPlayerPos() { // makes the last TrailPart end at the player's position
		if (trailParts.Count > 0) { // if there is at least 1 trailpart
			TrailPart lastTrailpart = trailParts[trailParts.Count - 1];
			lastTrailpart.SetEndPos(player.drawPos);
		}
	}
	
	// MonoBehaviour functions

	void Update() {
		UpdateLastPosWithPlayerPos();

		// old trails
		
		for (int i = oldTrails.Count - 1; i >= 0; i--) {
			OldTrail oldTrail = oldTrails[i];
			bool done = oldTrail.DoTimer();
			if (done) oldTrails.RemoveAt(i);
		}
		
	}
	
}
