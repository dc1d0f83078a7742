/*
 * Sends an install report with device identifiers to a cross-promotion server. Start skips
 * everything once a successful send has been stored. Otherwise it gathers the identifiers, builds
 * a signed form for the platform and posts it. On a success status it records the flag, so later
 * starts return at once. A failure stores nothing, so the report is tried again on the next start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Belsavel.Core;
using TMPro;

public class Storm8CrossPromoController : MonoBehaviour {
  public class XPResponse
  {
    public string status;
    public string message; 
  }

  string policy;
  private string mac;
  private string idfa;
  private string idfv;
  private string asid;
  private string adid;
  private string advertisingId;

  /// <summary>
  /// sentInfoToServer caches the stored flag: -1 means it has not been read yet, and after that it
  /// is 0 or 1. Only true is written to PlayerPrefs. Setting false changes the cached value alone.
  /// </summary>
  private bool SentInfoToServer
  {
    get
    {
      if (sentInfoToServer == -1)
      {
        sentInfoToServer = PlayerPrefs.GetInt("SentInfoToServer", 0);
      }
      return sentInfoToServer == 1;
    }
    set
    {
      if (value)
      {
        PlayerPrefs.SetInt("SentInfoToServer", 1);
        sentInfoToServer = 1;
      }
      else
      {
        sentInfoToServer = 0;
      }
    }
  }

  private int sentInfoToServer = -1;
  IEnumerator Start()
  {
    if (SentInfoToServer) yield break;
    Debug.Log("=====Begin Storm 8 Cross Promote Info: ======");
    // CheckString turns null into an empty string, so the ToUpper calls in the form builders never
    // receive null.
    mac = CheckString(DeviceUtils.Instance.MacAddress);
    idfa = CheckString(DeviceUtils.Instance.Idfa);
    idfv = CheckString(DeviceUtils.Instance.Idfv);
    asid = CheckString(DeviceUtils.Instance.Asid);
    adid = CheckString(DeviceUtils.Instance.Adid);
    advertisingId = CheckString(DeviceUtils.Instance.AdvertisingId);

    Debug.Log("Idfa: " + idfa);
    Debug.Log("Idfv: " + idfv);
    Debug.Log("Asid: " + asid);
    Debug.Log("Adid: " + adid);
    Debug.Log("Mac: " + mac);
    Debug.Log("AdvertisingId: " + advertisingId);

    // iOS sends its own ids; every other platform sends the Android form.
    WWWForm form = Application.platform == RuntimePlatform.IPhonePlayer ? GetiOSWWWFormStorm8XP() : GetAndroidWWWFormStorm8XP();
    WWW postRequest = new WWW("https://promo.example/api.php", form);
    yield return postRequest;
    if (string.IsNullOrEmpty(postRequest.error))
    {
      Debug.Log("Finish post request");
      XPResponse response = JsonConvert.DeserializeObject<XPResponse>(postRequest.text);
      // Only the exact status text "success" counts as sent. Any other status logs the server's
      // message and leaves the flag unset.
      if (response.status == "success")
      {
        Debug.Log("Send successfully");
        SentInfoToServer = true;
      }
      else
      {
        Debug.LogError("Error: " + response.message);
      }
    }
    else
    {
      Debug.LogError("Can't send request. Error " + postRequest.error.ToString());
    }
    postRequest.Dispose();
  }

  private string CheckString(string s)
  {
    return string.IsNullOrEmpty(s) ? string.Empty : s;
  }

  private WWWForm GetiOSWWWFormStorm8XP()
  {
    WWWForm form = new WWWForm();

    form.AddField("method", "install");
    form.AddField("mac", mac.ToUpper());
    form.AddField("idfa", idfa.ToUpper());
    form.AddField("idfv", idfv.ToUpper());

    // The signed string uses URL-escaped, upper-cased values, while the posted fields use the raw
    // upper-cased values. The points field is not part of the signed string.
    string signature = string.Format("method={0}&mac={1}&idfa={2}&idfv={3}", "install", WWW.EscapeURL(mac).ToUpper(), WWW.EscapeURL(idfa).ToUpper(), WWW.EscapeURL(idfv).ToUpper());
    Debug.Log("string to generate sig: " + signature);
    // A fixed suffix is appended before hashing, and the hex digest is then lowercased.
    signature += "SIGNING_SECRET_PLACEHOLDER";
    string sig = GetHashString(signature).ToLower();
    Debug.Log("Signature: " + sig);
    form.AddField("sig", sig);

    form.AddField("points", 0);
    return form;
  }

  private WWWForm GetAndroidWWWFormStorm8XP()
  {
    WWWForm form = new WWWForm();

    form.AddField("method", "install");
    form.AddField("mac", mac.ToUpper());
    form.AddField("asid", asid.ToUpper());
    form.AddField("adid", adid.ToUpper());
    form.AddField("advertisingId", advertisingId.ToUpper());
    // Uses the same scheme as the iOS form, over the Android identifiers in this field order.
    string signature = string.Format("method={0}&mac={1}&asid={2}&adid={3}&advertisingId={4}", "install", WWW.EscapeURL(mac).ToUpper(), WWW.EscapeURL(asid).ToUpper(), WWW.EscapeURL(adid).ToUpper(), WWW.EscapeURL(advertisingId).ToUpper());
    Debug.Log("string to generate sig: " + signature);
    signature += "SIGNING_SECRET_PLACEHOLDER";
    string sig = GetHashString(signature).ToLower();
    Debug.Log("Signature: " + sig);
    form.AddField("sig", sig);

    form.AddField("points", 0);
    return form;
  }

  private static byte[] GetHash(string inputString)
  {
    // SHA-1 produces 20 bytes, which GetHashString turns into 40 hex characters.
    System.Security.Cryptography.HashAlgorithm algorithm = System.Security.Cryptography.SHA1.Create();
    return algorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(inputString));
  }

  private static string GetHashString(string inputString)
  {
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    // The X2 format writes each byte as two upper-case hex digits, so 10 becomes 0A.
    foreach (byte b in GetHash(inputString))
      sb.Append(b.ToString("X2"));

    return sb.ToString();
  }
}
