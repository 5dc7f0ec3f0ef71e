using UnityEngine;

namespace Core.SocialAPI
{
    /// <summary>
    /// A user of a social network: the user ID there, the display name, the e-mail address (empty
    /// when not known) and the avatar picture when the network has one at hand.
    /// </summary>
    public class UserData
    {
        public string id { get; private set; }
        public string name { get; private set; }
        public string email { get; private set; }
        public Texture2D image { get; private set; }

        public UserData(string id, string name, string email)
            : this(id, name, email, null)
        {
        }

        public UserData(string id, string name, string email, Texture2D image)
        {
            this.id = id;
            this.name = name;
            this.email = email;
            this.image = image;
        }
    }
}
