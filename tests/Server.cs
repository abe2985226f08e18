using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using P31RestKit;
using UnityEngine;

/// <summary>Plays the game server on 127.0.0.1: reads what the client sent and answers with the server's lines.</summary>
public sealed class Server : IDisposable
{
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	TcpClient client;
	StreamReader reader;

	public Server()
	{
		listener.Start();
		Setting.serverHost = "127.0.0.1";
		Setting.serverPort = ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	void Accept()
	{
		if (client != null)
			return;
		client = listener.AcceptTcpClient();
		client.ReceiveTimeout = 5000;
		reader = new StreamReader(client.GetStream());
	}

	/// <summary>The next line the client sent, decoded.</summary>
	public Hashtable Read()
	{
		Accept();
		return (Hashtable)Json.jsonDecode(reader.ReadLine());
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

	/// <summary>Whether the client closed the connection, after any lines it still sent.</summary>
	public bool ReadsEnd()
	{
		Accept();
		string line;
		while ((line = reader.ReadLine()) != null)
		{
		}
		return true;
	}

	public void Send(string line)
	{
		Accept();
		byte[] data = System.Text.Encoding.UTF8.GetBytes(line.Replace('\'', '"') + "\n");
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
