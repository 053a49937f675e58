/*
 * Holds one shared login session that caches an access token fetched through AuthRequest with the
 * stored username and password. Session creates the instance on first use, while GetInstance
 * returns a fresh, empty one on each call.
 */
using System;
using TaltaTia.Remote;

public class DORRATECRemoteSession
{
    private static DORRATECRemoteSession session;

    private string accessToken;

    private DateTime lastAccessTokenTime;

    private string password;

    private string username;

    public static DORRATECRemoteSession Session
    {
        get
        {
            if (session == null)
                session = GetInstance();

            return session;
        }
    }

    public bool HasAuthToken
    {
        get
        {
            if (string.IsNullOrEmpty(accessToken))
                return false;

            // A token counts as valid for under 60 minutes after it was fetched: at 59.9 minutes
            // it is reused, and at 60 it is fetched again.
            return (DateTime.Now - lastAccessTokenTime).TotalMinutes < 60;
        }
    }

    public static DORRATECRemoteSession GetInstance()
    {
        return new DORRATECRemoteSession();
    }

    public string GetToken(string uri, bool force = false)
    {
        if (HasAuthToken && !force)
            return accessToken;

        var _authRequest = new AuthRequest();
        var token = _authRequest.GetToken(uri, username, password);
        // An empty reply keeps the previous token, which may be expired or null.
        if (!string.IsNullOrEmpty(token))
        {
            accessToken = token;
            lastAccessTokenTime = DateTime.Now;
        }
        return accessToken;
    }

    public void SetPassword(string password)
    {
        this.password = password;
    }

    public void SetUsername(string username)
    {
        this.username = username;
    }
}
