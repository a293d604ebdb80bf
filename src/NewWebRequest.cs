/*
 * Wraps one HTTP request built from a URL and a key-value dictionary, in four coroutine variants:
 * a POST form or a GET query, each sent through either UnityWebRequest or the older WWW class.
 * Every variant first checks the device's reachability and then sends. On failure, it probes a
 * fixed test address to tell a lost connection from a server-side problem. Results come back
 * through the object, not the coroutine. The caller yields on a variant, then reads Result, which
 * stays null unless the request succeeded, and Errors, which lists GameText codes for what went
 * wrong.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

public class NewWebRequest
{
    private string URL;
    /// <summary>
    /// Set only on success, from the response body.
    /// </summary>
    private string requestResult;
    /// <summary>
    /// Needed because this class is not a MonoBehaviour and cannot start the probe coroutine
    /// itself.
    /// </summary>
    private MonoBehaviour MonoInstance;

    private JSONObject JClass;

    /// <summary>
    /// Written by CheckConnection_After and read right after each probe.
    /// </summary>
    private bool AfterTestIsOK;
    private List<EnumCollection.GameText> ErrorList = new List<EnumCollection.GameText>();

    /// <summary>
    /// In seconds: used as UnityWebRequest.timeout and as the WWW polling window, and halved for
    /// the probe.
    /// </summary>
    const int timeOut = 30;

    private Dictionary<string,string> DataDictionary = new Dictionary<string, string>();


    /// <summary>
    /// The caller's dictionary is stored by reference, so the Clear only empties the field's
    /// initial dictionary, and later changes by the caller show up in the request.
    /// </summary>
    public NewWebRequest(string url, Dictionary<string, string> data, MonoBehaviour monoInstance)
    {
        AfterTestIsOK = false;
        MonoInstance = monoInstance;
        ErrorList = new List<EnumCollection.GameText>();
        requestResult = null;
        URL = url;

        DataDictionary.Clear();
        DataDictionary = data;
    }

    public string Result { get => requestResult; }
    /// <summary>
    /// Errors accumulate across sends on the same object, since nothing clears the list after
    /// construction.
    /// </summary>
    public List<EnumCollection.GameText> Errors { get => ErrorList; }



    /// <summary>
    /// Adds each pair as a form field; the warning log shows the URL and every key:value pair.
    /// </summary>
    public IEnumerator SendRequest_Post()
    {
        if (!CheckConnection_Before())
        {
            ErrorList.Add(EnumCollection.GameText.InternetConnectionError);
        }
        else
        {


            string tempForDebug = string.Empty;

            WWWForm Form = new WWWForm();
            foreach (var item in DataDictionary)
            {
                tempForDebug += item.Key + ":" + item.Value + "  ";
                Form.AddField(item.Key, item.Value);
            }

            Debug.LogWarning("url " + URL + "\n" + tempForDebug);


            UnityWebRequest www = UnityWebRequest.Post(URL, Form);
            www.timeout = timeOut;

            // The coroutine resumes once UnityWebRequest has finished, failed or hit its timeout.
            yield return www.SendWebRequest();

            Debug.Log(www.downloadHandler.text);
            Debug.Log(www.responseCode);


            if (!www.isDone) //time out!
            {
                ErrorList.Add(EnumCollection.GameText.TimeOut);
                www.Dispose();
            }
            else
            {
                // Network or HTTP errors trigger the probe: if it fails, the error becomes
                // InternetConnectionError; if it succeeds, the device is online, so the failure is
                // recorded as Oops.
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);

                    // Yielding on the started coroutine waits for the probe to finish before
                    // AfterTestIsOK is read.
                    yield return MonoInstance.StartCoroutine(CheckConnection_After("http://www.bing.com"));

                    if (!AfterTestIsOK)
                    {
                        Debug.Log("access to bing is NOT ok ");
                        ErrorList.Add(EnumCollection.GameText.InternetConnectionError);
                    }
                    else
                    {
                        Debug.Log("access to bing is ok");
                        ErrorList.Add(EnumCollection.GameText.Oops);
                    }

                }
                else
                {
                    //succses !
                    Debug.Log("response recived good !");
                    requestResult = www.downloadHandler.text;

                }
                www.Dispose();
            }



        }
    }

    /// <summary>
    /// Builds the query by joining pairs with "&amp;" in dictionary enumeration order, with values
    /// appended as given. For example, {id:5, lang:en} sends URL?id=5&amp;lang=en, and an empty
    /// dictionary sends URL followed by a lone "?".
    /// </summary>
    public IEnumerator SendRequest_Get()
    {
        if (!CheckConnection_Before())
        {
            ErrorList.Add(EnumCollection.GameText.InternetConnectionError);
        }
        else
        {
            string dataSection = string.Empty;

            int length = DataDictionary.Count;
            int counter = 0;
            foreach (var item in DataDictionary)
            {
                counter++;
                dataSection += item.Key + "=" + item.Value;
                // The check counter < length leaves the last pair without a trailing "&".
                if (counter < length)
                {
                    dataSection += "&";
                }

            }
            UnityWebRequest www = UnityWebRequest.Get(URL + "?" + dataSection);
            www.timeout = timeOut;

            yield return www.SendWebRequest();

            Debug.Log(www.downloadHandler.text);
            Debug.Log(www.responseCode);

            if (!www.isDone) //time out!
            {
                ErrorList.Add(EnumCollection.GameText.TimeOut);
                www.Dispose();
            }
            else
            {

                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);

                    yield return MonoInstance.StartCoroutine(CheckConnection_After("http://www.bing.com"));

                    if (!AfterTestIsOK)
                    {
                        Debug.Log("access to bing is NOT ok ");
                        ErrorList.Add(EnumCollection.GameText.InternetConnectionError);
                    }
                    else
                    {
                        Debug.Log("access to bing is ok");
                        ErrorList.Add(EnumCollection.GameText.Oops);
                    }
                }
                else
                {
                    //succses !
                    Debug.Log("response recived good !");
                    requestResult = www.downloadHandler.text;
                }

                www.Dispose();
            }

        }
    }

    /// <summary>
    /// Same flow as SendRequest_Post but with the WWW class, which has no timeout property, so the
    /// loop below polls once per frame.
    /// </summary>
    public IEnumerator SendRequestPost()
    {
        if (!CheckConnection_Before())
        {
            ErrorList.Add(EnumCollection.GameText.InternetConnectionError);
        }
        else
        {
            string tempForDebug = string.Empty;

            WWWForm Form = new WWWForm();
            foreach (var item in DataDictionary)
            {
                tempForDebug += item.Key + ":" + item.Value + "  ";
                Form.AddField(item.Key, item.Value);
            }

            Debug.LogWarning("url " + URL + "\n" + tempForDebug);

            WWW sendReq = new WWW(URL, Form);

            float timer = Time.time;

            // Time.time is scaled game time, so the 30-second window stretches or shrinks with
            // Time.timeScale.
            while (Time.time < timer + timeOut)
            {
                yield return null;
                if (sendReq.isDone)
                {
                    break;
                }
            }

            // A request still running after the window counts as TimeOut and is disposed.
            if (!sendReq.isDone) //time out!
            {
                ErrorList.Add(EnumCollection.GameText.TimeOut);
                sendReq.Dispose();
            }
            else
            {
                // WWW signals failure through a non-null error string, which here takes the place
                // of the isNetworkError/isHttpError check.
                if (sendReq.error != null)
                {
                    Debug.Log(sendReq.text);
                    Debug.LogWarning(sendReq.error);

                    yield return MonoInstance.StartCoroutine(CheckConnection_After("http://www.bing.com"));

                    if (!AfterTestIsOK)
                    {
                        Debug.Log("access to bing is NOT ok ");
                        ErrorList.Add(EnumCollection.GameText.InternetConnectionError);
                    }
                    else
                    {
                        Debug.Log("access to bing is ok");
                        ErrorList.Add(EnumCollection.GameText.Oops);
                    }

                }
                else
                {
                    //succses !
                    requestResult = sendReq.text;

                }



                sendReq.Dispose();
            }
        }
    }
    public IEnumerator SendRequestGet()
    {
        if (!CheckConnection_Before())
        {
            ErrorList.Add(EnumCollection.GameText.InternetConnectionError);
        }
        else
        {
            // Appends the query to the URL field itself rather than to a local copy, so URL still
            // carries the query after this call.
            URL += "?";

            int length = DataDictionary.Count;
            int counter = 0;
            foreach (var item in DataDictionary)
            {
                counter++;
                URL += item.Key + "=" + item.Value;
                if (counter < length)
                {
                    URL += "&";
                }

            }
            Debug.LogWarning("url " + URL);

            WWW sendReq = new WWW(URL);

            float timer = Time.time;

            while (Time.time < timer + timeOut)
            {
                yield return null;
                if (sendReq.isDone)
                {
                    break;
                }
            }

            if (!sendReq.isDone) //time out!
            {
                ErrorList.Add(EnumCollection.GameText.TimeOut);
                sendReq.Dispose();
            }
            else
            {
                if (sendReq.error != null)
                {
                    Debug.Log(sendReq.text);
                    Debug.LogWarning(sendReq.error);


                    yield return MonoInstance.StartCoroutine(CheckConnection_After("http://www.bing.com"));

                    if (!AfterTestIsOK)
                    {
                        Debug.Log("access to bing is NOT ok ");
                        ErrorList.Add(EnumCollection.GameText.InternetConnectionError);
                    }
                    else
                    {
                        Debug.Log("access to bing is ok");
                        ErrorList.Add(EnumCollection.GameText.Oops);
                    }


                }
                else
                {
                    //succses !
                    requestResult = sendReq.text;

                }

                sendReq.Dispose();
            }
        }
    }

    /// <summary>
    /// Treats carrier data and local network as reachable and NotReachable as offline; reachability
    /// reflects the device's network state, not whether URL answers.
    /// </summary>
    bool CheckConnection_Before()
    {

        bool returnResult = false;

        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                returnResult = true;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                returnResult = true;
                break;
            case NetworkReachability.NotReachable:
                returnResult = false;
                break;
            default:
                break;

        }

        if (!returnResult)
        {
            return false;
        }
        return true;

    }
    /// <summary>
    /// Polls each frame for up to timeOut / 2 = 15 seconds (integer division). The probe counts as
    /// a success only when it finished, reported no error and downloaded at least one byte.
    /// </summary>
    IEnumerator CheckConnection_After(string testURL)
    {
        WWW www = new WWW(testURL);

        float startTime = Time.time;


        while (!www.isDone && Time.time < startTime + timeOut / 2)
        {
            yield return null;
        }

        if (www.error == null && www.isDone && www.bytesDownloaded > 0)
        {
            AfterTestIsOK = true;
        }
        else
        {
            AfterTestIsOK = false;
        }
        www.Dispose();


    }

}
