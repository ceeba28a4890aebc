// Stands in for the game's web server: user02.php and Server.php on game-server.example, upload.php
// on mapserver.example, answered by a local HttpListener on 127.0.0.1 with what csWeb, Manager,
// Stage and Navigation read. Settings: Start(dir, port, version), or the environment variables
// GAMESERVER_DIR (log and uploads; default a temp folder), GAMESERVER_PORT (default a free port) and
// GAMESERVER_VERSION (default 2, the game's own, so no update notice). Start points WWW.HostMap at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public class GameServer
{
	public readonly string BaseUrl, Dir;
	public readonly int Version;
	public readonly List<string> Log = new List<string>();   // weblog, Log_Death, Log_Clear lines; also appended to Dir/server.log
	readonly Dictionary<string, string> relay = new Dictionary<string, string>();
	readonly HttpListener listener = new HttpListener();

	GameServer(string dir, int port, int version)
	{
		Dir = dir; Version = version;
		Directory.CreateDirectory(Path.Combine(dir, "upload"));
		BaseUrl = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(BaseUrl);
		listener.Start();
		Task.Run(Serve);
	}

	public static GameServer Start(string dir = null, int port = 0, int version = 0)
	{
		dir = dir ?? Environment.GetEnvironmentVariable("GAMESERVER_DIR") ?? Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N"));
		if (port == 0 && !int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_PORT"), out port))
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
		}
		if (version == 0 && !int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_VERSION"), out version)) version = 2;
		var s = new GameServer(dir, port, version);
		lock (UnityEngine.WWW.HostMap)
			UnityEngine.WWW.HostMap["game-server.example"] = UnityEngine.WWW.HostMap["mapserver.example"] = "127.0.0.1:" + port;
		return s;
	}

	public void Stop() { listener.Close(); }

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext c;
			try { c = await listener.GetContextAsync(); } catch { return; }
			string answer = null;
			try { answer = Answer(c.Request); } catch (Exception e) { Console.Error.WriteLine("GameServer: " + e.Message); }
			c.Response.StatusCode = answer == null ? 404 : 200;
			byte[] b = Encoding.UTF8.GetBytes(answer ?? "");
			c.Response.ContentLength64 = b.Length;   // one write, not chunked: no delayed-ACK wait per request
			c.Response.OutputStream.Write(b, 0, b.Length);
			c.Response.Close();
		}
	}

	string Answer(HttpListenerRequest req)
	{
		var form = new Dictionary<string, string>();
		var files = new Dictionary<string, KeyValuePair<string, byte[]>>();
		ReadForm(req, form, files);
		string sel;
		form.TryGetValue("select", out sel);
		switch (Path.GetFileName(req.Url.AbsolutePath) + "/" + sel)
		{
			case "user02.php/Version": return Version.ToString();
			case "user02.php/GetTime": return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			case "user02.php/Signature": return "0";   // purchase verification refuses: csWeb.IE_Receipt grants only on "1"
			case "user02.php/weblog":
			case "user02.php/Log_Death":
			case "user02.php/Log_Clear":
				var line = new StringBuilder(DateTime.Now.ToString("s"));
				foreach (var f in form) line.Append(' ').Append(f.Key).Append('=').Append(f.Value);
				lock (Log) Log.Add(line.ToString());
				File.AppendAllText(Path.Combine(Dir, "server.log"), line + "\n");
				return "ok";
			case "Server.php/Create_Data": relay[form["id"] + "/" + form["num"]] = form["data"]; return "ok";
			case "Server.php/Get_Data": string d; return relay.TryGetValue(form["id"] + "/" + form["num"], out d) ? d : "-1";
			case "Server.php/Del_AllData": relay.Clear(); return "ok";
		}
		KeyValuePair<string, byte[]> file;
		if (Path.GetFileName(req.Url.AbsolutePath) != "upload.php" || !files.TryGetValue("file", out file)) return null;
		File.WriteAllBytes(Path.Combine(Dir, "upload", Path.GetFileName(file.Key)), file.Value);
		return "ok";
	}

	// Reads an urlencoded or multipart body (Latin-1 keeps each byte as one char, so binary parts survive).
	static void ReadForm(HttpListenerRequest req, Dictionary<string, string> form, Dictionary<string, KeyValuePair<string, byte[]>> files)
	{
		var ms = new MemoryStream();
		req.InputStream.CopyTo(ms);
		string type = req.ContentType ?? "";
		if (!type.StartsWith("multipart/form-data"))
		{
			var q = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(ms.ToArray()));
			foreach (string k in q) if (k != null) form[k] = q[k];
			return;
		}
		string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
		foreach (string part in Encoding.Latin1.GetString(ms.ToArray()).Split(boundary))
		{
			int head = part.IndexOf("\r\n\r\n");
			if (head < 0) continue;
			string h = part.Substring(0, head), body = part.Substring(head + 4);
			if (body.EndsWith("\r\n")) body = body.Substring(0, body.Length - 2);
			string name = Param(h, "name"), fileName = Param(h, "filename");
			if (fileName != null) files[name] = new KeyValuePair<string, byte[]>(fileName, Encoding.Latin1.GetBytes(body));
			else if (name != null) form[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(body));
		}
	}

	static string Param(string head, string key)
	{
		int i = head.IndexOf("; " + key + "=");
		if (i < 0) return null;
		string v = head.Substring(i + key.Length + 3);
		int end = v.IndexOfAny(new[] { ';', '\r' });
		return (end < 0 ? v : v.Substring(0, end)).Trim('"');
	}
}
