/*
 * Downloads a JSON set of client variables from a server, keeps the last successful reply, and
 * exposes its Android section through read-only properties that the rest of the game reads. Awake
 * registers the singleton, subscribes to UI state changes and starts the first fetch; returning
 * from pause starts another, and GetServerVars lets only one fetch run at a time and starts at
 * most one per 30 minutes. Integer settings pass through AssignValue, which caches the first
 * resolved value and keeps it in PlayerPrefs as a fallback. On entering HOME, StateChange shows at
 * most one prompt: a required update, a suggested update, or the message of the day, in that order
 * of priority.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using VoxelBusters.NativePlugins;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class ServerData
	{

	}
}

public class ServerDataController : MonoBehaviour
{
	/// <summary>
	/// Set by Awake to the most recent instance to wake; null before any Awake has run.
	/// </summary>
	static ServerDataController instance;
	public static ServerDataController Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Last reply whose status was "success"; stays null until one arrives, and a later bad reply
	/// never clears it.
	/// </summary>
	RealResponseFormat serverResponse;
	/// <summary>
	/// Becomes true after the first accepted reply; nothing here sets it back to false.
	/// </summary>
	public bool readComplete { get; set; }
	/// <summary>
	/// True while GetServerVars is fetching, so an overlapping call exits at once instead of
	/// starting a second request.
	/// </summary>
	bool currentlyReading;

	/// <summary>
	/// Empty placeholder returned before any reply is accepted, so every string setting reads as
	/// null instead of throwing.
	/// </summary>
	RealResponseFormat.ClientVars.ClientVariables.InternalVars dummyInternalVars;
	RealResponseFormat.ClientVars.ClientVariables.InternalVars internalVars
	{
		get
		{
			if (serverResponse == null)
			{
				if (dummyInternalVars == null)
					dummyInternalVars = new RealResponseFormat.ClientVars.ClientVariables.InternalVars();
				
				return dummyInternalVars;
			}
			// Only the android section of clientVariables is read, on every platform; the iOS and
			// clientVariablesPremium sections are deserialized but not read here.
			return serverResponse.clientVars.clientVariables.android;
		}
	}

	public string clientVersionSuggested
	{
		get
		{
			return internalVars.clientVersionSuggested;
		}
	}
	public string clientVersionRequired
	{
		get
		{
			return internalVars.clientVersionRequired;
		}
	}
	public string versionSuggestedMessage
	{
		get
		{
			return internalVars.versionSuggestedMessage;
		}
	}
	public string versionRequiredMessage
	{
		get
		{
			return internalVars.versionRequiredMessage;
		}
	}
	public string motdTimestamp
	{
		get
		{
			return internalVars.motdTimestamp;
		}
	}
	public string messageOfTheDay
	{
		get
		{
			return internalVars.messageOfTheDay;
		}
	}
	public string motdImage
	{
		get
		{
			return internalVars.motdImage;
		}
	}
	public string motdURL
	{
		get
		{
			return internalVars.motdURL;
		}
	}
	/// <summary>
	/// Parsed again on every read; an empty value gives null, and a string that DateTime.Parse
	/// can't read throws.
	/// </summary>
	public DateTime? xpEndDate
	{
		get
		{
			return ConvertToDateTime(internalVars.xpEndDate);
		}
	}
	public DateTime? xpStartDate
	{
		get
		{
			return ConvertToDateTime(internalVars.xpStartDate);
		}
	}
	
	public string xpName
	{
		get
		{
			return internalVars.xpName;
		}
	}
	public string xpStoreURL
	{
		get
		{
			return internalVars.xpStoreURL;
		}
	}
	public string xpImageURL
	{
		get
		{
			return internalVars.xpImageURL;
		}
	}

	/**************************************
	 * Unity monetization settings
	 * ***********************************/
	//AD Rates
	int m_AdOnWin = -1;
	/// <summary>
	/// Resolved once by AssignValue under key "AdOnWin" with default 100; the integer properties
	/// below follow the same pattern with their own key and default.
	/// </summary>
	public int OnWinFullScreenAdChance
	{
		get
		{
			AssignValue(ref m_AdOnWin, internalVars.OnWinFullScreenAdChance, "AdOnWin", 100);

			return m_AdOnWin;
		}
	}

	int m_AdOnLost = -1;
	public int OnLostFullScreenAdChance
	{
		get
		{
			AssignValue(ref m_AdOnLost, internalVars.OnLostFullScreenAdChance, "AdOnLost", 100);

			return m_AdOnLost;
		}
	}

	int m_AdOnNewGame = -1;
	public int OnNewGameFullScreenAdChance
	{
		get
		{
			// The fallback here is 33 rather than 100 when neither the server nor PlayerPrefs
			// supplies a value.
			AssignValue(ref m_AdOnNewGame, internalVars.OnNewGameFullScreenAdChance, "AdOnNewGame", 33);
			return m_AdOnNewGame;
		}
	}

	int m_totalHints = -1;
	public int TotalHints
	{
		get
		{
			AssignValue(ref m_totalHints, internalVars.TotalHints, "TotalHints", 5);
			return m_totalHints;
		}
	}

	int m_totalUndo = -1;
	public int TotalUndo
	{
		get 
		{
			AssignValue(ref m_totalUndo, internalVars.TotalUndo, "TotalUndo", 10);
			return m_totalUndo;
		}
	}

	int m_gainHints = -1;
	public int GainHintsPerAd
	{
		get
		{
			AssignValue(ref m_gainHints, internalVars.GainHintsPerAd, "GainHints", 5);
			return m_gainHints;
		}
	}

	int m_gainUndo = -1;
	public int GainUndoPerAd
	{
		get
		{
			AssignValue(ref m_gainUndo, internalVars.GainUndoPerAd, "GainUndo", 10);
			return m_gainUndo;
		}
	}

	int m_pauseMinutesToShowAd =-1;
	public int PauseMinutesToShowAd
	{
		get
		{
			AssignValue(ref m_pauseMinutesToShowAd, internalVars.PauseMinutesToShowAd, "PauseMinutes", 5);
			return m_pauseMinutesToShowAd;
		}
	}
		
	/**************************************
	 * Local notifications settings
	 * ***********************************/

	int m_secondsToNotif = -1;
	public int SecondsToFireLocalNotification
	{
		get
		{
			AssignValue(ref m_secondsToNotif, internalVars.SecondsToFireLocalNotification, "SecToNotif", 86400);
			return m_secondsToNotif;
		}
	}

	eNotificationRepeatInterval m_repeatInterval = eNotificationRepeatInterval.DAY;
	public eNotificationRepeatInterval LocalNotificationRepeatInterval
	{
		get
		{
			// Matching is exact and case-sensitive: "hour" or any unknown word falls to the
			// default DAY, as does a null or empty value.
			if (string.IsNullOrEmpty(internalVars.LocalNotificationRepeatInterval))
				return eNotificationRepeatInterval.DAY;

			switch (internalVars.LocalNotificationRepeatInterval)
			{
				case "Minute":
				{
					return eNotificationRepeatInterval.MINUTE;
				}
				case "Hour":
				{
					return eNotificationRepeatInterval.HOUR;
				}
				case "Day":
				{
					return eNotificationRepeatInterval.DAY;
				}
				case "Week":
				{
					return eNotificationRepeatInterval.WEEK;
				}
				case "Month":
				{
					return eNotificationRepeatInterval.MONTH;
				}
				case "Year":
				{
					return eNotificationRepeatInterval.YEAR;
				}
				default:
				{
					return eNotificationRepeatInterval.DAY;
				}
			}
		}
	}

	/// <summary>
	/// Starts at DateTime.MinValue so the first GetServerVars sees a huge gap and passes the
	/// 30-minute check.
	/// </summary>
	DateTime timeLastUpdated = DateTime.MinValue;
	void OnApplicationPause(bool isPaused)
	{
		if (!isPaused)
		{
			// Each resume asks for a refresh; GetServerVars itself decides whether enough time has
			// passed.
			StartCoroutine(GetServerVars());
		}
	}
	public IEnumerator GetServerVars()
	{
		// Example: a fetch started 20 minutes ago blocks this call, while one started 31 minutes
		// ago lets it proceed. The stamp is taken before the request, so failed and retrying
		// attempts also count.
		TimeSpan timespan = DateTime.Now.Subtract(timeLastUpdated);
		if (currentlyReading || timespan.TotalMinutes < 30)
			yield break;

		currentlyReading = true;
		timeLastUpdated = DateTime.Now;

		WWW request = new WWW("https://pyramidsolitaire.example/api.php?method=getClientVars");
		Debug.Log(string.Format("load url: https://pyramidsolitaire.example/api.php?method=getClientVars"));
		yield return request;
		// Retries every 15 seconds for as long as the request reports an error; currentlyReading
		// stays true throughout, so resumes during this loop start nothing new.
		while (!string.IsNullOrEmpty(request.error))
		{
			Debug.LogError("Server error: " + request.error.ToString());
			yield return new WaitForSeconds(15);
			request = new WWW("https://pyramidsolitaire.example/api.php?method=getClientVars");
			yield return request;
		}

		// Only a success reply replaces serverResponse; an error, empty or unreadable reply keeps
		// the last one, and the next refresh can still run.
		RealResponseFormat response = null;
		try
		{
			response = JsonConvert.DeserializeObject<RealResponseFormat>(request.text);
		}
		catch (JsonException e)
		{
			Debug.LogError("Unreadable server reply: " + e.Message);
		}
		if (response != null && response.status == "success")
		{
			serverResponse = response;
			Debug.Log(string.Format("Woot! Data received."));
			readComplete = true;
		}
		else
		{
			Debug.LogError("Argh, server responded with error!");
			Debug.LogError(request.text);
		}
		// Cleared once the request has ended, whether the reply was kept or not, so the next
		// refresh after 30 minutes can run.
		currentlyReading = false;
	}

	void Awake()
	{
		instance = this;
		UIManager.OnChangeUIStateEvent += StateChange;

		// First fetch; readComplete stays false and the properties read the placeholder until it
		// succeeds.
		StartCoroutine(GetServerVars());
	}

	void StateChange(UIState state)
	{
		// Only entering HOME is handled; the else-if chain shows at most one prompt per entry,
		// with a required update ahead of a suggested one and both ahead of the message of the
		// day.
		if (state == UIState.HOME)
		{
			if (VersionRequired())
			{
				UIPromptController promptController = GameObject.FindObjectOfType<UIPromptController>();
				// The first callback is null and the other three all open the store.
				promptController.ShowPrompt("UpdateNoXPrompt", versionRequiredMessage, null, UpdateAppInStore, UpdateAppInStore, UpdateAppInStore);
			}
			else if (VersionSuggested())
			{
				// Shown once per suggested version string: the string is saved after showing, so
				// later HOME entries skip it until the server sends a different string, older or
				// newer.
				if (!PlayerPrefs.HasKey("SUGGESTED_VERSION") || PlayerPrefs.GetString("SUGGESTED_VERSION") != clientVersionSuggested)
				{
					UIPromptController promptController = GameObject.FindObjectOfType<UIPromptController>();
					promptController.ShowPrompt("UpdatePrompt", versionSuggestedMessage, promptController.ClosePrompt, UpdateAppInStore, UpdateAppInStore, UpdateAppInStore);

					PlayerPrefs.SetString("SUGGESTED_VERSION", clientVersionSuggested);
				}
			}
			else if (MessageOfTheDay())
			{
				UIPromptController promptController = GameObject.FindObjectOfType<UIPromptController>();
				// The returned behaviour is kept so the image and link can be attached after the
				// prompt is built.
				UIPromptBehaviour promptBehaviour = promptController.ShowPrompt("MotDPrompt", messageOfTheDay, promptController.ClosePrompt, promptController.ClosePrompt, promptController.ClosePrompt);
				if (!string.IsNullOrEmpty(motdImage))
					StartCoroutine(LoadMotdImage(promptBehaviour));
				if (!string.IsNullOrEmpty(motdURL))
				{
					// With a link present, buttons 0 and 1 are given GoToMotdURL as their
					// callback.
					promptBehaviour.AssignButtonCallback(0, GoToMotdURL);
					promptBehaviour.AssignButtonCallback(1, GoToMotdURL);
				}

				// Saving the timestamp makes MessageOfTheDay return false until the server sends a
				// different one, so each message shows once.
				PlayerPrefs.SetString("MOTD_TIMESTAMP", motdTimestamp);
			}
		}
	}

	IEnumerator LoadMotdImage(UIPromptBehaviour motdPrompt)
	{
		WWW www = new WWW(motdImage);
		yield return www;
		// The 2x2 size is only a starting point; LoadImageIntoTexture resizes the texture to the
		// downloaded image.
		Texture2D texture = new Texture2D(2, 2);
		www.LoadImageIntoTexture(texture);
		// The sprite covers the whole texture with a centred pivot and goes on the Image child of
		// button 1, which is then made active.
		motdPrompt.buttons[1].transform.FindChild("Image").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		motdPrompt.buttons[1].gameObject.SetActive(true);
	}

	bool MessageOfTheDay()
	{
		// A message counts as new when its timestamp is non-empty and either none was saved yet or
		// it differs from the one saved by StateChange.
		if (!string.IsNullOrEmpty(motdTimestamp))
		{
			//test whether the motd is new
			if (!PlayerPrefs.HasKey("MOTD_TIMESTAMP") || PlayerPrefs.GetString("MOTD_TIMESTAMP") != motdTimestamp)
				return true;
		}
		return false;
	}

	void GoToMotdURL()
	{
		Application.OpenURL(motdURL);
	}

	bool VersionRequired()
	{//test whether the client's version of the game is behind what the server requires for operation
		if (string.IsNullOrEmpty(clientVersionRequired))
			return false;

		// Versions are packed as major*1000000 + minor*1000 + patch, missing parts count as 0 and
		// parts past the third are ignored: "1.2" gives 1002000, and against a client "1.1.9"
		// (1001009) the result is true. A non-numeric part makes int.Parse throw.
		string[] serverVersion = clientVersionRequired.Split('.');
		int[] serverVersionSections = new int[3];
		for (int i = 0; i < 3; i++)
			if (i < serverVersion.Length)
				serverVersionSections[i] = int.Parse(serverVersion[i]);
			else
				serverVersionSections[i] = 0;

		int serverValue = serverVersionSections[0] * 1000000 + serverVersionSections[1] * 1000 + serverVersionSections[2];

		string[] clientVersion = Constants.CURRENT_VERSION.Split('.');
		int[] clientVersionSections = new int[3];
		for (int i = 0; i < 3; i++)
			if (i < clientVersion.Length)
				clientVersionSections[i] = int.Parse(clientVersion[i]);
			else
				clientVersionSections[i] = 0;

		int clientValue = clientVersionSections[0] * 1000000 + clientVersionSections[1] * 1000 + clientVersionSections[2];
		return serverValue > clientValue;
	}

	bool VersionSuggested()
	{//test whether the client's version of the game is behind what the server suggests
		if (string.IsNullOrEmpty(clientVersionSuggested))
			return false;

		// Same packing and comparison as VersionRequired, applied to the suggested version.
		string[] serverVersion = clientVersionSuggested.Split('.');
		int[] serverVersionSections = new int[3];
		for (int i = 0; i < 3; i++)
			if (i < serverVersion.Length)
				serverVersionSections[i] = int.Parse(serverVersion[i]);
			else
				serverVersionSections[i] = 0;

		int serverValue = serverVersionSections[0] * 1000000 + serverVersionSections[1] * 1000 + serverVersionSections[2];

		string[] clientVersion = Constants.CURRENT_VERSION.Split('.');
		int[] clientVersionSections = new int[3];
		for (int i = 0; i < 3; i++)
			if (i < clientVersion.Length)
				clientVersionSections[i] = int.Parse(clientVersion[i]);
			else
				clientVersionSections[i] = 0;

		int clientValue = clientVersionSections[0] * 1000000 + clientVersionSections[1] * 1000 + clientVersionSections[2];

		return serverValue > clientValue;
	}

	void UpdateAppInStore()
	{
		Debug.Log("LOADING APP STORE!");
		Application.OpenURL(Constants.storeURL);
	}

	DateTime? ConvertToDateTime(string formattedDate)
	{
		Debug.Log("==== " + formattedDate);
		if (string.IsNullOrEmpty(formattedDate))
			return null;
		
		// DateTime.Parse follows the current culture's formats, so one string may be read
		// differently on devices with different settings.
		DateTime dateTime = DateTime.Parse(formattedDate);
		return dateTime;
	}

	string ConvertToStr(DateTime? savedDateTime)
	{
		if (savedDateTime == null)
			return null;
		
		DateTime dateTime = savedDateTime.Value;
		// Parts are not zero-padded: month 3 and day 7 give "-3-7" after the year.
		string formattedDate = string.Format("{0}-{1}-{2}", dateTime.Year, dateTime.Month, dateTime.Day);

		return formattedDate;
	}

	public bool IsCrossPromoOn()
	{
		// All three cross-promotion strings and a start date are required; without any of them the
		// promotion is off.
		if (string.IsNullOrEmpty(xpImageURL) || string.IsNullOrEmpty(xpName) || string.IsNullOrEmpty(xpStoreURL))
			return false;

		if (xpStartDate == null)
			return false;

		DateTime curDateTime = DateTime.Now;
		if (xpEndDate != null)
		{
			DateTime endDateTime = xpEndDate.Value;
			// Adding one day keeps the promotion on through the whole end date: an end date with
			// no time part parses to midnight and stays open until midnight of the next day.
			endDateTime = endDateTime.AddDays(1);
			return curDateTime >= xpStartDate && curDateTime <= endDateTime;
		}
		else
			return curDateTime >= xpStartDate;
	}

	/**************************************
	 * Json Format
	 * ***********************************/
	[System.Serializable]
	public class RealResponseFormat
	{
		/// <summary>
		/// Newtonsoft.Json fills these public fields by name from the reply; status must equal
		/// "success" for the reply to be kept.
		/// </summary>
		public string status;
		public ClientVars clientVars;

		[System.Serializable]
		public class ClientVars
		{
			public ClientVariables clientVariables;
			public ClientVariables clientVariablesPremium;

			public class ClientVariables 
			{
				public InternalVars iOS;
				public InternalVars android;
				
				[System.Serializable]
				public class InternalVars
				{
					public string clientVersionSuggested;
					public string clientVersionRequired;
					public string versionSuggestedMessage;
					public string versionRequiredMessage;
					public string motdTimestamp;
					public string messageOfTheDay;
					public string motdImage;
					public string motdURL;
					public string xpStartDate;
					public string xpEndDate;
					public string xpName;
					public string xpStoreURL;
					public string xpImageURL;
					
					/// <summary>
					/// Numeric settings arrive as strings and are parsed by AssignValue; empty or
					/// non-positive values fall back to PlayerPrefs or the default.
					/// </summary>
					public string OnWinFullScreenAdChance;
					public string OnLostFullScreenAdChance;
					public string OnNewGameFullScreenAdChance;
					public string TotalHints;
					public string TotalUndo;
					public string GainHintsPerAd;
					public string GainUndoPerAd;
					public string PauseMinutesToShowAd;
					public string SecondsToFireLocalNotification;
					public string LocalNotificationRepeatInterval;
				}
			}
		}
	}

	private class ResponseFormat
	{
		public string status;
		public ClientFormat clientVars;

		public class ClientFormat
		{
			public string minClientVersion;
			public SampleFormat sampleJson;

			public class SampleFormat
			{
				public int foo;
			}
		}
	}

	/// <summary>
	/// Resolves an int setting once: -1 marks it unresolved, and after the first call the cached
	/// value is returned even if a later reply carries a different server value.
	/// </summary>
	void AssignValue(ref int localValue, string serverValueInString, string storedKey, int defaultValue)
	{
		if (localValue != -1)
			return;

		int serverValue = 0;
		if (!string.IsNullOrEmpty(serverValueInString))
			serverValue = int.Parse(serverValueInString);

		// Example: a server value of "0", empty or absent gives PlayerPrefs[storedKey] or
		// defaultValue; "3" gives 3 and saves it, so a later start without a reply still reads 3.
		// A non-numeric string makes int.Parse throw.
		if (serverValue <= 0)
			localValue = PlayerPrefs.GetInt(storedKey, defaultValue);


		else
		{
			localValue = serverValue;
			PlayerPrefs.SetInt(storedKey, localValue);
		}
	}
}
