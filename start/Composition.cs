// The scenes and prefabs of the game, composed in code as the Unity scene files would hold them.
using System.IO;
using GooglePlayGames;
using UnityEngine;

namespace Start
{
    public static class Composition
    {
        public const string bootScene = "Boot";

        public static void Setup(Options options)
        {
            EngineHost.SetPersistentDataPath(options.dataPath ?? Path.Combine(Path.GetTempPath(), "fitness-club"));
            SignInIdentity.id = options.userId;
            SignInIdentity.name = options.userName ?? options.userId;
            SignInIdentity.email = options.email;
            SignInIdentity.friends = options.friends;
        }
    }
}
