// Stand-in of the internet time server that the daily reward asks (GET /utc/now): a tiny HTTP
// server on 127.0.0.1 that answers with the current UTC time. Reached through http_proxy.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class Program
{
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8099;
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("time server on 127.0.0.1:" + port);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			Task.Run(() => serve(client));
		}
	}

	static void serve(TcpClient client)
	{
		using (client)
		{
			var stream = client.GetStream();
			var reader = new StreamReader(stream, Encoding.ASCII);
			string request = reader.ReadLine() ?? "";
			string line;
			while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }

			// "GET /utc/now HTTP/1.1" or, through a proxy, "GET http://host/utc/now HTTP/1.1"
			string[] parts = request.Split(' ');
			string path = parts.Length > 1 ? parts[1] : "";
			if (path.StartsWith("http://")) path = path.Substring(path.IndexOf('/', 7) < 0 ? path.Length : path.IndexOf('/', 7));
			bool found = parts[0] == "GET" && path.TrimEnd('/') == "/utc/now";

			string body = found ? DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss") + "+00:00" : "not found";
			string head = string.Format("HTTP/1.1 {0}\r\nContent-Type: text/plain\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
				found ? "200 OK" : "404 Not Found", Encoding.ASCII.GetByteCount(body));
			byte[] reply = Encoding.ASCII.GetBytes(head + body);
			stream.Write(reply, 0, reply.Length);
		}
	}
}
