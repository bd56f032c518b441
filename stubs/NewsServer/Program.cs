// Stands in for the game's news server (see src/NewsWindow.cs), which the game asks for
// <serverPath><language>/NewsId.txt, News.jpg and NewsLink.txt. This one serves the files of a
// folder over HTTP on 127.0.0.1 only: a file of the folder, or 404.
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

	void Serve(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		// The query (the game adds "?p=ticks" against caches) is not part of the file name.
		string path = root + Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
		if (File.Exists(path))
			response.Close(File.ReadAllBytes(path), false);
		else
		{
			response.StatusCode = 404;
			response.Close();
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
