// The start: plays the Unity player's part for the scripts in src/. It builds the scene, answers the
// game's internet check on loopback, and runs one command a line from standard input, printing the
// state after each. Commands: wait SECONDS, tap, swipe up, swipe down, key up, key down, pause,
// restart, login, share, instructions on, instructions off, quit. --offline: nothing answers the check.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] _args)
        {
            Scene scene = new Scene(InternetCheckURL(!_args.Contains("--offline")));
            bool quit = false;
            Application.quitting += () => quit = true;
            Console.WriteLine(scene.State());

            for (string line; !quit && (line = Console.ReadLine()) != null;)
            {
                if (!scene.Command(line))
                {
                    Console.WriteLine($"unknown command: {line}");
                }

                Console.WriteLine(scene.State());
            }
        }

        /// <summary>
        /// A loopback address for the game's internet check: answered by a listener of this program
        /// while it runs, or, offline, a free port where nothing answers.
        /// </summary>
        public static string InternetCheckURL(bool _answered)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();

            if (_answered)
            {
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add(url);
                listener.Start();
                new Thread(() =>
                {
                    while (true)
                    {
                        listener.GetContext().Response.Close();
                    }
                }) { IsBackground = true }.Start();
            }

            return url;
        }
    }
}
