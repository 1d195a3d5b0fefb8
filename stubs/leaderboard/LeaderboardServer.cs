// Stand-in of the game's leaderboard server (the stats.php that GameLeaderboard calls), on this
// machine only: it listens on 127.0.0.1, takes requests sent to it directly or through it as an
// HTTP proxy (the game's absolute URL), records each score for its app and map in memory, and
// answers with their board, best score first, ten at most.
//   dotnet run --project stubs/leaderboard -- PORT
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public static class LeaderboardServer {
	static List<NameValueCollection> scores = new List<NameValueCollection>();

	public static void Main(string[] args) {
		Start(int.Parse(args[0]));
		Console.WriteLine("leaderboard stand-in listening on 127.0.0.1:" + args[0]);
		Thread.Sleep(Timeout.Infinite);
	}

	// Port 0 takes a free port; the listener tells which.
	public static TcpListener Start(int port) {
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Task.Run(() => {
			while (true) {
				using (TcpClient client = listener.AcceptTcpClient()) Answer(client.GetStream());
			}
		});
		return listener;
	}

	static void Answer(NetworkStream stream) {
		StreamReader reader = new StreamReader(stream);
		string target = reader.ReadLine().Split(' ')[1];
		while (reader.ReadLine() is string header && header != "") { }
		byte[] body = Encoding.UTF8.GetBytes(Board(HttpUtility.ParseQueryString(new Uri(new Uri("http://localhost"), target).Query)));
		stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
		stream.Write(body);
	}

	static string Board(NameValueCollection score) {
		scores.Add(score);
		long points;
		IEnumerable<NameValueCollection> best = scores.Where(s => s["app"] == score["app"] && s["map"] == score["map"])
			.OrderByDescending(s => long.TryParse(s["score"], out points) ? points : 0).Take(10);
		string xml = "<xml>";
		int order = 0;
		foreach (NameValueCollection s in best) {
			xml += "<user><order>" + ++order + "</order><nick>" + SecurityElement.Escape(s["nick"]) + "</nick><score>" + SecurityElement.Escape(s["score"])
				+ "</score><my>" + (s["uid"] == score["uid"] ? 1 : 0) + "</my><cn>none</cn></user>";
		}
		return xml + "</xml>";
	}
}
