// Stand-in for the writing side of WireGuard's ring log (tunnel.dll's ringlogger). The layout is the one
// BelneDor.VPN.Ringlogger reads: a header (magic 0xbadbabe, index of the next line) and a ring of 2048 lines, each a
// timestamp (nanoseconds since 1970, 0 for an unused slot) and a zero-ended UTF-8 text of 512 bytes. The index keeps
// counting past the ring. Each line is "[TAG] [tunnel] message", as the tunnel writes them.
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;

namespace Tunnel
{
	internal class RingLog
	{
		private const uint Magic = 0xbadbabe;
		private const uint MaxLines = 2048;
		private const int MaxLineLength = 512;
		private const int HeaderSize = 8;
		private const int LineSize = 8 + MaxLineLength;

		private readonly MemoryMappedViewAccessor p_View;
		private readonly string p_Prefix;
		private readonly object p_Lock = new object();

		/// <summary>
		/// Opens the ring log the service made (or makes it); a file without the magic starts empty.
		/// </summary>
		public RingLog(string filename, string tag, string tunnel)
		{
			long size = HeaderSize + MaxLines * LineSize;
			using (FileStream file = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete))
			{
				if (file.Length < size)
				{
					file.SetLength(size);
				}
				p_View = MemoryMappedFile.CreateFromFile(file, null, size, MemoryMappedFileAccess.ReadWrite, HandleInheritability.None, true).CreateViewAccessor();
			}
			if (p_View.ReadUInt32(0) != Magic)
			{
				p_View.WriteArray(0, new byte[size], 0, (int)size);
				p_View.Write(0, Magic);
			}
			p_Prefix = $"[{tag}] [{tunnel}] ";
		}

		/// <summary>
		/// Writes the line into the next slot, then moves the index on, so a reader never sees a half-written line.
		/// </summary>
		public void Write(string message)
		{
			lock (p_Lock)
			{
				byte[] text = new byte[MaxLineLength];
				byte[] bytes = Encoding.UTF8.GetBytes(p_Prefix + message);
				Array.Copy(bytes, text, Math.Min(bytes.Length, MaxLineLength - 1));
				uint index = p_View.ReadUInt32(4);
				long offset = HeaderSize + (index % MaxLines) * LineSize;
				p_View.WriteArray(offset + 8, text, 0, MaxLineLength);
				p_View.Write(offset, (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks * 100);
				p_View.Write(4, index + 1);
				p_View.Flush();
			}
		}
	}
}
