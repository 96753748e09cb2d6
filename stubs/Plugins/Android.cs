// Stand-ins for the Android plug-ins' small types: the native message box (printed instead of
// shown), activity results, and the push-notification and event types the code names.
using System;
using UnityEngine;

public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("AndroidMessage: " + title + ": " + message);
        return new AndroidMessage();
    }
}

public class AndroidActivityResult
{
    public AndroidActivityResult(string requestId, string codeString)
    {
        this.requestId = Convert.ToInt32(requestId);
        code = (AdroidActivityResultCodes)Convert.ToInt32(codeString);
    }

    public int requestId { get; private set; }

    public AdroidActivityResultCodes code { get; private set; }

    public bool IsSucceeded
    {
        get { return code == AdroidActivityResultCodes.RESULT_OK; }
    }
}

/// <summary>Types only: nothing in the game calls the push-notification plug-in.</summary>
public class OneSignal
{
    public enum LOG_LEVEL
    {
        NONE
    }

    public delegate void NotificationReceived(string message);
}

/// <summary>Type only: the event payload that CrossEventHandlers names.</summary>
public class CEvent
{
}
