// The stand-in for the maker's servers (remote settings, account and subtitle API, usage log, and
// the routes later handler files add). Usage: mono StandInService.exe [port] [state folder];
// defaults 8911 and the data folder beside this project. Run the program with
// http_proxy=http://127.0.0.1:<port>.
using System;
using System.IO;
using System.Reflection;

namespace StandInService
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8911;
            string dir = args.Length > 1 ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "data");
            Store store = new Store(dir);
            HttpServer server = new HttpServer();
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (type.IsAbstract || !typeof(Handler).IsAssignableFrom(type)) continue;
                Handler handler = (Handler)Activator.CreateInstance(type);
                handler.Store = store;
                foreach (string url in handler.Urls) server.Add(url, handler);
            }
            Console.WriteLine("stand-in service on 127.0.0.1:{0}, state in {1}", port, store.Dir);
            server.Run(port);
        }
    }
}
