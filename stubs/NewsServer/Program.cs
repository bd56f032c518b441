// Stands in for the game's news server (see src/NewsWindow.cs), which the game asks for
// <serverPath><language>/NewsId.txt, News.jpg and NewsLink.txt. This one serves the files of a
// folder over HTTP on 127.0.0.1 only: what is in the folder, 404 for anything else.
using System;
using System.IO;
using System.Net;
using System.Threading;

public class NewsServer
{
	readonly string root;
	readonly int port;
	readonly HttpListener listener = new HttpListener();

	public NewsServer(string root, int port)
	{
		this.root = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		this.port = port;
	}

	public string Url { get { return "http://127.0.0.1:" + port + "/"; } }

	public void Start()
	{
		listener.Prefixes.Add(Url);
		listener.Start();
		new Thread(Loop) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Close(); }

	void Loop()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Serve(context));
		}
	}

	// The file under root that a URL path names, or null: nothing above root, no directories.
	string Find(string urlPath)
	{
		string relative = Uri.UnescapeDataString(urlPath).TrimStart('/');
		if (relative.IndexOf('\0') >= 0)
			return null;
		string path = Path.GetFullPath(Path.Combine(root, relative));
		return path.StartsWith(root, StringComparison.Ordinal) && File.Exists(path) ? path : null;
	}

	void Serve(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try
		{
			// The query (the game adds "?p=ticks" against caches) is not part of the file name.
			string path = Find(context.Request.Url.AbsolutePath);
			bool get = context.Request.HttpMethod == "GET" || context.Request.HttpMethod == "HEAD";
			if (!get || path == null)
				response.StatusCode = get ? 404 : 405;
			else
			{
				byte[] body = File.ReadAllBytes(path);
				string ext = Path.GetExtension(path).ToLowerInvariant();
				response.ContentType = ext == ".txt" ? "text/plain" : ext == ".jpg" ? "image/jpeg"
					: ext == ".png" ? "image/png" : "application/octet-stream";
				response.ContentLength64 = body.Length;
				if (context.Request.HttpMethod == "GET")
					response.OutputStream.Write(body, 0, body.Length);
			}
			response.Close();
		}
		catch (Exception)
		{
			// An unreadable file answers 500; a client that left, or a request the listener
			// already answered itself (411), needs nothing more.
			try { response.StatusCode = 500; response.Close(); }
			catch (Exception) { try { response.Abort(); } catch (Exception) { } }
		}
	}
}

static class Program
{
	static int Main(string[] args)
	{
		int r = Array.IndexOf(args, "--root"), p = Array.IndexOf(args, "--port");
		string root = r >= 0 && r + 1 < args.Length ? args[r + 1] : null;
		int port = p >= 0 && p + 1 < args.Length ? int.Parse(args[p + 1]) : 8080;
		if (root == null || !Directory.Exists(root))
		{
			Console.Error.WriteLine("usage: NewsServer --root DIR [--port N] (DIR must exist)");
			return 2;
		}
		NewsServer server = new NewsServer(root, port);
		server.Start();
		Console.WriteLine("serving " + Path.GetFullPath(root) + " on " + server.Url);
		Console.Out.Flush();
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}
