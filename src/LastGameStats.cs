/*
 * Shows last-round stats on the login screen, one at a time. ParseDeathStats fills the static
 * fields from a death packet, and only then does Start leave the object active. Update shows a new
 * stat every two seconds across six slots, skipping empty slots. Between slot changes the text
 * fades in and out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class LastGameStats : MonoBehaviour {
	public Text statText;
	
	float timer;
	int counter;
	
	static float no1Time;
	static string killer;
	static int kills;
	static float alive;
	static int blocks;
	static int lbRank;
	
	static bool didReceiveStats = false;
	void Start(){
		if(!didReceiveStats) gameObject.SetActive(false);
	}
	void Update(){
		timer += Time.deltaTime;
		float showStatTimer = timer / 2;
		// Each slot lasts 2 s. A slot with nothing to show bumps counter, so the next if-block in
		// this same pass fills the text instead.
		if(showStatTimer > 1){
			timer = 0;
			counter++;
			if(counter > 5) counter = 0;
			
			if(counter == 0){
				if(no1Time <= 0){
					counter++;
				}else{
					statText.text = Util.ParseTimeToString(no1Time)+" on #1";
				}
			}
			if(counter == 1){
				if(killer == string.Empty || string.IsNullOrEmpty(killer.Trim())){
					counter++;
				}else{
					statText.text = "killed by "+WordFilter.Filter(killer);
				}
			}
			if(counter == 2){
				if(kills <= 0){
					counter++;
				}else{
					string s = kills == 1 ? string.Empty : "s";
					statText.text = kills +" player"+s+" killed";
				}
			}
			if(counter == 3){
				statText.text = Util.ParseTimeToString(alive)+" alive";
			}
			if(counter == 4){
				if(blocks <= 0){
					counter++;
				}else{
					string s = blocks == 1 ? string.Empty : "s";
					statText.text = blocks +" block"+s+" captured";
				}
			}
			if(counter == 5){
				if(lbRank <= 0){
					// No rank to show: the next frame starts the cycle again at 'on #1'.
					counter = -1;
					timer = 2;
				}else{
					statText.text = "#"+lbRank+" highest rank";
				}
			}
		}
		
		Color c = Color.white;
		// Alpha is 0 at the start and end of a slot and reaches 1 after 0.2 of it (s = 0.1 gives 5
		// − 4 = 1). Values above 1 in the middle hold it fully visible.
		c.a = 5f - Mathf.Abs((showStatTimer-0.5f)*5*2);
		statText.color = c;
	}
	
	/// <summary>
	/// Byte 0 is not read. Bytes 1–4 hold blocks, 5–6 kills, 7–8 rank, 9–12 seconds alive, 13–16
	/// seconds at #1, and 17 the killer type. From byte 18 on, a type-1 packet carries the killer's
	/// name in UTF-8.
	/// </summary>
	public static void ParseDeathStats(byte[] data){
		didReceiveStats = true;
		
		blocks = Util.BytesToInt(data[1], data[2], data[3], data[4]);
		kills = Util.BytesToInt(data[5], data[6]);
		lbRank = Util.BytesToInt(data[7], data[8]);
		alive = Util.BytesToInt(data[9], data[10], data[11], data[12]);
		no1Time = Util.BytesToInt(data[13], data[14], data[15], data[16]);
		
		int killerType = data[17];
		
		// Any killer type other than 1–3, or a decoding failure, leaves killer empty, so the
		// "killed by" slot is skipped.
		killer = string.Empty;
		switch(killerType){
			case 1:{
				if(data.Length > 18){
					string pName = string.Empty;
						try{
							pName = Encoding.UTF8.GetString(data, 18, data.Length-18);
						}catch(System.Text.DecoderFallbackException e1){
							print("error decoding player name "+e1);
						}catch(System.ArgumentException e){
							print("error decoding player name "+e);
						}
					killer = pName;
				}
				break;
			}
			case 2:{//the wall
				killer = "the wall";
				break;
			}
			case 3:{//yourself
				killer = "yourself";
				break;
			}
		}
	}
}
