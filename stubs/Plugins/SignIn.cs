// Stand-ins for the Facebook and Twitter sign-in plug-ins. They sign in the one profile that
// PUZZLE_SOCIAL_PROFILE names as "id,first name,last name", with a blank avatar; without it the
// sign-in fails. Each step answers at once.
using System;
using UnityEngine;

public class SocialProfile
{
    public string Id;
    public string FirstName;
    public string LastName;

    /// <summary>The profile of the setting, or null.</summary>
    public static SocialProfile FromSetting()
    {
        var parts = (Environment.GetEnvironmentVariable("PUZZLE_SOCIAL_PROFILE") ?? string.Empty).Split(',');
        return parts.Length < 3 ? null : new SocialProfile { Id = parts[0].Trim(), FirstName = parts[1].Trim(), LastName = parts[2].Trim() };
    }
}

public class FBResult
{
    public FBResult(string error)
    {
        Error = error;
    }

    public string Error { get; private set; }
}

public class FacebookUserInfo
{
    public string id;
    public string first_name;
    public string last_name;
    public Action<FacebookUserInfo> OnProfileImageLoaded;

    public void LoadProfileImage(FacebookProfileImageSize size)
    {
        if (OnProfileImageLoaded != null)
        {
            OnProfileImageLoaded(this);
        }
    }

    /// <summary>A blank square picture.</summary>
    public Texture2D GetProfileImage(FacebookProfileImageSize size)
    {
        // The size is ignored and a new blank 50x50 texture is returned; the plug-in returns the
        // avatar it loaded.
        return new Texture2D(50, 50);
    }
}

public class SPFacebook : MonoBehaviour
{
    private static SPFacebook _instance;

    public Action OnInitCompleteAction;
    public Action<FBResult> OnAuthCompleteAction;
    public Action<FBResult> OnUserDataRequestCompleteAction;

    public static SPFacebook instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("SPFacebook");
                DontDestroyOnLoad(gameObject);
                _instance = gameObject.AddComponent<SPFacebook>();
            }
            return _instance;
        }
    }

    public bool IsInited { get; private set; }

    public bool IsLoggedIn { get; private set; }

    public FacebookUserInfo userInfo { get; private set; }

    public void Init()
    {
        IsInited = true;
        if (OnInitCompleteAction != null)
        {
            OnInitCompleteAction();
        }
    }

    public void Login()
    {
        var profile = SocialProfile.FromSetting();
        IsLoggedIn = profile != null;
        if (IsLoggedIn)
        {
            userInfo = new FacebookUserInfo { id = profile.Id, first_name = profile.FirstName, last_name = profile.LastName };
        }
        Debug.Log("Facebook: " + (IsLoggedIn ? "signed in " + profile.FirstName : "sign-in failed"));
        if (OnAuthCompleteAction != null)
        {
            OnAuthCompleteAction(new FBResult(IsLoggedIn ? null : "No profile to sign in with."));
        }
    }

    public void LoadUserData()
    {
        if (OnUserDataRequestCompleteAction != null)
        {
            OnUserDataRequestCompleteAction(new FBResult(IsLoggedIn ? null : "Not signed in."));
        }
    }
}

public class TWResult
{
    public TWResult(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }

    public bool IsSucceeded { get; private set; }
}

public class TwitterUserInfo
{
    public string id;

    /// <summary>The user's display name.</summary>
    public string name;
}

/// <summary>A behaviour of which one instance lives on its own object, kept across scenes.</summary>
public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(gameObject);
                _instance = gameObject.AddComponent<T>();
            }
            return _instance;
        }
    }
}

public class AndroidTwitterManager : SA_Singleton<AndroidTwitterManager>
{
    public Action<TWResult> OnAuthCompleteAction;
    public Action<TWResult> OnUserDataRequestCompleteAction;

    public bool IsInited { get; private set; }

    public bool IsAuthed { get; private set; }

    public TwitterUserInfo userInfo { get; private set; }

    public void Init()
    {
        IsInited = true;
    }

    public void AuthenticateUser()
    {
        var profile = SocialProfile.FromSetting();
        IsAuthed = profile != null;
        if (IsAuthed)
        {
            userInfo = new TwitterUserInfo { id = profile.Id, name = profile.FirstName + " " + profile.LastName };
        }
        Debug.Log("Twitter: " + (IsAuthed ? "signed in " + userInfo.name : "sign-in failed"));
        if (OnAuthCompleteAction != null)
        {
            OnAuthCompleteAction(new TWResult(IsAuthed));
        }
    }

    public void LoadUserData()
    {
        if (OnUserDataRequestCompleteAction != null)
        {
            OnUserDataRequestCompleteAction(new TWResult(IsAuthed));
        }
    }
}
