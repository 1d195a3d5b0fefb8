/*
 * Sends a score to a leaderboard server as a coroutine and parses the XML reply into xmlData, one
 * row per user. It then notifies every root object's hierarchy through an "eventsCallbacks"
 * message, either "leaderboard_loaded" or "leaderboard_error". sendScore must be started with
 * StartCoroutine.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLeaderboard : MonoBehaviour {
	public ArrayList xmlData = new ArrayList();
	
	void Start() {
	}
	
	void Update () {
	}
	
	public IEnumerator sendScore(string gamename, string map, string user, string score) {
		
		string uid = PlayerPrefs.GetString("uid");
		// A missing key reads as an empty string, so the first call makes a GUID and stores it,
		// and later calls reuse it as the device's identity.
		if (uid.Length == 0) {
			uid = WWW.EscapeURL(System.Guid.NewGuid().ToString());
			PlayerPrefs.SetString("uid", uid);	
			Debug.Log("Leaderboard: "+uid);
		}
		
		string url = "http://board.leaderboard-host.example/stats.php?app="+gamename+"&map="+map+"&nick="+WWW.EscapeURL(user)+"&score="+score+"&uid="+uid;
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null) {
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(www.text);
			parse(xmlDoc.SelectNodes("xml/user"));	
		} else {
			Debug.Log("Leaderboard ERROR: "+ www.error);
			broadcastAll("eventsCallbacks", "leaderboard_error");
		}		
	}

	
	 /// <summary>
	 /// Replaces xmlData with rows of order, nick, score, my (all strings), and then a flag
	 /// texture, which is null when cn contains "none".
	 /// </summary>
	 public void parse(XmlNodeList nodes) {
		xmlData.Clear();
		
        foreach (XmlNode node in nodes) {
			ArrayList row = new ArrayList();		
			row.Add(node.SelectSingleNode("order").InnerText);
			row.Add(node.SelectSingleNode("nick").InnerText);
			row.Add(node.SelectSingleNode("score").InnerText);
			row.Add(node.SelectSingleNode("my").InnerText);
			string cn = node.SelectSingleNode("cn").InnerText;
			Texture2D flag = null;
			if (!cn.Contains("none")) {
				flag = (Texture2D)Resources.Load("Images/flags/"+ cn, typeof(Texture2D));
			}
			row.Add(flag);
			xmlData.Add(row);	
        }
		broadcastAll("eventsCallbacks", "leaderboard_loaded");
	}	
	
	/// <summary>
	/// Sends only to root objects, because BroadcastMessage already reaches their children.
	/// DontRequireReceiver stops objects without eventsCallbacks from raising errors.
	/// </summary>
	private void broadcastAll(string fun, object msg) {
		GameObject[] list = (GameObject[])FindObjectsOfType(typeof(GameObject));
		foreach (GameObject obj in list) {
			if (obj && obj.transform.parent == null) {
				obj.gameObject.BroadcastMessage(fun, msg, SendMessageOptions.DontRequireReceiver);
			}
		}	
	}
}
