using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// A class that processes notification packets sent by the Exchange Server.
	/// </summary>
	internal static class SubscriptionEndPoint
	{
		#region Event Handling
		internal static event EventHandler<SubscriptionNotificationEventArgs> SubscriptionNotificationReceived;

		/// <summary>
		/// Raises the <see cref="SubscriptionNotificationReceived"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SubscriptionNotificationEventArgs"/> containing the event arguments.</param>
		private static void OnUdpPacketReceived(SubscriptionNotificationEventArgs e)
		{
			if (SubscriptionNotificationReceived != null)
				SubscriptionNotificationReceived(null, e);
		}
		#endregion

		#region Internal Members
		private static string _Path;
		private static Socket _Socket;

		internal static string Path
		{
			get
			{
				return _Path;
			}
		}

		/// <summary>
		/// Starts listening for Notification packet on a thread dedicated for this purpose.
		/// </summary>
		internal static void Start()
		{
			if (_Socket != null)
				return;
			var buffer = new byte[16384];
			_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			var ep = new IPEndPoint(IPAddress.Any, Connection.SubscriptionPort);
			_Socket.Bind(ep);

			_Socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, Socket_EndReceive, buffer);

			// remember name for this web service
			_Path = string.Format(CultureInfo.InvariantCulture, "httpu://{0}:{1}/Subscriptions", Dns.GetHostName(), ((IPEndPoint)_Socket.LocalEndPoint).Port);
		}

		/// <summary>
		/// A callback that is called when a notification packet has been received.
		/// </summary>
		/// <param name="ar"></param>
		private static void Socket_EndReceive(IAsyncResult ar)
		{
			int count;

			// process received data; a failed receive counts as an empty one, so listening goes on
			try
			{
				count = _Socket.EndReceive(ar);
			}
			catch (Exception)
			{
				count = 0;
			}
			var buffer = (byte[])ar.AsyncState;

			if (count != 0)
			{
				// make lines from received notification message
				var lines = Encoding.UTF8.GetString(buffer, 0, count).Split('\n');
				if (lines[0].StartsWith("NOTIFY", StringComparison.OrdinalIgnoreCase) && lines.Length >= 2)
				{
					// find subscription IDs
					var ids = new List<Int64>();
					var i = 1;
					while (i < lines.Length && !lines[i].StartsWith("Subscription-id", StringComparison.OrdinalIgnoreCase))
					{
						i++;
					}

					// if a subscription ID could be found, we'll issue a notification message
					if (i < lines.Length)
					{
						foreach (Match match in Regex.Matches(lines[i], @"\d{1,}"))
						{
							Int64 id;
							if (Int64.TryParse(match.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
								ids.Add(id);
						}
						// a failing subscriber may end neither the process nor the listening
						try
						{
							OnUdpPacketReceived(new SubscriptionNotificationEventArgs(ids.AsReadOnly()));
						}
						catch (Exception)
						{
						}
					}
				}
			}
			_Socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, Socket_EndReceive, buffer);
		}
		#endregion
	}
}
