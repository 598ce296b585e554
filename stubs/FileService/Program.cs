// Stand-in for the cloud file service, which the local emulator (Azurite) does not serve: a
// small HTTP server on 127.0.0.1 that answers the requests the WindowsAzure.Storage file client
// makes for the calls this program makes (shares with quota, metadata, stats and ACL;
// directories; files written in ranges and read back, with metadata, properties and copy;
// listings; deletes). It keeps what it is given in memory, checks no signatures and always sends
// Content-Length.
//   dotnet stubs/FileService/bin/Release/net10.0/FileService.dll [port]   (port 10004 by default)
// An account then reaches it with FileEndpoint=http://127.0.0.1:10004/devstoreaccount1 in its
// connection string.
using System;
using System.Net;

namespace FileService
{
    class Program
    {
        static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 10004;
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"File service listening on http://127.0.0.1:{port}");

            var service = new FileServiceHandler();
            while (true)
            {
                var context = listener.GetContext();
                System.Threading.ThreadPool.QueueUserWorkItem(_ => service.Handle(context));
            }
        }
    }
}
