/*
 * Process-wide registry of logged-in users, keyed by random non-zero integers that can be passed
 * between screens instead of the User object. Two dictionaries are kept in step, key to user and
 * username to key, so each username has at most one entry. GetUser is separate from the registry:
 * it calls the login service and returns the resulting user without storing it.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace DorroTec
{
    static class UserList
    {
        private static Dictionary<int, User> loggedinusers;
        private static Dictionary<string, int> loggedinusernames;

        static UserList()
        {
            loggedinusers = new Dictionary<int, User>();
            loggedinusernames = new Dictionary<string, int>();
        }

        public static User GetUser(string username, string password)
        {
            User user;
            // Only the out user is returned; the call's status is not checked here.
            ServiceCaller.LoginUser(username, password, out user);
            return user;
        }

        public static User GetLoggedInUser(int key)
        {
            // Unknown keys give null rather than throwing.
            return !loggedinusers.ContainsKey(key) ? null : loggedinusers[key];
        }

        public static int AddLoggedInUser(User u)
        {
            string user = u.Username;
            // Logging in again under the same username drops the old entry, so the old key stops
            // resolving.
            if (loggedinusernames.ContainsKey(user)) // user is already logged in
            {
                // delete
                loggedinusers.Remove(loggedinusernames[user]);
                loggedinusernames.Remove(user);
            }

            int key;
            // Random.Next yields values from 0 to int.MaxValue − 1; the loop redraws until the key
            // is non-zero and unused, so returned keys are always positive and unique.
            do
            {
                key = Util.random.Next();
            }
            while (key == 0 || loggedinusers.ContainsKey(key));

            loggedinusers.Add(key, u);
            loggedinusernames.Add(user, key);
            return key;
        }

        public static void RemoveLoggedInUser(int key)
        {
            // Both dictionaries are cleared for the key; an unknown key is ignored.
            if (loggedinusers.ContainsKey(key))
            {
                loggedinusernames.Remove(loggedinusers[key].Username);
                loggedinusers.Remove(key);
            }
        }
    }
}
