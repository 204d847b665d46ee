// Stand-in for the game's server: answers the game client's batched requests (POST /api, {"r":[...]}) on 127.0.0.1.
// Usage: GameServer [--port N] [--state DIR] [--data DIR]. --port 0 picks a free port; --state holds the accounts
// and the network-id map (JSON files, written at each change); --data holds StaticData/, AdPriority.json and
// Sales.json (default: this project's folder). Prints "listening on 127.0.0.1:<port>", then "<sessionid> <classname>"
// per request.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	public static class Program
	{
		private static readonly object s_Lock = new object();
		private static Api s_Api;

		public static int Main(string[] args)
		{
			int port = 5080;
			string stateDir = "server-state";
			string dataDir = DefaultDataDir();

			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
				case "--port":
					if (value == null || !int.TryParse(value, out port) || port < 0 || port > 65535)
					{
						return Usage("--port needs a number from 0 to 65535");
					}
					i++;
					break;
				case "--state":
					if (value == null)
					{
						return Usage("--state needs a folder");
					}
					stateDir = value;
					i++;
					break;
				case "--data":
					if (value == null)
					{
						return Usage("--data needs a folder");
					}
					dataDir = value;
					i++;
					break;
				default:
					return Usage("unknown argument " + args[i]);
				}
			}

			s_Api = new Api(new State(stateDir), dataDir);

			HttpListener listener;
			try
			{
				listener = Listen(ref port);
			}
			catch (HttpListenerException e)
			{
				Console.Error.WriteLine("cannot listen on 127.0.0.1:" + port + ": " + e.Message);
				return 1;
			}
			Console.WriteLine("listening on 127.0.0.1:" + port);

			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				Task.Run(() => Handle(context));
			}
		}

		private static int Usage(string problem)
		{
			Console.Error.WriteLine(problem);
			Console.Error.WriteLine("usage: GameServer [--port N] [--state DIR] [--data DIR]");
			return 2;
		}

		private static string DefaultDataDir()
		{
			foreach (AssemblyMetadataAttribute attribute in typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
			{
				if (attribute.Key == "DataDir")
				{
					return attribute.Value;
				}
			}
			return AppContext.BaseDirectory;
		}

		/// <summary>
		/// HttpListener can't take port 0, so a free port is found with a socket first (retried if taken meanwhile).
		/// </summary>
		private static HttpListener Listen(ref int port)
		{
			for (int attempt = 0; ; attempt++)
			{
				int tryPort = port;
				if (port == 0)
				{
					TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					tryPort = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
				}

				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + tryPort + "/");
				try
				{
					listener.Start();
					port = tryPort;
					return listener;
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (port != 0 || attempt >= 10)
					{
						throw;
					}
				}
			}
		}

		private static void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			try
			{
				if (request.Url.AbsolutePath != "/api")
				{
					Reply(context, 404, "text/plain", "No such path: " + request.Url.AbsolutePath);
					return;
				}
				if (request.HttpMethod != "POST")
				{
					Reply(context, 405, "text/plain", "/api takes POST");
					return;
				}

				string body;
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}

				JsonArray batch;
				try
				{
					batch = JsonNode.Parse(body)?["r"] as JsonArray;
				}
				catch (Exception e) when (e is JsonException || e is InvalidOperationException)
				{
					Reply(context, 400, "text/plain", "Body is not JSON: " + e.Message);
					return;
				}
				if (batch == null)
				{
					Reply(context, 400, "text/plain", "Body must be an object with an array \"r\"");
					return;
				}

				string sessionId = request.Headers["sessionid"];
				JsonArray answers = new JsonArray();
				lock (s_Lock)
				{
					foreach (JsonNode item in batch)
					{
						JsonObject req = item as JsonObject;
						Console.WriteLine((string.IsNullOrEmpty(sessionId) ? "-" : sessionId) + " " + (Api.Text(req, "$classname") ?? "?"));
						answers.Add(s_Api.Answer(req, sessionId));
					}
				}

				Reply(context, 200, "application/json; charset=utf-8", new JsonObject { ["r"] = answers }.ToJsonString(Api.JsonOptions));
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("error: " + e);
				try
				{
					Reply(context, 500, "text/plain", e.Message);
				}
				catch (Exception)
				{
					// The client has gone; nothing to answer.
				}
			}
		}

		private static void Reply(HttpListenerContext context, int status, string contentType, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
