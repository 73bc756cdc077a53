// The stand-in acquisition server (stubs/Server): a console program that plays the hardware box
// for the library's clients. It is not the product's server.
using System;
using System.Globalization;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 8734;
            var server = new StandInServer(port);
            server.Start();
            foreach (var address in server.Addresses)
            {
                Console.WriteLine(address);
            }

            Console.WriteLine("Stand-in server running; Ctrl+C stops it.");
            var stopping = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopping.Set();
            };
            stopping.Wait();

            // The sessions hear that the server goes before it does.
            foreach (var node in server.Nodes)
            {
                node.DisconnectSessions();
            }
        }
    }
}
