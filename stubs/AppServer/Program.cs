// Stand-in for the application server: hosts KFdResicService at net.tcp://{server}/{service}.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using KFdResicBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Opens the host and writes one line when it listens; each call is then written to log.
        /// </summary>
        public static ServiceHost Start(string server, string service, TextWriter log)
        {
            KFdResicService.Log = log;
            string address = "net.tcp://" + server + "/" + service;
            ServiceHost host = new ServiceHost(typeof(KFdResicService));
            host.AddServiceEndpoint(typeof(IKFdResicWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            log.WriteLine("Listening on " + address);
            return host;
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: AppServer.exe host:port service");
                Environment.Exit(2);
            }
            Start(args[0], args[1], TextWriter.Synchronized(Console.Out));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
