// Stand-in wire format shared by the tunnel host stand-in (tunnel.exe) and the VPN server stand-in (VPNServer.exe).
// It is shaped like WireGuard's messages (a type, the sender's index, the receiver's index) but carries no Noise
// cryptography: the initiation names the server's public key, and a server answers only an initiation that names its
// own key, as a WireGuard server drops one that is not meant for it.
using System;
using System.Text;

namespace Tunnel
{
	internal static class Handshake
	{
		public const byte Initiation = 1;
		public const byte Response = 2;

		/// <summary>
		/// [1, 0, 0, 0][sender index][server's public key, UTF-8]
		/// </summary>
		public static byte[] MakeInitiation(uint sender, string serverPublicKey)
		{
			byte[] key = Encoding.UTF8.GetBytes(serverPublicKey);
			byte[] message = new byte[8 + key.Length];
			message[0] = Initiation;
			BitConverter.GetBytes(sender).CopyTo(message, 4);
			key.CopyTo(message, 8);
			return message;
		}

		/// <summary>
		/// [2, 0, 0, 0][sender index][receiver index]: the receiver is the initiation's sender.
		/// </summary>
		public static byte[] MakeResponse(uint sender, uint receiver)
		{
			byte[] message = new byte[12];
			message[0] = Response;
			BitConverter.GetBytes(sender).CopyTo(message, 4);
			BitConverter.GetBytes(receiver).CopyTo(message, 8);
			return message;
		}

		public static byte Type(byte[] message, int length)
		{
			return length >= 8 ? message[0] : (byte)0;
		}

		public static uint Sender(byte[] message)
		{
			return BitConverter.ToUInt32(message, 4);
		}

		public static uint Receiver(byte[] message)
		{
			return BitConverter.ToUInt32(message, 8);
		}

		public static string ServerPublicKey(byte[] message, int length)
		{
			return Encoding.UTF8.GetString(message, 8, length - 8);
		}
	}
}
