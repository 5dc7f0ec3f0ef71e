// Stand-in for the game's server (the game's back end), for running the game and its tests off-device.
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Runs the server stand-in until Ctrl+C:
    /// GameServer --port PORT --data FOLDER [--client-version N] [--maintenance]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string dataFolder = null;
            int clientVersion = 1;
            bool maintenance = false;

            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                        break;
                    case "--data":
                        dataFolder = args[++i];
                        break;
                    case "--client-version":
                        clientVersion = int.Parse(args[++i], CultureInfo.InvariantCulture);
                        break;
                    case "--maintenance":
                        maintenance = true;
                        break;
                    default:
                        return Usage("unknown option '" + args[i] + "'");
                }
            }
            if (port <= 0 || port > 65535)
                return Usage("--port is missing or out of range");
            if (string.IsNullOrEmpty(dataFolder))
                return Usage("--data is missing");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            using (var server = new Server(port, dataFolder, clientVersion, maintenance))
            {
                server.Start();
                Console.WriteLine("Game server listening on {0} (data in '{1}', client version {2}{3}). Ctrl+C stops it.",
                    server.baseUrl, server.dataFolder, clientVersion, maintenance ? ", maintenance" : string.Empty);
                stop.Wait();
            }
            return 0;
        }

        static int Usage(string problem)
        {
            Console.Error.WriteLine("GameServer: " + problem);
            Console.Error.WriteLine("usage: GameServer --port PORT --data FOLDER [--client-version N] [--maintenance]");
            return 2;
        }
    }
}
