using UnityEngine;
using System.Collections.Generic;

public class OldTrail
{

	public List<Vector2> oldCorners { // the corner positions this trail had before it got removed, used for undoing the deletion
		get;
		private set;
	}
	public bool causedByUncertainDeath { // whether or not whoever caused the trail to get removed is dead (to know whether or not the trail needs to be deleted when un-re-doing it)
		get;
		private set;
	}
	
	List<TrailPart> trailParts;
	Material lineMat, shadowMat;
	float timer;
	float speed;

	/// <summary>
	/// Both copies start from the line material so the shadow gets the line shader; only its color
	/// is taken from the shadow material and darkening is turned off.
	/// </summary>
	public OldTrail(List<TrailPart> oldParts, List<Vector2> oldCorners, Material oldLineMat, Material oldShadowMat, float speed, bool causedByUncertainDeath) {
		trailParts = oldParts;
		// Copies are made so fading does not change the shared materials the live trail still
		// uses.
		lineMat = new Material(oldLineMat);
		shadowMat = new Material(oldLineMat);
		shadowMat.color = oldShadowMat.color;
		shadowMat.SetFloat(Materials.self.lineDarkenId, 0);
		foreach (TrailPart trailPart in oldParts) {
			trailPart.SetMaterials(lineMat, shadowMat);
		}
		this.oldCorners = oldCorners;
		this.speed = speed;
		this.causedByUncertainDeath = causedByUncertainDeath;
	}

	/// <summary>
	/// timer goes from 0 upward; at speed 2 the fade ends after about half a second.
	/// </summary>
	public bool DoTimer() { // increments the timer, returns true if the trail should be removed entirely
		timer += Time.deltaTime * speed;
		lineMat.SetFloat(Materials.self.lineHideId, timer);
		shadowMat.SetFloat(Materials.self.lineHideId, timer);
		if (timer > 1) {
			// Uncertain-death trails stay hidden but keep their parts, so RevertRemove can still
			// destroy them; they stay in the list.
			if (causedByUncertainDeath) return false;
			Remove();
			return true;
		}
		return false;
	}

	public void Remove() { // removes all trailParts associated with this old trail
		foreach (TrailPart trailPart in trailParts) {
			trailPart.Remove();
		}
		Object.Destroy(lineMat);
		Object.Destroy(shadowMat);
	}
	
}
