// The start's command line: where the game keeps its data, the boot host of the game server, and the sign-in identity.
using System;
using System.Collections.Generic;

namespace Start
{
    public class Options
    {
        public string dataPath;
        public string serverUrl;
        public string userId;
        public string userName;
        public string email;
        public readonly List<KeyValuePair<string, string>> friends = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Reads the arguments strictly as flag and value pairs and returns null on an unknown flag
        /// or on a flag left without a value, so ["--data", "d", "--user"] gives null. An empty
        /// array gives Options with every string null and no friends.
        /// </summary>
        public static Options Parse(string[] args)
        {
            var options = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                if (i + 1 >= args.Length)
                {
                    return null;
                }
                // The pre-increment takes the value and makes the loop skip it, so args[i - 1] is
                // the flag it belongs to.
                var value = args[++i];
                switch (args[i - 1])
                {
                    case "--data": options.dataPath = value; break;
                    case "--server": options.serverUrl = value; break;
                    case "--user": options.userId = value; break;
                    case "--name": options.userName = value; break;
                    case "--email": options.email = value; break;
                    case "--friend":
                        // Splits at the first colon only: "42:Ann:B" becomes id "42" and name
                        // "Ann:B", and "42" alone uses "42" for both.
                        var parts = value.Split(new[] { ':' }, 2);
                        options.friends.Add(new KeyValuePair<string, string>(parts[0], parts.Length > 1 ? parts[1] : parts[0]));
                        break;
                    default:
                        return null;
                }
            }
            return options;
        }
    }
}
