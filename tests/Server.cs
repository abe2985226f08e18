using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using P31RestKit;
using UnityEngine;

/// <summary>Plays the game server on 127.0.0.1: reads what the client sent and answers with the server's lines.</summary>
public sealed class Server : IDisposable
{
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly StringBuilder pending = new StringBuilder();
	TcpClient client;

	public Server()
	{
		listener.Start();
		Setting.serverHost = "127.0.0.1";
		Setting.serverPort = ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	void Accept()
	{
		if (client == null)
			client = listener.AcceptTcpClient();
	}

	/// <summary>Takes what the client sent; runs a frame and waits a little when nothing came. False once the client closed.</summary>
	bool Receive()
	{
		if (client.Available > 0)
		{
			byte[] data = new byte[client.Available];
			pending.Append(Encoding.UTF8.GetString(data, 0, client.GetStream().Read(data, 0, data.Length)));
			return true;
		}
		if (client.Client.Poll(0, SelectMode.SelectRead))
			return false;
		Thread.Sleep(5);
		Engine.Frame(0.02f);
		return true;
	}

	/// <summary>The next line the client sent, decoded, running frames until it comes.</summary>
	public Hashtable Read()
	{
		Accept();
		for (int i = 0; i < 1000 && !pending.ToString().Contains("\n"); i++)
			if (!Receive())
				break;
		string text = pending.ToString();
		pending.Remove(0, text.IndexOf('\n') + 1);
		return (Hashtable)Json.jsonDecode(text.Substring(0, text.IndexOf('\n')));
	}

	/// <summary>Reads lines until one of the type comes.</summary>
	public Hashtable Read(string type)
	{
		Hashtable line;
		do
			line = Read();
		while ((string)line["t"] != type);
		return line;
	}

	/// <summary>Whether the client closes the connection, after any lines it still sent.</summary>
	public bool ReadsEnd()
	{
		Accept();
		for (int i = 0; i < 1000; i++)
			if (!Receive())
				return true;
		return false;
	}

	public void Send(string line)
	{
		Accept();
		byte[] data = Encoding.UTF8.GetBytes(line.Replace('\'', '"') + "\n");
		client.GetStream().Write(data, 0, data.Length);
	}

	public void Close()
	{
		client.Close();
	}

	public void Dispose()
	{
		if (client != null)
			client.Close();
		listener.Stop();
	}
}
