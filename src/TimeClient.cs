/*
 * Fetches the time from a server, accepts it only when its signature matches, and hands it to the
 * user's time manager. SyncTime optionally shows a loading menu, runs DoGetServerTime and reports
 * success through onDone; unless quiet, failures show an error dialog. Status codes map to
 * messages through two parallel arrays.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using Lanroro;

public class TimeClient : SingletonAuto<TimeClient> {
	public Menu loading;
	
	public string serverTimeUrl = "http://time.example:8089/time";
	public string serverTimeUrl2 = "http://time.example:8089/time";
	
	public int[] statusCodes = new int[0];
	public string[] statusMsgs = new string[0];
	
	public static string key = "YOUR_TIME_SIGNATURE_KEY";	
	
	/// <summary>
	/// Zero means success and gives null, which callers read as no error; a code missing from
	/// statusCodes or past the end of statusMsgs gives "Unknown Error".
	/// </summary>
	public string GetStatusMsg(int code)
	{
		if (code == 0)
			return null;
		int index = Array.IndexOf(statusCodes, code);
		if (index < 0 || index >= statusMsgs.Length)
			return "Unknown Error";
		else
			return statusMsgs[index];
	}
	
	/// <summary>
	/// HideProgress closes the menu stored here, so the two calls go in pairs.
	/// </summary>
	public void ShowProgress()
	{
		loading = Menus.NewMenu("LoadingMenu").SetAnim(MenuAnimType.scaleIn, MenuAnimType.scaleOut);
		loading.Show();
	}
	
	public void HideProgress()
	{
		loading.Back();
	}
	
	public void ShowError(string error)
	{
		Debug.Log(error);
		NormalDialog dialog = Menus.NewMenu<NormalDialog>();
		dialog.Set(Languege.GetString("Error"),	error, 
		           Languege.GetString("Cancel"), string.Empty);
		dialog.HideButton(1, true);
		dialog.Show();
	}
	
	public void ShowError(int status)
	{
		ShowError(GetStatusMsg(status));
	}
	
	public void SyncTime(Action<bool> onDone, bool quiet)
	{
		if (!quiet)
			ShowProgress();
		StartCoroutine(DoGetServerTime((date, error) => {
			if (!quiet)
			{
				HideProgress();
				if (!string.IsNullOrEmpty(error))
				{
					ShowError(error);
				}
			}
			if (string.IsNullOrEmpty(error))
			{
				UserData.Instance.timeMgr.Update(date, true);
				if (onDone != null)
					onDone(true);
			}
			else
			{
				if (onDone != null)
					onDone(false);
			}
		}));
	}
	
	IEnumerator DoGetServerTime(Action<DateTime, string> onDone)
	{
		// When the GAME_TIME_SERVER environment variable is set it replaces both addresses, so the
		// retry asks the same server.
		WWW www = new WWW(Environment.GetEnvironmentVariable("GAME_TIME_SERVER") ?? serverTimeUrl);
		
		yield return www;
		// Waits one more second after each response before going on.
		yield return new WaitForSeconds(1);
		
		if (!string.IsNullOrEmpty(www.error))
		{
			www = new WWW(Environment.GetEnvironmentVariable("GAME_TIME_SERVER") ?? serverTimeUrl2);
			yield return www;
			yield return new WaitForSeconds(1);
		}
		
		if (!string.IsNullOrEmpty(www.error))
		{
			if (onDone != null)
				onDone(DateTime.MinValue, www.error);
		}
		else
		{
			Debug.Log(www.text);
			// Expects a JSON object with the date string under "d" and its signature under "s".
			var result = Lanroro.Json.Deserialize(www.text) as Dictionary<string, object>;
			int status = -1;
			DateTime date = DateTime.MinValue;
			if (result != null)
			{
				string dateString = (string)result.ValueOrDefault("d");
				string signature = (string)result.ValueOrDefault("s");
				if (!string.IsNullOrEmpty(dateString) && !string.IsNullOrEmpty(dateString))
				{
					// The expected signature is the lowercase hex SHA-1, without dashes, of the
					// UTF-8 date string followed by key.
					Org.BouncyCastle.Crypto.IDigest hash = new Org.BouncyCastle.Crypto.Digests.Sha1Digest();
					var s = dateString + key;
					
					Byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(s);
					hash.BlockUpdate(strBytes, 0, strBytes.Length);
					byte[] result1 = new byte[hash.GetDigestSize()];
					hash.DoFinal(result1, 0);
					string hashedStr = BitConverter.ToString(result1).ToLower().Replace("-", string.Empty);
					Debug.Log(hashedStr + " " + signature);
					if (signature == hashedStr && DateTime.TryParse(dateString, out date))
					{
						// Accepted times are shifted by the user's stored timeOffset.
						date += UserData.Instance.timeOffset;
						Debug.Log(date);
						status = 0;
					}
				}
			}
			// On a parse or signature failure status stays -1 and date stays DateTime.MinValue, so
			// onDone gets an error message.
			if (onDone != null)
				onDone(date, GetStatusMsg(status));
		}
	}
}
