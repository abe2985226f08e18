// Stand-in for SharpConnect.Connector, the plug-in's TCP client: a real connection, a line per
// SendData, and each chunk received raised on onMes from a reader thread.
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SharpConnect
{
	public class Connector
	{
		public static event Action<string> onMes;
		public static event Action onDis;
		TcpClient client;
		volatile bool closing;

		public bool Connect(string host, int port)
		{
			try
			{
				client = new TcpClient();
				client.Connect(host, port);
			}
			catch (Exception)
			{
				return false;
			}
			new Thread(Read) { IsBackground = true }.Start();
			return true;
		}

		void Read()
		{
			byte[] buffer = new byte[4096];
			char[] chars = new char[4096];
			Decoder decoder = Encoding.UTF8.GetDecoder();
			try
			{
				int n;
				while ((n = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
				{
					string chunk = new string(chars, 0, decoder.GetChars(buffer, 0, n, chars, 0));
					if (onMes != null)
						onMes(chunk);
				}
			}
			catch (Exception)
			{
			}
			if (!closing && onDis != null)
				onDis();
		}

		public void SendData(string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text + "\n");
			try
			{
				client.GetStream().Write(data, 0, data.Length);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.Log("SendData failed: " + e.Message);
			}
		}

		public void Disconnect()
		{
			closing = true;
			if (client != null)
				client.Close();
		}
	}
}
