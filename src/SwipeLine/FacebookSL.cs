/*
 * Wraps the Facebook SDK for initialization, login, logout and posting a score to the feed. Login
 * and logout changes are passed to the MenuHandler on the scene object named "Menu", which shows
 * or hides its share button. That object must exist with that component whenever a login succeeds
 * or a logout happens. Login and Logout do nothing until FB reports that it is initialized.
 */
namespace SwipeLine
{
    using UnityEngine;

    public class FacebookSL
    {
        /// <summary>
        /// Init facebook.
        /// </summary>
        public void InitFacebook()
        {
            FB.Init(OnInitSuccessful, OnUnityHidden);
        }

        /// <summary>
        /// Login.
        /// </summary>
        public void Login()
        {
            if (FB.IsInitialized)
            {
                FB.Login(string.Empty, OnLoginAttempted);
            }
        }

        /// <summary>
        /// Logout.
        /// </summary>
        public void Logout()
        {
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                FB.Logout();
                MenuHandler mainMenu = GameObject.Find("Menu").GetComponent<MenuHandler>();
                mainMenu.OnFacebookLoggedout();
            }
        }

        /// <summary>
        /// Share the score.
        /// </summary>
        /// <param name="_score">Score.</param>
        public void ShareScore(int _score)
        {
            // The link carries the logged-in user's id, or guest when nobody is logged in.
            string linkURL = "https://apps.facebook.com/swipeline/?challenge_brag=" + (FB.IsLoggedIn ? FB.UserId : "guest");
            string name = "SwipeLine";
            string caption = "Now available for free on Google Play!";
            string description = "I just scored " + _score.ToString() + " on SwipeLine. Can you beat my score?";
            string picURL = "http://i.imgur.com/iAGa5Jo.png";

            FB.Feed(string.Empty, linkURL, name, caption, description, picURL, string.Empty, string.Empty, string.Empty, string.Empty, null, LogCallback);
        }

        /// <summary>
        /// Runs after every login attempt; the share button is shown only if FB now reports a
        /// logged-in user.
        /// </summary>
        private void OnLoginAttempted(FBResult _result)
        {
            if (FB.IsLoggedIn)
            {
                MenuHandler mainMenu = GameObject.Find("Menu").GetComponent<MenuHandler>();
                mainMenu.OnFacebookLogin();
            }
        }

        private void LogCallback(FBResult response)
        {
        }

        private void OnInitSuccessful()
        {
            Debug.Log("Facebook has loaded");
        }

        private void OnUnityHidden(bool _isUnityShown)
        {
        }
    }
}
