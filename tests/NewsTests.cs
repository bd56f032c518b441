using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The news window on Home, against the news server's replacement on a loopback port.</summary>
public class NewsTests : IDisposable
{
	readonly string root = Path.Combine(Path.GetTempPath(), "news-tests", Guid.NewGuid().ToString("N"));
	readonly NewsServer server;
	readonly string url;

	public NewsTests()
	{
		Random random = new Random();
		for (int tries = 0; ; tries++)
		{
			int port = 20000 + random.Next(20000);
			NewsServer s = new NewsServer(root, port);
			try { s.Start(); server = s; url = s.Url + "apps/Adlib/Android/"; break; }
			catch (HttpListenerException) when (tries < 20) { }
		}
	}

	public void Dispose() { server.Stop(); }

	// Puts the news in the server's English folder: its id, a picture (a blank PNG of the given width) and its link.
	byte[] Serve(string id, int width, string link)
	{
		string dir = Path.Combine(root, "apps", "Adlib", "Android", "en");
		Directory.CreateDirectory(dir);
		byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");
		png[19] = (byte)width;
		File.WriteAllText(Path.Combine(dir, "NewsId.txt"), id);
		File.WriteAllBytes(Path.Combine(dir, "News.jpg"), png);
		File.WriteAllText(Path.Combine(dir, "NewsLink.txt"), link);
		return png;
	}

	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	// Taps the news picture (the window's middle), then the close button (its top left corner).
	const string tapPicture = "tap 0.5 0.46;wait 0.5", close = "tap 0.136 0.86;wait 1";

	[Fact]
	public void FirstLaunchShowsTheNewsItsLinkOpensAndCloseGivesHomeBack()
	{
		byte[] picture = Serve("n1", 8, "https://example.org/news1");
		PlayerRun run = new PlayerRun("news");
		run.Run("wait 4;screen;" + tapPicture + ";" + close + ";screen", args: new[] { "--news", url });
		string shown = run.output.Substring(run.output.IndexOf("== screen"), run.output.LastIndexOf("== screen") - run.output.IndexOf("== screen"));
		Assert.Contains("modal window \"Adlib News\"", shown);
		Assert.DoesNotContain("button \"Play\"", shown);
		Assert.Contains("OpenURL: https://example.org/news1", run.output);
		Assert.DoesNotContain("modal window", run.Screen);
		Assert.Contains("button \"Play\"", run.Screen);
		Assert.Equal(picture, File.ReadAllBytes(Path.Combine(run.data, "cache", "News.jpg")));
	}

	[Fact]
	public void SameIdIsNotFetchedOrShownAgainNewIdIsAndAFailedFetchLeavesHomeAsBefore()
	{
		Serve("n1", 8, "https://example.org/news1");
		PlayerRun run = new PlayerRun("news-again");
		string[] news = { "--news", url };
		run.Run("wait 4", args: news);
		// Same id, picture cached: no download; a resume checks again and shows nothing.
		run.Run("wait 4;" + close + ";pause;resume;wait 1;screen", args: news);
		Assert.Contains("Cached news image has been loaded", run.output);
		Assert.Equal(2, Count(run.output, "NewsId has been fetched = n1"));
		Assert.DoesNotContain("Update NewsId", run.output);
		Assert.DoesNotContain("modal window", run.Screen);
		// A new id brings the new picture; its link is no web link, so a tap opens nothing.
		byte[] picture = Serve("n2", 16, "ftp://example.org/news2");
		run.Run("wait 4;screen;" + tapPicture, args: news);
		Assert.Contains("Update NewsImage", run.output);
		Assert.Contains("modal window \"Adlib News\"", run.Screen);
		Assert.Equal(picture, File.ReadAllBytes(Path.Combine(run.data, "cache", "News.jpg")));
		Assert.Contains("NewsLink is not a web link", run.output);
		Assert.DoesNotContain("OpenURL", run.output);
		// Server gone: the fetch fails and Home comes up without the window.
		server.Stop();
		run.Run("wait 4;" + close + ";screen", args: news);
		Assert.Contains("Get NewsId fail", run.output);
		Assert.Contains("button \"Play\"", run.Screen);
	}
}
