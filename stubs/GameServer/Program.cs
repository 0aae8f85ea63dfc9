// Stand-in of the game's login server and game server: one process, two loopback ports.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/GameServer [loginPort gamePort]; the defaults are the ports in
        /// Resources/Settings.txt.
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new StandInServer();
            if (args.Length >= 2)
                server.Start(int.Parse(args[0]), int.Parse(args[1]));
            else
                server.Start(StandInServer.Setting("LoginPort"), StandInServer.Setting("GamePort"));
            Console.WriteLine("login server on {0}, game server on {1}", server.LoginPort, server.GamePort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
