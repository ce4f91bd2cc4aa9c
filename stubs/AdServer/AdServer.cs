// Stand-in for the TalriNix ad service (http://adv.example/), not the service itself: a small HTTP server on
// this machine that the runs reach as their HTTP proxy for that host. It serves the slideshow and full-screen
// banner XML and the banner images from the files in its folder (the last part of the path names the file,
// .xml added for the API calls), and records the analytics posts.
// Start: dotnet run --project stubs/AdServer -- [port, 8099 by default] [folder]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TalriNix.AdServer
{
	public class AdServer : IDisposable
	{
		readonly TcpListener listener;
		readonly string folder;
		readonly List<string> posts = new List<string>();

		public AdServer(string folder, int port)
		{
			this.folder = folder;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Task.Run(Accept);
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		/// <summary>The analytics posts received, each as "path body".</summary>
		public string[] Posts
		{
			get { lock(posts) return posts.ToArray(); }
		}

		public void Dispose()
		{
			listener.Stop();
		}

		async Task Accept()
		{
			while(true)
			{
				TcpClient client;
				try
				{
					client = await listener.AcceptTcpClientAsync();
				}
				catch(Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(client));
			}
		}

		void Serve(TcpClient client)
		{
			using(client)
			using(NetworkStream stream = client.GetStream())
			{
				string[] head = ReadHead(stream).Split("\r\n");
				string[] request = head[0].Split(' ');
				int length = 0;
				foreach(string header in head)
					if(header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
						length = int.Parse(header.Substring(15).Trim());
				byte[] body = new byte[length];
				for(int read = 0; read < length;)
					read += stream.Read(body, read, length - read);
				string path = new Uri(new Uri("http://adv.example/"), request[1]).AbsolutePath;
				Console.WriteLine("[AdServer] " + request[0] + " " + request[1]);
				if(request[0] == "POST")
				{
					lock(posts)
						posts.Add(path + " " + Encoding.UTF8.GetString(body));
					Answer(stream, "200 OK", Encoding.UTF8.GetBytes("OK"));
					return;
				}
				string file = Path.Combine(folder, Path.GetFileName(path.TrimEnd('/')));
				if(!File.Exists(file))
					file += ".xml";
				if(File.Exists(file))
					Answer(stream, "200 OK", File.ReadAllBytes(file));
				else
					Answer(stream, "404 Not Found", new byte[0]);
			}
		}

		static string ReadHead(NetworkStream stream)
		{
			StringBuilder head = new StringBuilder();
			while(!head.ToString().EndsWith("\r\n\r\n"))
			{
				int b = stream.ReadByte();
				if(b < 0)
					break;
				head.Append((char)b);
			}
			return head.ToString();
		}

		static void Answer(NetworkStream stream, string status, byte[] body)
		{
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(body, 0, body.Length);
		}

		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8099;
			using(AdServer server = new AdServer(args.Length > 1 ? args[1] : AppContext.BaseDirectory, port))
			{
				Console.WriteLine("[AdServer] proxy for http://adv.example/ on 127.0.0.1:" + server.Port);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
