/*
 * Fills three text columns (rank, filtered name, score) from a leaderboard packet. Entries start
 * at byte 3, and each entry holds a 4-byte score, a 1-byte name length and that many UTF-8 name
 * bytes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Leaderboard : MonoBehaviour {
	public Text noText;
	public Text nameText;
	public Text scoreText;
	
	public void ParseData(byte[] data){
		int i = 1;
		int index = 3;
		
		string no = string.Empty;
		string name = string.Empty;
		string score = string.Empty;
		while(index < data.Length){
			int pScore = Util.BytesToInt(data[index], data[index+1], data[index+2], data[index+3]);
			byte pSize = data[index+4];
			string pName = string.Empty;
			// If decoding throws, the name stays empty, but the entry is still listed.
			try{
				pName = System.Text.Encoding.UTF8.GetString(data, index+5, pSize);
			}catch(System.Text.DecoderFallbackException e1){
				print("error decoding player name "+e1);
			}
			catch(System.ArgumentException e){
				print("error decoding player name "+e);
			}
			
			pName = WordFilter.Filter(pName);
			
			index = index + 5 + pSize;
			// A newline is added only when more bytes follow, so the columns have no trailing
			// blank line.
			string lineBreak = index < data.Length ? "\n" : string.Empty;
			
			no += "#"+i+lineBreak;
			name += pName+lineBreak;
			score += pScore+lineBreak;
			i++;
		}
		
		noText.text = no;
		nameText.text = name;
		scoreText.text = score;
	}
}
