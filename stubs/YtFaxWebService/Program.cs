// Stand-in for the online fax web service YtFaxWebService, which can't be had here: a console
// program that answers its SOAP call on this machine. Argument: the port (default 8730).
using System;
using System.Threading;

namespace YtFaxWebService
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8730;
            new FaxServer().Start(port);
            Console.WriteLine("YtFaxWebService stand-in at http://localhost:" + port + "/YtFaxWebService.asmx");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
