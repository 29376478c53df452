// Stand-in for the game's HTTP server (not rebuilt): a plain HTTP server on 127.0.0.1, an ephemeral port, that the
// client reaches as its HTTP proxy (so it gets the absolute URL and answers from the path alone). Each POST under
// /game/ gets a JSON reply: status 200 and server_time now, then the request's own fields for echo/, else the fields
// of <RepliesFolder>/<api>.json where that file exists ("touch/do" and "ticket/do/" read touch_do.json and
// ticket_do.json); a reply file may carry another status (and an "http_status" that the reply is sent with), and one
// that is not JSON is served as it is. A GET is answered with the file of that path under FilesFolder (the asset
// bundles a game/init/ reply's resource_path points at), else 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace StandInGameServer
{
	public sealed class GameServer : IDisposable
	{
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

		/// Where replies/<api>.json are read, on every request.
		public string RepliesFolder = Path.Combine(AppContext.BaseDirectory, "replies");

		/// Where GET requests are answered from (path under the folder = path of the URL).
		public string FilesFolder;

		/// Called with the API name ("touch/do") before each POST under /game/ is answered.
		public Action<string> BeforeReply;

		/// "POST /game/touch/do", "GET /bundles/AndroidIndex.txt", … in the order received.
		public readonly List<string> Requests = new List<string>();

		public GameServer(string filesFolder)
		{
			FilesFolder = filesFolder;
			listener.Start();
			new Thread(Accept) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		/// The value for http_proxy.
		public string ProxyUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		public void Dispose() { listener.Stop(); }

		void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
			catch (InvalidOperationException) { } // stopped
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					string requestLine = ReadLine(stream);
					if (string.IsNullOrEmpty(requestLine)) return;
					int length = 0;
					string header;
					while ((header = ReadLine(stream)).Length > 0)
						if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(header.Substring(15).Trim());
					byte[] body = new byte[length];
					for (int read = 0; read < length;) read += Math.Max(1, stream.Read(body, read, length - read));
					string[] parts = requestLine.Split(' ');
					string method = parts[0], path = parts.Length > 1 ? parts[1] : "/";
					if (Uri.TryCreate(path, UriKind.Absolute, out Uri uri)) path = uri.AbsolutePath;
					lock (Requests) Requests.Add(method + " " + path);
					if (method == "POST" && path.StartsWith("/game/"))
					{
						string api = path.Substring("/game/".Length);
						BeforeReply?.Invoke(api);
						string reply = Reply(api, body, out int httpStatus);
						Write(stream, httpStatus, "application/json", Encoding.UTF8.GetBytes(reply));
					}
					else
					{
						string file = Path.Combine(FilesFolder ?? "", Uri.UnescapeDataString(path).TrimStart('/'));
						if (method == "GET" && FilesFolder != null && File.Exists(file)) Write(stream, 200, "application/octet-stream", File.ReadAllBytes(file));
						else Write(stream, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
					}
				}
				catch (IOException) { }
			}
		}

		string Reply(string api, byte[] body, out int httpStatus)
		{
			httpStatus = 200;
			var reply = new JsonObject { ["status"] = 200, ["message"] = "", ["server_time"] = DateTime.Now.ToString("yyyyMMddHHmmss") };
			JsonNode fields = null;
			if (api.Trim('/') == "echo") fields = JsonNode.Parse(body.Length > 0 ? Encoding.UTF8.GetString(body) : "{}");
			else
			{
				string file = Path.Combine(RepliesFolder, api.Trim('/').Replace('/', '_') + ".json");
				if (File.Exists(file))
				{
					// A file that is not JSON is served as it is (the client's InvalidFormat path).
					string text = File.ReadAllText(file);
					try { fields = JsonNode.Parse(text); }
					catch (System.Text.Json.JsonException) { return text; }
				}
			}
			if (fields is JsonObject o)
				foreach (KeyValuePair<string, JsonNode> kv in o) reply[kv.Key] = kv.Value?.DeepClone();
			if (reply["http_status"] is JsonNode http) httpStatus = (int)http;
			return reply.ToJsonString();
		}

		static string ReadLine(Stream s)
		{
			var sb = new StringBuilder();
			int b;
			while ((b = s.ReadByte()) >= 0 && b != '\n') if (b != '\r') sb.Append((char)b);
			return sb.ToString();
		}

		static void Write(Stream s, int status, string type, byte[] body)
		{
			string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Error") + "\r\nContent-Type: " + type
				+ "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
			byte[] h = Encoding.ASCII.GetBytes(head);
			s.Write(h, 0, h.Length);
			s.Write(body, 0, body.Length);
		}
	}
}
