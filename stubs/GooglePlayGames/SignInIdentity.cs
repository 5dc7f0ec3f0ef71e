// Stand-in part of Google Play Games (sign-in): the account the stand-in signs in, set by the start from its command line.
using System.Collections.Generic;

namespace GooglePlayGames
{
    /// <summary>
    /// The Google account on this "device". With no id, sign-in fails. Friends are (id, name) pairs.
    /// </summary>
    public static class SignInIdentity
    {
        public static string id;
        public static string name;
        public static string email;
        public static List<KeyValuePair<string, string>> friends = new List<KeyValuePair<string, string>>();
    }
}
