// Stand-in for the Facebook SDK for Unity (FB, FBResult and the callback delegates): no sign-in
// service is reached. Init completes at once, Login logs this machine's user in, and Feed prints the
// story it would post.
using System;
using System.Collections.Generic;

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool _isUnityShown);

public delegate void FacebookDelegate(FBResult _result);

public class FBResult
{
}

public static class FB
{
    public static bool IsInitialized { get; internal set; }

    public static bool IsLoggedIn { get; internal set; }

    public static string UserId => IsLoggedIn ? Environment.UserName : "";

    public static void Init(InitDelegate _onInitComplete, HideUnityDelegate _onHideUnity)
    {
        IsInitialized = true;
        _onInitComplete();
    }

    public static void Login(string _scope, FacebookDelegate _callback)
    {
        IsLoggedIn = true;
        _callback(new FBResult());
    }

    public static void Logout() => IsLoggedIn = false;

    public static void Feed(string _toId, string _link, string _linkName, string _linkCaption, string _linkDescription,
        string _picture, string _mediaSource, string _actionName, string _actionLink, string _reference,
        Dictionary<string, string[]> _properties, FacebookDelegate _callback)
    {
        Console.WriteLine($"Feed story: {_linkName}, {_linkCaption} {_linkDescription} ({_link})");
        _callback(new FBResult());
    }
}
