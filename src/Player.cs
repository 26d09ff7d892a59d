/*
 * Create builds front and shadow circle children plus a separate Trail object, and must run before
 * SetSkin, SetName or Die, which use them. Each Update advances pos at 6 units per second along
 * dir, eases drawPos toward it, places the transform with y negated, and tests the map border and
 * the trail corners for a hit. A hit while alive calls Die, which splits the circle into fading
 * DeadPart wedges; an uncertain death is undone after a short time, while a certain one stays. For
 * the local player (id 0), Update also advances serverPos and applies queued turns from
 * LocalPlayerMovement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour {

	/// <summary>
	/// Directions in grid coordinates, where DOWN increases y; Update negates y when placing the
	/// transform.
	/// </summary>
	public const int RIGHT = 0, DOWN = 1, LEFT = 2, UP = 3;

	public int id { get; private set; }
	public bool isMyPlayer { get; private set; }

	public Vector2 pos;
	public bool drawPosSet;
	public Vector2 drawPos;
	public int dir;
	public Vector2 serverPos;
	public int serverDir;
	public bool isDead { get; private set; }
	/// <summary>
	/// True once any Die call for the current death passed true; Update never reverts such a death.
	/// </summary>
	private bool deathWasCertain;
	/// <summary>
	/// Set by an uncertain death and cleared on a frame without collision, so a reverted player
	/// cannot die uncertainly again until it leaves the colliding spot.
	/// </summary>
	private bool didUncertainDeathLastFrame;
	/// <summary>
	/// Grows at three times real time while dead; it drives the wedge animation, the fade and the
	/// 1.5 revert limit.
	/// </summary>
	private float isDeadTimer;
	/// <summary>
	/// Where an uncertain death happened; drawing eases there while pos keeps moving.
	/// </summary>
	private Vector2 uncertainDeathPosition;
	private bool moveRelativeToServerPosNextFrame;

	private List<DeadPart> deadParts = new List<DeadPart> ();

	public int skinBlock { get; private set; }
	public float lastServerPosSentTime { get; private set; }
	public Trail trail { get; private set; }
	private bool nameSet;

	private MeshRenderer frontRenderer, shadowRenderer;
	private TextMesh textMeshFront, textMeshShadow;
	
	private bool doHideName;
	/// <summary>
	/// The name fade lasts one second, with the timer doubling as alpha; the second timer counts
	/// seconds before the local player's own name starts fading.
	/// </summary>
	private float hideNameTimer = 1f;
	private float myHideNameTimer = 8f;

	public static readonly Vector3 PLAYER_LOCAL_POS = new Vector3 (-0.03f, 0.03f, -2.05f);
	
    public Color brightColor {
		get {
			if (frontRenderer == null) {
				return Color.white;
			}
			return frontRenderer.material.color;
		}
    }
    public Material deadMat { get; private set; }

    public void Create (int id) {
		this.id = id;
		isMyPlayer = id == 0;

		GameObject frontObj = new GameObject ("front");
		frontObj.transform.parent = transform;
		frontRenderer = frontObj.AddComponent <MeshRenderer> ();
		MeshFilter frontFilt = frontObj.AddComponent <MeshFilter> ();
		frontFilt.mesh = Meshes.circleMesh;
		frontObj.transform.localScale = Vector3.one * 1.2f;
		frontObj.transform.localPosition = PLAYER_LOCAL_POS;
		
		GameObject shadowObj = new GameObject ("shadow");
		shadowObj.transform.parent = transform;
		shadowRenderer = shadowObj.AddComponent <MeshRenderer> ();
		MeshFilter shadowFilt = shadowObj.AddComponent <MeshFilter> ();
		shadowFilt.mesh = Meshes.circleMesh;
		shadowObj.transform.localScale = Vector3.one * 1.2f;
		shadowObj.transform.localPosition = new Vector3 (0.03f, -0.03f, -2f);

		// The trail is not parented to the player, so Remove deletes it separately.
		GameObject trailObj = new GameObject ("trail");
		trailObj.transform.position = Vector3.zero;
		trail = trailObj.AddComponent <Trail> ();
		trail.player = this;
	}
	
    public void DoHonk (float time) {
        Color color = Color.white;
        if (frontRenderer != null) {
            color = frontRenderer.material.color;
        }
		Honk.Create (gameObject, time, color);
    }
	/// <summary>
	/// The next Update moves by the whole time since this call at 6 units per second, instead of by
	/// one frame step.
	/// </summary>
	public void MoveRelativeToServerPosNextFrame () {
		moveRelativeToServerPosNextFrame = true;
		lastServerPosSentTime = Time.time;
	}
	public void SetDrawPos () {
		// Only the first call copies pos, so drawPos starts at the player's spot instead of easing
		// in from the origin.
		if (!drawPosSet) {
			drawPos = pos;
			drawPosSet = true;
		}
	}
	public void Remove () {
		trail.Remove (true, false);
		Destroy (gameObject);
	}
	public void SetSkin (int id) {
		ColorGroup group = Util.GetColorForBlockSkinId (id);
		skinBlock = id;
		if (group != null) {
			shadowRenderer.material = group.darker;
			frontRenderer.material = group.brighter;
			trail.SetMaterials (true);
			if (textMeshFront != null) {
				textMeshFront.color = group.brighter.color;
			}
			if (textMeshShadow != null) {
				textMeshShadow.color = group.darker.color;
			}
		}
	}
	
	public void SetName (string name) {
		if (!nameSet) {
			nameSet = true;
			GameObject frontObj = new GameObject ("nameFront");
			GameObject shadowObj = new GameObject ("nameShadow");
			frontObj.transform.parent = 
			shadowObj.transform.parent =
				transform;
			frontObj.transform.localPosition = new Vector3 (0, 0.8f, -3f);
			shadowObj.transform.localPosition = new Vector3 (0.033f, 0.75f, -2.9f);
			textMeshFront = frontObj.AddComponent <TextMesh> ();
			textMeshShadow = shadowObj.AddComponent <TextMesh> ();
			textMeshFront.characterSize = textMeshShadow.characterSize = 0.3f;
			textMeshFront.anchor = textMeshShadow.anchor = TextAnchor.LowerCenter;
			textMeshFront.fontSize = textMeshShadow.fontSize = 30;
			textMeshFront.richText = textMeshShadow.richText = false;
			textMeshFront.color = frontRenderer.material.color;
			textMeshShadow.color = shadowRenderer.material.color;
			textMeshFront.text = textMeshShadow.text = name;
		}
	}

	public void Die (bool deathWasCertain = false) {
		// A repeated Die while dead can only upgrade the death to certain, never downgrade it.
		if (isDead) {
			this.deathWasCertain = this.deathWasCertain || deathWasCertain;
			return;
		}
		// A certain death always proceeds; an uncertain one is skipped if another uncertain death
		// started with no collision-free frame since.
		if (deathWasCertain || !didUncertainDeathLastFrame) {
			if (!deathWasCertain) {
				didUncertainDeathLastFrame = true;
				uncertainDeathPosition = pos;
			}
			this.deathWasCertain = deathWasCertain;
			if (isMyPlayer) {
				CamControls.DoCamShakeDir (dir, 6f, true);
			}
			SetupDeath ();
			trail.Remove (pos, true, !deathWasCertain);
			HideName ();
		}
	}
	private void HideName () {
		doHideName = true;
	}
	private void RevertHideName () {
		hideNameTimer = 1f;
		doHideName = false;
		SetNameAlpha (1f);
	}
	private void SetNameAlpha (float alpha) {
		if (textMeshFront != null && textMeshShadow != null) {
			Color c = textMeshFront.color;
			Color c2 = textMeshShadow.color;
			c.a = c2.a = alpha;
			textMeshFront.color = c;
			textMeshShadow.color = c2;
		}
	}
	private void SetupDeath () {
		isDead = true;
		isDeadTimer = 0f;
		if (deadMat == null) {
			deadMat = new Material (Materials.self.transparentUnlit);
		}
		Color c = frontRenderer.material.color;
		c.a = 1;
		deadMat.color = c;
			
		// Reference angle opposite the heading in the wedge convention: RIGHT gives -π/2 (world
		// -x), DOWN 0, LEFT π/2 and UP π, so wedges facing forward get the largest push.
		float dirF = dir * (Mathf.PI / 2f) - (Mathf.PI / 2);
		float cAng = 0;
		// Cuts the circle into random 30 to 50 degree wedges, trimming the last so it closes at
		// 360; e.g. after reaching 340, a roll of 45 becomes 20. This yields 8 to 12 parts.
		while (true) {
			float a = UnityEngine.Random.Range (30f, 50f);
			bool done = false;
			if (cAng + a >= 360f) {
				a = 360f - cAng;
				done = true;
			}
			DeadPart part = new DeadPart (cAng, a, dirF, this);
			cAng += a;
			deadParts.Add (part);
			
			if (done) {
				break;
			}
		}
		
		frontRenderer.gameObject.SetActive (false);
		shadowRenderer.gameObject.SetActive (false);
	}
	private void RevertDeath () {
		frontRenderer.gameObject.SetActive (true);
		shadowRenderer.gameObject.SetActive (true);
		foreach (DeadPart p in deadParts) {
			p.Remove ();
		}
		deadParts = new List<DeadPart> ();
		trail.RevertRemove ();
		
		if (!isMyPlayer) {
			RevertHideName ();
		}
	}

	public void AddPosForDir (float offset) {
		switch (dir) {
			case RIGHT:
				pos += Vector2.right * offset;
				break;
			case DOWN:
				pos += Vector2.up * offset;
				break;
			case LEFT:
				pos -= Vector2.right * offset;
				break;
			case UP:
				pos -= Vector2.up * offset;
				break;
		}
	}
	
	private void Update () {
		// Moves while alive and also during an uncertain death, so pos is current if the death is
		// undone; a certain death stops movement.
		if (!isDead || !deathWasCertain) {
			if (LocalPlayerMovement.self.didSendSecondReady || !isMyPlayer) {
				float offset = Time.deltaTime * 6;
				if (moveRelativeToServerPosNextFrame) {
					offset = (Time.time - lastServerPosSentTime) * 6f;
					moveRelativeToServerPosNextFrame = false;
				}
				if (isMyPlayer) {
					switch (serverDir) { // move serverPos
						case RIGHT:
							serverPos += Vector2.right * offset;
							break;
						case DOWN:
							serverPos += Vector2.up * offset;
							break;
						case LEFT:
							serverPos -= Vector2.right * offset;
							break;
						case UP:
							serverPos -= Vector2.up * offset;
							break;
					}
					if (serverDir == dir) { // make client closer to server if client is ahead of server
						float mDiff = 0f;
						if (dir == RIGHT || dir == LEFT) {
							if (pos.y == serverPos.y) {
								if (dir == RIGHT) {
									mDiff = pos.x - serverPos.x;
								} else {
									mDiff = serverPos.x - pos.x;
								}
							}
						} else {
							if (pos.x == serverPos.x) {
								if (dir == DOWN) {
									mDiff = pos.y - serverPos.y;
								} else {
									mDiff = serverPos.y - pos.y;
								}
							}
						}
						// Slowdown factor: 1 when level with the server, falling to 0.5 at 5 or
						// more units ahead; e.g. 2.5 ahead gives 0.75. mDiff is measured only when
						// the off-axis coordinates match exactly.
						mDiff = Mathf.Max (0, mDiff);
						offset *= Mathf.Lerp (0.5f, 1f, Mathf.InverseLerp (5f, 0f, mDiff));
					}
				}
				AddPosForDir (offset);
			}
		}
		
		Vector2 drawTarget = this.pos;
		if (isDead && !deathWasCertain) {
			drawTarget = uncertainDeathPosition;
		}
		
		drawPos = Util.LerpT (drawPos, drawTarget, 0.23f);

		transform.position = new Vector2 (drawPos.x, -drawPos.y);

		bool isDeadNow = false;
		// Leaving the square between 0 and mapSize-1 counts as a hit.
		if (drawPos.x <= 0 || drawPos.y <= 0 || drawPos.x >= BlockManager.mapSize-1 || drawPos.y >= BlockManager.mapSize-1) {
			isDeadNow = true;
		} else {
			if (trail.Length > 0) {
				List<Vector2> corners = trail.corners;
				Vector2 blockPos = new Vector2 (Mathf.Round (this.drawPos.x), Mathf.Round (this.drawPos.y));
				// Trail hits are tested only when drawPos is within 0.2 of a grid point on both
				// axes.
				if (Mathf.Abs (blockPos.x - drawPos.x) < 0.2 && Mathf.Abs (blockPos.y - drawPos.y) < 0.2) {
	                bool needsToSkip = true;
	                // Walks segments from newest to oldest, skipping the last one; the leading run
	                // of segments that contain the block is ignored, and only a containing segment
	                // that follows a non-containing one counts as a hit.
	                for (int i=corners.Count-3; i>=0; i--) {
		                Vector2 p = corners[i];
		                Vector2 np = corners[i+1];
		                Util.OrderTwoPos (ref p, ref np);
		                if (blockPos.x >= p.x && blockPos.x <= np.x && blockPos.y >= p.y && blockPos.y <= np.y) {
		                    if (!needsToSkip) {
		                    	// collision
		                        isDeadNow = true;
			                    break;
		                    }
		                    needsToSkip = true;
		                } else {
		                    needsToSkip = false;
		                }
	                }
	            }
			}
		}
		if (isDeadNow) {
			if (!isDead) {
				Die ();
			}
		} else {
			didUncertainDeathLastFrame = false;
		}
		// isDeadTimer grows at 3 per second, so an uncertain death is undone after about 0.5 s.
		if (isDead && !deathWasCertain && isDeadTimer > 1.5) {
			isDead = false;
			RevertDeath ();
		}

		if (isMyPlayer) {
			Minimap.self.PlayerPos (this.pos);
			CamControls.self.SetTarget (this.pos);
			if (LocalPlayerMovement.myNextDir != dir) {
				bool isHorizontal = dir == RIGHT || dir == LEFT;
				if (LocalPlayerMovement.changeDirAtIsHorizontal != isHorizontal) { // if both myNextDir and changeDirAt are horizontal or vertical, this change is wrong
					bool hasPassedChangeDirAt = false;
					float pAt = this.pos [isHorizontal ? 0 : 1];
					if (dir == RIGHT || dir == DOWN) {
						if (LocalPlayerMovement.changeDirAt < pAt) {
							hasPassedChangeDirAt = true;
						}
					} else {
						if (LocalPlayerMovement.changeDirAt > pAt) {
							hasPassedChangeDirAt = true;
						}
					}
					// Once pos has passed the turn point, the turn is applied at that point and
					// the overshoot is added along dir as read after the call; e.g. moving RIGHT
					// with changeDirAt 10 and pos.x 10.3, to gets x 10 and diff is 0.3.
					if (hasPassedChangeDirAt) {
						Vector2 to = this.pos;
						float diff = Mathf.Abs (LocalPlayerMovement.changeDirAt - pAt);
						to [(isHorizontal ? 0 : 1)] = LocalPlayerMovement.changeDirAt;
						LocalPlayerMovement.ChangeMyDir (LocalPlayerMovement.myNextDir, to, true, true);
						
						switch (dir) {
							case RIGHT:
								this.pos.x += diff;
								break;
							case DOWN:
								this.pos.y += diff;
								break;
							case LEFT:
								this.pos.x -= diff;
								break;
							case UP:
								this.pos.y -= diff;
								break;
						}
					}
				}
			}
			if (myHideNameTimer > 0) {
				myHideNameTimer -= Time.deltaTime;
				if (myHideNameTimer <= 0) {
					HideName ();
				}
			}
		}

		if (isDead) {
			isDeadTimer += Time.deltaTime * 3f;
			Color c = deadMat.color;
			// The wedges fade out fully when isDeadTimer reaches 5, about 1.7 s after death.
			c.a = Mathf.Clamp01 (1f - (isDeadTimer * 0.2f));
			deadMat.color = c;
			foreach (DeadPart part in deadParts) {
				part.Animate (isDeadTimer);
			}
		}
		
		if (doHideName) {
			hideNameTimer -= Time.deltaTime;
			// The remaining timer serves directly as alpha, going from 1 to 0 over one second.
			SetNameAlpha (hideNameTimer);
			if (hideNameTimer <= 0) {
				doHideName = false;
			}
		}
	}
}
