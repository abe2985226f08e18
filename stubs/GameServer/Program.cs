// Stand-in for the game server: listens on 127.0.0.1, prints every line a client sends, answers
// login, rooms and friends from its data file, and sends every line typed on standard input to all
// clients, or to one with "@ID " in front. Game flow, invitations and tournaments are typed by hand.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

class Client
{
	public string id = "?";
	public StreamWriter writer;
}

static class Program
{
	static readonly List<Client> clients = new List<Client>();
	static JObject data;

	static void Main(string[] args)
	{
		int port = int.Parse(args[0]);
		data = JObject.Parse(File.ReadAllText(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "server-data.json")));
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		new Thread(() => { while (true) { TcpClient tcp = listener.AcceptTcpClient(); new Thread(() => Serve(tcp)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string target = null;
			if (line.StartsWith("@") && line.Contains(' '))
			{
				target = line.Substring(1, line.IndexOf(' ') - 1);
				line = line.Substring(line.IndexOf(' ') + 1);
			}
			lock (clients)
				foreach (Client c in clients.Where(c => target == null || c.id == target))
					Send(c, line);
		}
	}

	static void Serve(TcpClient tcp)
	{
		Client client = new Client { writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" } };
		lock (clients) clients.Add(client);
		try
		{
			StreamReader reader = new StreamReader(tcp.GetStream());
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				JObject packet;
				try { packet = JObject.Parse(line); }
				catch (JsonException) { Console.WriteLine("[" + client.id + "] bad line: " + line); continue; }
				string type = (string)packet["t"];
				if (type == "login")
					client.id = (string)packet["id"];
				Console.WriteLine("[" + client.id + "] " + line);
				if (type == "login")
					Send(client, new JObject { ["t"] = "logged", ["rooms"] = data["rooms"], ["friends"] = Friends(), ["history"] = data["history"] }.ToString(Formatting.None));
				else if (type == "rooms")
					Send(client, new JObject { ["t"] = "rooms", ["list"] = data["rooms"] }.ToString(Formatting.None));
				else if (type == "friends")
					Send(client, new JObject { ["t"] = "friends", ["list"] = Friends() }.ToString(Formatting.None));
			}
		}
		catch (IOException)
		{
		}
		lock (clients) clients.Remove(client);
		Console.WriteLine("[" + client.id + "] disconnected");
		tcp.Close();
	}

	static JArray Friends()
	{
		JArray friends = (JArray)data["friends"].DeepClone();
		lock (clients)
			foreach (JObject friend in friends)
				friend["status"] = clients.Any(c => c.id == (string)friend["id"]) ? "1" : "0";
		return friends;
	}

	static void Send(Client client, string line)
	{
		try { client.writer.WriteLine(line); }
		catch (IOException) { }
	}
}
