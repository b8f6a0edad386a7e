// Starts the stand-in for the JALMERA API server (see Server.cs).
using System;
using System.IO;
using System.Threading;

namespace JalmeraServer
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the address to listen on, then the data folder.
        /// </summary>
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            var dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            using (var server = new Server(prefix, dataFolder))
            {
                server.Start();
                Console.WriteLine("JALMERA stand-in server listening on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
