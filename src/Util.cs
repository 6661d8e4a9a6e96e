/*
 * Static helpers: d forwards any object to Debug.Log, and xs XORs every character with a fixed
 * 16-bit key.
 */
using UnityEngine;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using SimpleJSON;

public class Util {
	public static void d(object msg) {
		Debug.Log (msg);
	}

	public static string xs(string textToEncrypt)
	{
		
		StringBuilder inSb = new StringBuilder(textToEncrypt);
		StringBuilder outSb = new StringBuilder(textToEncrypt.Length);
		char c;
		// XOR is its own inverse, so xs(xs(s)) returns s unchanged.
		int key = 0x7383;
		for (int i = 0; i < textToEncrypt.Length; i++)
		{
			c = inSb[i];
			c = (char)(c ^ key);
			outSb.Append(c);
		}
		return outSb.ToString();
	}	
}
