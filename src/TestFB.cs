/*
 * Tests Facebook login. On start it initializes the SDK, or only activates the app if the SDK is
 * already initialized. LoginFB asks for read permissions and then requests the user's first name
 * from the Graph API. Every step goes through Log, which prints to the console and appends a line
 * to txtLog, so txtLog must be assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;
using UnityEngine.UI;

public class TestFB : MonoBehaviour
{
    public Text txtLog;

    // Use this for initialization
    void Start ()
    {
        if (!FB.IsInitialized)
        {
            Log("Initing FB...");
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            Log("Activating FB...");
            FB.ActivateApp();
        }
    }

    private void OnHideUnity(bool isUnityShown)
    {
    }

    private void InitCallback()
    {
        // The callback can run even when initialization failed, so the state is checked again
        // before activating.
        if (FB.IsInitialized)
        {
            Log("Facebook inited");
            Log("Activating FB after Init...");
            FB.ActivateApp();
        }
        else
        {
            Log("Failed to Initialize the Facebook SDK");
        }
    }

    // Update is called once per frame
    void Update ()
    {
	}
    
    public void LoginFB()
    {
        Log("LOGIN FACEBOOK");
        if (!FB.IsLoggedIn)
        {
            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, result => 
            {

                // Login state, not the result object, decides the branch, so a cancel and an error
                // both log as cancelled.
                if (FB.IsLoggedIn)
                {
                    // AccessToken class will have session details
                    var aToken = AccessToken.CurrentAccessToken;
                    // Print current access token's User ID
                    Log("FACEBOOK USER ID: " + aToken.UserId);
                    // Print current access token's granted permissions
                    foreach (string perm in aToken.Permissions)
                    {
                        Log("Facebook permissions: " + perm);
                    }

                    // Only the first_name field is requested, and LoginCallback2 reads it back by
                    // that key.
                    FB.API("/me?fields=first_name", HttpMethod.GET, LoginCallback2);
                }
                else
                {
                    Log("User cancelled login Facebook.");
                }
            });
        }
        else
        {
            Log("FB already logged in.");
        }
    }

    void LoginCallback2(IGraphResult result)
    {
        if (result.Error != null)
        {
            Log("Error Response:\n" + result.Error);
            return;
        }

        if (!FB.IsLoggedIn)
        {
            Log("Login cancelled by Player");
            return;
        }

        // MiniJSON parses the raw response into a dictionary keyed by field name.
        var dict = Json.Deserialize(result.RawResult) as IDictionary;
        var username = dict["first_name"].ToString();
        Log("Your name is: " + username);
    }

    public void Log(string str)
    {
        Debug.Log(str);
        txtLog.text += str + "\n";
    }
}
