/*
 * Sends a request to the game server as a coroutine and reports the reply as a JSONObject or as a
 * failure. A null SendDic makes a plain GET; otherwise the dictionary is serialized to JSON and
 * posted as UTF-8 bytes. At most one callback runs, and only if it was given.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CitrusFramework;
using System.Text;
using MiniJSON;

public static class NetWorkUtility
{
    static private string _urlPrefix = "https://kepler-game.example:8443/liteapi/";

    static public IEnumerator WWWCall(string urlSuffix, Action<JSONObject> resultAction, Action errorAction=null, 
        Dictionary<string, object> SendDic=null, float timeOutTime = 10f)
    {
        WWW www = null;
        if (SendDic == null)
        {
            www = new WWW(_urlPrefix + urlSuffix);
        }
        else
        {
            string postDataStr = Json.Serialize(SendDic);
            www = new WWW(_urlPrefix + urlSuffix, Encoding.UTF8.GetBytes(postDataStr));
        }

        if (www != null)
        {
            var timer = 0.0f;
            bool timeoutfailed = false;
            while (!www.isDone && string.IsNullOrEmpty(www.error))
            {
                if (timer > timeOutTime)
                {
                    timeoutfailed = true;
                    break;
                }

                timer += Time.deltaTime;
                yield return null;
            }

            if (timeoutfailed || !string.IsNullOrEmpty((www.error)))
            {
                if (errorAction != null)
                {
                    errorAction.Invoke();
                }
            }
            else
            {
                // Success here means only that there was no transport error. Callers inspect the
                // JSON fields themselves.
                if (resultAction != null)
                {
                    resultAction.Invoke(new JSONObject(www.text));
                }
            }
        }
    }
}
