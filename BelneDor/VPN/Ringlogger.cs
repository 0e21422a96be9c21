using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;

namespace BelneDor.VPN
{
    /// <summary>
    /// WireGuard's ring log as the tunnel writes it: a header (magic, index of the next line) and a ring of MaxLines
    /// lines, each a timestamp (nanoseconds, 0 for an unused slot) and a zero-ended UTF-8 text of MaxLineLength bytes.
    /// The index keeps counting past the ring, so a cursor is the index up to which the lines have been read.
    /// </summary>
    public class Ringlogger
    {
        public class Line
        {
            public string Message { get; private set; }

            public Line(string message)
            {
                Message = message;
            }
        }

        /// <summary>
        /// A cursor that reads every line still in the ring.
        /// </summary>
        public const uint CursorAll = uint.MaxValue;

        private const uint Magic = 0xbadbabe;
        private const uint MaxLines = 2048;
        private const int MaxLineLength = 512;
        private const int HeaderSize = 8;
        private const int LineSize = 8 + MaxLineLength;

        private readonly MemoryMappedViewAccessor p_View;

        /// <summary>
        /// Opens the ring log, making an empty one when the file is absent. tag would mark the lines this process
        /// writes; the service only reads.
        /// </summary>
        public Ringlogger(string filename, string tag)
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
                p_View.Write(0, Magic);
            }
        }

        /// <summary>
        /// The lines written since cursor (all those in the ring for CursorAll, at most a ring's worth), oldest first;
        /// cursor moves to the end of what was read.
        /// </summary>
        public List<Line> FollowFromCursor(ref uint cursor)
        {
            List<Line> lines = new List<Line>();
            uint next = p_View.ReadUInt32(4);
            uint index = (cursor == CursorAll || next - cursor > MaxLines) ? next - MaxLines : cursor;
            byte[] text = new byte[MaxLineLength];
            for (; index != next; index++)
            {
                long offset = HeaderSize + (index % MaxLines) * LineSize;
                if (p_View.ReadInt64(offset) == 0)
                {
                    continue;
                }
                p_View.ReadArray(offset + 8, text, 0, MaxLineLength);
                int length = Array.IndexOf(text, (byte)0);
                lines.Add(new Line(Encoding.UTF8.GetString(text, 0, length < 0 ? MaxLineLength : length)));
            }
            cursor = next;
            return lines;
        }
    }
}
