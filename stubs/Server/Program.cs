// Stand-in servers' program: the game's web service and the Photon room server, on loopback.
// Usage: Server [WEBPORT] [PHOTONPORT] (defaults 8080 and 5055; 0 picks a free port). Runs until killed.
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		int webPort = args.Length > 0 ? int.Parse(args[0]) : 8080;
		int photonPort = args.Length > 1 ? int.Parse(args[1]) : 5055;
		var web = WebService.Start(webPort);
		Console.WriteLine("web on 127.0.0.1:" + web.Port);
		var photon = PhotonRoomServer.Start(photonPort);
		Console.WriteLine("photon on 127.0.0.1:" + photon.Port);
		Thread.Sleep(Timeout.Infinite);
	}
}
