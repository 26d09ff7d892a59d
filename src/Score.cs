using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour {
	Text text;
	[HideInInspector]
	public int kills;
	[HideInInspector]
	public int blocks;
	float renderedBlocks;
	[HideInInspector]
	public int score;
	float renderedScore;
	
	[HideInInspector]
	public int rank;
	[HideInInspector]
	public bool myRankSent;
	[HideInInspector]
	public int totalPlayers;
	
	void Awake(){
		text = GetComponent<Text>();
	}
	void Update(){
		// Ceil on the way up and Floor on the way down keep the displayed value moving all the way
		// to the integer target instead of stalling next to it.
		renderedScore = score > renderedScore ? Mathf.Ceil(Util.LerpT(renderedScore, score, 0.1f)) : Mathf.Floor(Util.LerpT(renderedScore, score, 0.1f));
		renderedBlocks = blocks > renderedBlocks ? Mathf.Ceil(Util.LerpT(renderedBlocks, blocks, 0.1f)) : Mathf.Floor(Util.LerpT(renderedBlocks, blocks, 0.1f));
		
		// Keeps rank at most totalPlayers: a sent rank can raise the total, otherwise rank is
		// clamped down, and rank 0 shows the total.
		if(rank > totalPlayers && myRankSent){
			totalPlayers = rank;
		}else if(totalPlayers < rank || (rank == 0 && totalPlayers > 0)) {
			rank = totalPlayers;
		}
		
		text.text = "Kills: <size=14>"+kills+"</size>\nBlocks captured: <size=14>"+renderedBlocks+"</size>\nScore: <size=16>"+renderedScore+"</size>\nYour rank: <size=14>"+rank+"</size> of <size=14>"+totalPlayers+"</size>";
	}
}
