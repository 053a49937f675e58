using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using DORRATEC;
using System.Linq;

namespace DORRATEC
{
    /// <summary>
    /// All state is static and filled once by ReadAppLaunchArgs. The getters return null until a
    /// matching link has been parsed.
    /// </summary>
    public static class LaunchArgumentsHandler
    {
        // LAUNCH DETECTION:
        // (This uses the following variables:)
        // - appLaunchedViaUrl: whether the app was launched from a clicked url or exe
        // - args: launch arguments array

        // ARGUMENT DETECTION:
        // - argSpecId: id of specification
        // - argToken: token of user session
        // - argHubspotKey: key arg for email-verified registration
        // - argEmail: email arg for email-verified registration

        private static string[] args;
        
        // -- ids --
        private static string argSpecId;

        // -- auth --
        private static string argToken;

        // -- registration --
        private static string argHubspotKey;
        private static string argEmail;

        // -- project collab --
        private static string argCollabLoginEmail;
        private static string argCollabSignupEmail;
        private static string argCollabProjectId;
        private static string argCollabMasterId;

        // -- reset password --
        private static bool _isResettingPassword = false;
        public static bool isResettingPassword => _isResettingPassword;

        /// <summary>
        /// Null means there were arguments but none used the app protocol. Only true leads to any
        /// parsing.
        /// </summary>
        private static bool? appLaunchedViaUrl = null;

        private const string APP_LAUNCH_URL_PROTOCOL = "visualspecbuilder";
        
        // entry method
        public static void ReadAppLaunchArgs()
        {
            args = Environment.GetCommandLineArgs();

            DetermineLaunchMethod();

            ParseAppLaunchArgs();
        }

        // PLATFORM:

        private static void DetermineLaunchMethod()
        {
            // The first command-line argument is the executable path, so fewer than two means
            // nothing was passed.
            if (args.Length < 2)
            {
                appLaunchedViaUrl = false;
                return;
            }

            // iterate launch args
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];

                // The protocol prefix is matched case-insensitively here, but
                // ParseLaunchArgumentsStandalone looks for it case-sensitively. A link with
                // different casing is detected but then not parsed.
                if (arg.StartsWith(APP_LAUNCH_URL_PROTOCOL + "://", StringComparison.OrdinalIgnoreCase))
                {
                    // url validation occurs here
                    appLaunchedViaUrl = true;
                    return;
                }
            }

            appLaunchedViaUrl = null;
        }

        private static void ParseAppLaunchArgs()
        {
            if (appLaunchedViaUrl == true)
            {
                ParseLaunchArgumentsStandalone();
            }
        }

        // GETTERS:


        // -- id --

        public static string GetSpecIdArg(string defaultSpecId = null)
        {
            // An empty value counts as absent, so a link with specId= falls back to the caller's
            // default.
            if (string.IsNullOrEmpty(argSpecId))
            {
                return defaultSpecId;
            }

            return argSpecId;
        }

        // -- auth --

        public static string GetTokenArg()
        {
            return argToken;
        }

        // -- registration --

        public static string GetHubspotKeyArg()
        {
            return argHubspotKey;
        }

        public static string GetRegistrationEmailArg()
        {
            return argEmail;
        }

        // -- project collab --
        public static string GetCollabLoginEmailArg()
        {
            return argCollabLoginEmail;
        }
        public static string GetCollabProjectIdArg()
        {
            return argCollabProjectId;
        }
        public static string GetCollabSignupEmailArg()
        {
            return argCollabSignupEmail;
        }

        // -- reset password --
        // note that the hub key is accessed the same way

        // PARSING:

        private static void ParseUrlArgumentsWebGL()
        {
            if (args == null)
            {
                // no launch arguments declared
                return;
            }

            if (args.Length < 1)
            {
                // no launch arguments included
                return;
            }

            // there should be only one launch arg on the Web GL url
            Debug.Log("First launch argument is: " + args[0]);

            string url = string.Empty;

            foreach (var x in args)
            {
                // Third-party API implementations may change http:// to file://
                if (x.StartsWith("http", StringComparison.OrdinalIgnoreCase) || x.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    url = x;
                    break;
                }
            }

            if (string.IsNullOrEmpty(url))
            {
                // no url found
                Debug.Log("No url launch args found");
                return;
            }
            string[] urlParts = url.Split(new string[] { "://"}, StringSplitOptions.None);

            if (!urlParts[0].StartsWith("http", StringComparison.OrdinalIgnoreCase) && !urlParts[0].StartsWith("file", StringComparison.OrdinalIgnoreCase))
            {
                Debug.Log("webgl argument is not valid");
                return;
            }

            if (urlParts.Length < 2)
            {
                // no url body
                return;
            }

            string urlBody = urlParts[1];

            if (urlBody.IndexOf('?') == -1)
            {
                // there is no param info - not valid
                Debug.Log("Webgl url: " + urlBody + " is not valid");
                return;
            }

            CheckUrlBodyForAppArguments(urlBody);

        }

        private static void CheckUrlBodyForAppArguments(string urlBody)
        {
            // get the arg list from the url body by removing everything but the parameters
            string launchArgs = urlBody.Substring(urlBody.IndexOf('?') + 1);

            Debug.Log("URL arguments:\n" + launchArgs);

            // deal with registration arguments first

            // check for login pattern
            if (launchArgs.Contains("login"))
            {
                // associate with global properties

                if (launchArgs.Contains("signup"))
                {
                    CheckForMasterCollabSignupArgs(launchArgs);
                }
                else if (launchArgs.Contains("projectDetail"))
                {
                    CheckForProjectCollabLoginArgs(launchArgs);
                }
                else if (launchArgs.Contains("masterDetail"))
                {
                    CheckForMasterCollabLoginArgs(launchArgs);
                }
                else
                {
                    CheckForRegistrationArgs(launchArgs);
                }

                return;
            }

            // check for signup pattern
            if (launchArgs.Contains("signup"))
            {
                CheckForProjectCollabSignupArgs(launchArgs);
                return;
            }

            // check for reset pattern
            if (launchArgs.Contains("resetpassword"))
            {
                CheckForResetPasswordArgs(launchArgs);
                return;
            }

            // otherwise following the specified URL pattern

            if (launchArgs.IndexOf('&') != -1)
            {
                // With several pairs both spec id and token are looked for. A single pair is
                // checked only as a spec id, so a token on its own is ignored.
                string[] argPairs = launchArgs.Split('&');

                foreach (string argPair in argPairs)
                {
                    CheckForSpecIdArg(argPair);
                    CheckForTokenArg(argPair);
                }
            }
            else
            {
                CheckForSpecIdArg(launchArgs);
                // if no & then there should only be one arg pair
            }
        }

        private static void CheckForRegistrationArgs(string args)
        {
            string[] argsSplice = new string[] { "%2F" };
            // first split by & for the arguments
            string[] mainSplit = args.Split('&')[0].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            // The one-element separator array is reused by overwriting its entry before each
            // split.
            argsSplice[0] = "%40";
            string[] splitEmail = mainSplit[2].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            argHubspotKey = mainSplit[1];
            argEmail = splitEmail[0] + "@" + splitEmail[1];

            Debug.Log("Found registration key");
            Debug.Log(argEmail);
            _isResettingPassword = false;
        }

        /// <summary>
        /// Get the Email and Project ID Data from the CollabID
        /// </summary>
        /// <param name="args"></param>
        private static void CheckForProjectCollabLoginArgs(string args)
        {
            //each elt of the final array is like "Condition=email=..." or "ProjectID=123"
            string[] argsSplice = new string[] { "%2F" };

            //splice off the email and project ID elts separately 
            string[] arrayEmail = args.Split('&');
            // The second '&' part must hold at least three slash-separated fields, because the id
            // is taken from the third one.
            string[] arrayProjID = arrayEmail[1].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);
            string[] arrayCollabID = arrayEmail[0].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            //break up the email group until the real email is left 
            argsSplice[0] = "%40";
            string[] splitEmail = arrayCollabID[1].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);
            argsSplice[0] = "=";
            // The local part has the form name=value, and only what follows the first '=' is kept.
            splitEmail[0] = splitEmail[0].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries)[1];

            argCollabLoginEmail = splitEmail[0] + "@" + splitEmail[1];
            argCollabProjectId = arrayProjID[2];
            Debug.Log(argCollabProjectId);
        }

        private static void CheckForMasterCollabLoginArgs(string args)
        {
            //each elt of the final array is like "Condition=email=..." or "ProjectID=123"
            string[] argsSplice = new string[] { "%2F" };

            //splice off the email and project ID elts separately 
            string[] arrayEmail = args.Split('&');
            string[] arrayMasterID = arrayEmail[1].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);
            string[] arrayCollabID = arrayEmail[0].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            //break up the email group until the real email is left 
            argsSplice[0] = "%40";
            string[] splitEmail = arrayCollabID[1].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);
            argsSplice[0] = "=";
            splitEmail[0] = splitEmail[0].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries)[1];

            argCollabLoginEmail = splitEmail[0] + "@" + splitEmail[1];
            argCollabMasterId = arrayMasterID[2];
            Debug.Log(argCollabMasterId);
        }

        private static void CheckForProjectCollabSignupArgs(string args)
        {
            string[] argsSplice = new string[] { "%2F" };

            string[] arraySignUp = args.Split('&')[0].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            argsSplice[0] = "%40";
            string[] splitEmail = arraySignUp[1].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            argsSplice[0] = "=";
            splitEmail[0] = splitEmail[0].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries)[1];

            argCollabSignupEmail = splitEmail[0] + "@" + splitEmail[1];

            Debug.Log(argCollabSignupEmail);
        }
        private static void CheckForMasterCollabSignupArgs(string args)
        {
            string[] argsSplice = new string[] { "%2F" };

            string[] arraySignUp = args.Split('&')[0].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            argsSplice[0] = "%40";
            // The master signup email sits in the third slash field, whereas the project signup
            // email in the method above sits in the second.
            string[] splitEmail = arraySignUp[2].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            argsSplice[0] = "=";
            splitEmail[0] = splitEmail[0].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries)[1];

            argCollabSignupEmail = splitEmail[0] + "@" + splitEmail[1];

            Debug.Log(argCollabSignupEmail);
        }

        private static void CheckForResetPasswordArgs(string args)
        {
            string[] argsSplice = new string[] { "%2F" };
            // first split by the encoded slash for the arguments
            string[] mainSplit = args.Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            argsSplice[0] = "%40";
            string[] splitEmail = mainSplit[1].Split(argsSplice, StringSplitOptions.RemoveEmptyEntries);

            argHubspotKey = mainSplit[2];
            argEmail = splitEmail[0] + "@" + splitEmail[1];

            Debug.Log("Found reset password key");
            Debug.Log(argEmail);
            _isResettingPassword = true;
        }

        private static void CheckForSpecIdArg(string argPair)
        {
            string[] leftRightArgs = argPair.Split('=');

            // A value that itself contains '=' gives more than two parts and is skipped.
            if (leftRightArgs.Length != 2)
            {
                Debug.Log("<color=red> URL Arguments are not 2!</color>");
                return;
            }

            if (leftRightArgs[0].Equals("specId", StringComparison.OrdinalIgnoreCase))
            {
                argSpecId = leftRightArgs[1];
                Debug.Log("found arg specId with value: " + argSpecId);
            }
        }

        private static void CheckForTokenArg(string argPair)
        {
            string[] leftRightArgs = argPair.Split('=');

            if (leftRightArgs.Length != 2)
            {
                Debug.Log("<color=red> URL Arguments are not 2!</color>");
                return;
            }

            if (leftRightArgs[0].Equals("token", StringComparison.OrdinalIgnoreCase))
            {
                argToken = leftRightArgs[1];
                Debug.Log("found arg token");
            }
        }

        private static void ParseLaunchArgumentsStandalone()
        {
            if (args == null)
            {
                // no launch arguments declared
                return;
            }

            // This repeats the length check in DetermineLaunchMethod, so the method holds up if
            // called on its own.
            if (args.Length < 2)
            {
                // looking for one specific launch arg on exe file or shortcut
                // in the form of visualspecbuilder://load?specId=123
                return;
            }

            string url = string.Empty;

            foreach (var x in args)
            {
                if (x.StartsWith("visualspecbuilder://"))
                {
                    url = x;
                    break;
                }
            }

            if (string.IsNullOrEmpty(url))
            {
                // no url found
                Debug.Log("No url launch args found");
                return;
            }
            string[] urlParts = url.Split(new string[] { "://" }, StringSplitOptions.None);

            if (!urlParts[0].Equals(APP_LAUNCH_URL_PROTOCOL, StringComparison.OrdinalIgnoreCase))
            {
                Debug.Log("Second argument is not an app launch url");
                return;
            }

            if (urlParts.Length < 2)
            {
                // no url body
                return;
            }
            string urlBody = urlParts[1];

            
            // check for "load" as the host and validation of param parts
            string appLaunchRequest = "load";
            // The body must start with "load" and contain a query, so an app link with another
            // host is ignored.
            if (!urlBody.StartsWith(appLaunchRequest, StringComparison.OrdinalIgnoreCase) || ( urlBody.IndexOf('?') == -1 ))
            {
                // not a load request
                Debug.Log("Launch url is not valid");
                return;
            }

            CheckUrlBodyForAppArguments(urlBody);

        }

    }
}
