// Stands in for IIS: serves each *.svc file of a site folder with a ServiceHost, as IIS would.
// Usage: SvcHost <site folder> <base address>
using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;

namespace SvcHost
{
    class Program
    {
        static void Main(string[] args)
        {
            Assembly asm = Assembly.LoadFrom(Path.Combine(args[0], "bin", "ChatServiceLibrary.dll"));
            foreach (string strSvc in Directory.GetFiles(args[0], "*.svc"))
            {
                string strService = Regex.Match(File.ReadAllText(strSvc), " Service=\"([^\"]+)\"").Groups[1].Value;
                // Unlike IIS, only ChatServiceLibrary.dll is searched for the type.
                ServiceHost host = new ServiceHost(asm.GetType(strService, true), new Uri(new Uri(args[1]), Path.GetFileName(strSvc)));
                host.Open();
                Console.WriteLine(host.BaseAddresses[0]);
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
