// Stands in for the engine's WWW and WWWForm: a real request (GET, or POST of the form: urlencoded,
// or multipart once it holds binary data, as the engine does), started in the background at
// construction; isDone turns true by itself. A file:/// URL reads the local file ("file:///" + an
// absolute path, as src/ writes it).
// Host mapping (a setting, the URLs in src/ stay as written): WWW.HostMap maps a host name to
// "127.0.0.1:port" (GameServer.Start fills it for game-server.example and mapserver.example);
// the environment variable WWW_HOSTMAP="host=127.0.0.1:port,host2=..." overrides it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<Tuple<string, byte[], string>> files = new List<Tuple<string, byte[], string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { files.Add(Tuple.Create(fieldName, contents, fileName)); }
	}

	public class WWW
	{
		public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>();
		static readonly HttpClient client = new HttpClient();
		static Task last = Task.CompletedTask;

		readonly Task task;
		byte[] data = new byte[0];
		string err;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			if (url.StartsWith("file:")) task = Task.Run(() => ReadFile(url.Substring(7)));
			else lock (client) task = last = last.ContinueWith(_ => Send(MapUrl(url), form)).Unwrap();   // sent in the order made, one at a time
		}

		void ReadFile(string path)
		{
			try { data = File.ReadAllBytes(path); }
			catch (Exception e) { err = e.Message; }
		}

		async Task Send(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage res;
				if (form == null) res = await client.GetAsync(url);
				else if (form.files.Count == 0) res = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				else
				{
					var mp = new MultipartFormDataContent();
					foreach (var f in form.fields) mp.Add(new StringContent(f.Value), f.Key);
					foreach (var f in form.files) mp.Add(new ByteArrayContent(f.Item2), f.Item1, f.Item3);
					res = await client.PostAsync(url, mp);
				}
				data = await res.Content.ReadAsByteArrayAsync();
				if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e) { err = e.Message; }
		}

		static string MapUrl(string url)
		{
			var u = new Uri(url);
			string to = null;
			foreach (var pair in (Environment.GetEnvironmentVariable("WWW_HOSTMAP") ?? "").Split(','))
			{
				var kv = pair.Split('=');
				if (kv.Length == 2 && kv[0].Trim() == u.Host) to = kv[1].Trim();
			}
			lock (HostMap) if (to == null && !HostMap.TryGetValue(u.Host, out to)) return url;
			return u.Scheme + "://" + to + u.PathAndQuery;
		}

		public bool isDone { get { return task.IsCompleted; } }
		// The host's frames are simulated time: a coroutine that yields a request lets it finish (up to 5 s of
		// real time) before its next frame, so answers arrive at the same frame however fast frames run.
		internal bool Finish() { return task.Wait(5000); }
		// Read before isDone, these wait for the request, so a caller that does not yield still gets the result.
		public byte[] bytes { get { task.Wait(); return data; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public string error { get { task.Wait(); return err; } }
	}
}
