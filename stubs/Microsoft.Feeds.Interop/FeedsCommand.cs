// Stands in for the browser's feed UI (Internet Explorer's Favorites Center), another program that changes the
// user's feed store: the command stubs/bin/feeds, through the stand-in's own classes.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Microsoft.Feeds.Interop
{
	internal static class FeedsCommand
	{
		private const string Usage = "usage: feeds list | subscribe URL [FOLDER] | mkdir FOLDER | rename PATH NAME | move PATH FOLDER"
			+ " | delete PATH | read FEEDPATH [ITEM] | unread FEEDPATH [ITEM]   (paths with \\ or /, ITEM the id that list shows)";

		/// <summary>
		/// Keeps the store itself when no program does; else leaves the change as a request to the process that
		/// keeps it and prints its answer (and takes over if that process ends before it picks the request up).
		/// </summary>
		internal static int Main(string[] args)
		{
			StringWriter o = new StringWriter();
			if(Store.Open(0, false))
				return Print(Run(args, o), o.ToString());
			string name = Path.Combine(Store.Dir, "requests", DateTime.UtcNow.Ticks.ToString("D19") + "-" + Guid.NewGuid().ToString("N"));
			File.WriteAllLines(name + ".tmp", args);
			File.Move(name + ".tmp", name + ".req");
			for(DateTime end = DateTime.UtcNow.AddMinutes(2); DateTime.UtcNow < end; Thread.Sleep(100))
			{
				if(File.Exists(name + ".out"))
				{
					string answer = File.ReadAllText(name + ".out");
					File.Delete(name + ".out");
					int nl = answer.IndexOf('\n');
					return Print(int.Parse(answer.Substring(0, nl)), answer.Substring(nl + 1));
				}
				lock(Store.Lock)
				{
					if(File.Exists(name + ".req") && Store.TryKeep())
					{
						File.Delete(name + ".req");
						return Print(Run(args, o), o.ToString());
					}
				}
			}
			Console.Error.WriteLine("feeds: no answer from the program that keeps the feed store");
			return 1;
		}

		private static int Print(int code, string output)
		{
			(code == 0 ? Console.Out : Console.Error).Write(output);
			return code;
		}

		/// <summary>Applies one command to the store; returns the exit code.</summary>
		internal static int Run(string[] args, TextWriter o)
		{
			FeedsManagerClass m = new FeedsManagerClass();
			string cmd = args.Length == 0 ? "" : args[0];
			string a1 = args.Length > 1 ? Norm(args[1]) : null;
			try
			{
				if(cmd == "list" && args.Length == 1)
					List((IFeedFolder) m.RootFolder, o);
				else if(cmd == "subscribe" && (args.Length == 2 || args.Length == 3))
					Subscribe(m, args[1], args.Length == 3 ? Norm(args[2]) : "", o);
				else if(cmd == "mkdir" && args.Length == 2)
					((IFeedFolder) m.GetFolder(Parent(a1))).CreateSubfolder(a1.Substring(a1.LastIndexOf('\\') + 1));
				else if(cmd == "rename" && args.Length == 3)
				{
					if(m.ExistsFeed(a1))
						((IFeed) m.GetFeed(a1)).Rename(args[2]);
					else
						((IFeedFolder) m.GetFolder(a1)).Rename(args[2]);
				}
				else if(cmd == "move" && args.Length == 3)
				{
					if(m.ExistsFeed(a1))
						((IFeed) m.GetFeed(a1)).Move(Norm(args[2]));
					else
						((IFeedFolder) m.GetFolder(a1)).Move(Norm(args[2]));
				}
				else if(cmd == "delete" && args.Length == 2)
				{
					if(m.ExistsFeed(a1))
						m.DeleteFeed(a1);
					else
						m.DeleteFolder(a1);
				}
				else if((cmd == "read" || cmd == "unread") && (args.Length == 2 || args.Length == 3))
				{
					IFeed feed = (IFeed) m.GetFeed(a1);
					if(args.Length == 3)
						((IFeedItem) feed.GetItem(int.Parse(args[2]))).IsRead = cmd == "read";
					else
						foreach(IFeedItem i in (IFeedsEnum) feed.Items)
							i.IsRead = cmd == "read";
				}
				else
				{
					o.WriteLine(Usage);
					return 2;
				}
				return 0;
			}
			catch(Exception e)
			{
				o.WriteLine("feeds: " + e.Message);
				return 1;
			}
		}

		private static string Norm(string path)
		{
			return path.Replace('/', '\\').Trim('\\');
		}
		private static string Parent(string path)
		{
			int i = path.LastIndexOf('\\');
			return i < 0 ? "" : path.Substring(0, i);
		}

		/// <summary>Folders, then feeds (path, url, last download), each with its items: id, read or unread, title.</summary>
		private static void List(IFeedFolder folder, TextWriter o)
		{
			foreach(IFeedFolder f in (IFeedsEnum) folder.Subfolders)
			{
				o.WriteLine("folder " + f.Path);
				List(f, o);
			}
			foreach(IFeed f in (IFeedsEnum) folder.Feeds)
			{
				o.WriteLine("feed   " + f.Path + "  " + f.Url + "  " + f.DownloadStatus + " " + f.LastDownloadError);
				foreach(IFeedItem i in (IFeedsEnum) f.Items)
					o.WriteLine("  " + i.LocalId + (i.IsRead ? " read   " : " unread ") + i.Title);
			}
		}

		/// <summary>As the browser subscribes: the feed named by its title (else its URL) in the folder, then downloaded.</summary>
		private static void Subscribe(FeedsManagerClass m, string url, string folder, TextWriter o)
		{
			FEEDS_DOWNLOAD_ERROR err;
			FeedDocument doc = FeedDocument.Download(url, out err);
			string name = (doc != null && doc.title.Trim().Length > 0 ? doc.title.Trim() : url).Replace('\\', '-');
			IFeed feed = (IFeed) ((IFeedFolder) m.GetFolder(folder)).CreateFeed(name, url);
			o.WriteLine("subscribed " + feed.Path);
			feed.Download();
		}
	}
}
