/*
 * One wedge of a player's death burst: a wedge mesh parented to the player and drawn with its
 * deadMat, pushed outward along its middle by an eased amount on each Animate call, and destroyed
 * by Remove.
 */
using System;
using UnityEngine;

public class DeadPart {

    private float thisPieceRandomDist;
    private Transform obj;
    private Vector2 pOffset;

    public DeadPart (float startAngle, float angle, float dirF, Player player) {
        GameObject obj = new GameObject ("deadpart");
        MeshRenderer rend = obj.AddComponent <MeshRenderer> ();
        rend.material = player.deadMat;
        MeshFilter filt = obj.AddComponent <MeshFilter> ();
        filt.mesh = Meshes.GenerateCircleWithAngle (angle);
        this.obj = obj.transform;

        this.obj.parent = player.transform;
        this.obj.localPosition = Player.PLAYER_LOCAL_POS;
        this.obj.localScale = Vector3.one * 1.2f;

        this.obj.rotation = Quaternion.Euler (0, 0, -startAngle);

        thisPieceRandomDist = UnityEngine.Random.value;
        
        float midAngle = startAngle + (angle / 2f);
        midAngle *= Mathf.Deg2Rad;
        // Wrapped angular distance from dirF to the wedge middle, also trying dirF shifted by ±2π;
        // e.g. midAngle 0.35 with dirF -1.57 gives 1.92.
        float diff = Mathf.Min (
            Mathf.Abs (dirF - midAngle),
            Mathf.Abs (dirF - (Mathf.PI * 2) - midAngle),
            Mathf.Abs (dirF + (Mathf.PI * 2) - midAngle)
        );
        pOffset = new Vector2 (Mathf.Sin (midAngle), Mathf.Cos (midAngle)) * diff * 0.5f * (thisPieceRandomDist + 1);
    }

    public void Animate (float time) {
        // Eases from 0 toward 1: time 0 gives 0, time 1 gives 0.75.
        float pInTime = (1 - Mathf.Pow (2, -2 * time));
        obj.localPosition = Player.PLAYER_LOCAL_POS + (Vector3)(pOffset * pInTime);
    }

    public void Remove () {
        GameObject.Destroy (obj.gameObject);
    }
}
