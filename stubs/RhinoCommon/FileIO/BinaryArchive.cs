// Stand-in for the host's API (RhinoCommon): the chunked binary archives that plug-ins and user data write and read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Rhino.FileIO
{
    /// <summary>
    /// Writes values, little-endian, to a seekable stream. A chunk is a header (typecode, major version, minor version,
    /// length in bytes of its content) and its content; chunks nest.
    /// </summary>
    public class BinaryArchiveWriter
    {
        internal const int ChunkHeaderSize = 4 + 4 + 4 + 8;
        readonly Stack<long> open = new Stack<long>();

        internal BinaryArchiveWriter(Stream stream) { Writer = new BinaryWriter(stream, Encoding.UTF8, true); }

        /// <summary>The stream's writer, for the host's own records (strings, doubles, geometry).</summary>
        internal BinaryWriter Writer { get; }

        /// <summary>The chunks begun and not yet ended.</summary>
        internal int OpenChunks => open.Count;

        public bool BeginWrite3dmChunk(uint typecode, int majorVersion, int minorVersion)
        {
            Writer.Write(typecode);
            Writer.Write(majorVersion);
            Writer.Write(minorVersion);
            Writer.Write(0L);
            open.Push(Writer.BaseStream.Position);
            return true;
        }

        /// <summary>Ends the innermost chunk: its length goes into its header.</summary>
        public bool EndWrite3dmChunk()
        {
            if (open.Count == 0) return false;
            long start = open.Pop();
            var stream = Writer.BaseStream;
            long end = stream.Position;
            stream.Position = start - sizeof(long);
            Writer.Write(end - start);
            stream.Position = end;
            return true;
        }

        public void WriteGuid(Guid value) => Writer.Write(value.ToByteArray());
        public void WriteInt(int value) => Writer.Write(value);
        public void WriteUInt(uint value) => Writer.Write(value);

        /// <summary>The count, then the values.</summary>
        public void WriteIntArray(IEnumerable<int> value)
        {
            var values = value?.ToArray() ?? Array.Empty<int>();
            Writer.Write(values.Length);
            foreach (int v in values) Writer.Write(v);
        }
    }

    /// <summary>
    /// Reads what a <see cref="BinaryArchiveWriter"/> wrote. Inside a chunk, reads stop at the chunk's end
    /// (EndOfStreamException); ending a chunk skips what was not read.
    /// </summary>
    public class BinaryArchiveReader
    {
        readonly Stack<long> ends = new Stack<long>();

        internal BinaryArchiveReader(Stream stream) { Reader = new BinaryReader(stream, Encoding.UTF8, true); }

        /// <summary>The stream's reader, for the host's own records (strings, doubles, geometry).</summary>
        internal BinaryReader Reader { get; }

        long Position => Reader.BaseStream.Position;
        long Limit => ends.Count > 0 ? ends.Peek() : Reader.BaseStream.Length;

        void Need(long bytes)
        {
            if (Position + bytes > Limit) throw new EndOfStreamException("Read past the end of the chunk.");
        }

        /// <summary>Enters the next chunk when it has this typecode; otherwise false, and nothing is consumed.</summary>
        public bool BeginRead3dmChunk(uint typecode, out int majorVersion, out int minorVersion)
        {
            majorVersion = minorVersion = 0;
            long start = Position;
            if (Limit - start < BinaryArchiveWriter.ChunkHeaderSize) return false;
            uint code = Reader.ReadUInt32();
            int major = Reader.ReadInt32(), minor = Reader.ReadInt32();
            long length = Reader.ReadInt64();
            if (code != typecode || length < 0 || Position + length > Limit)
            {
                Reader.BaseStream.Position = start;
                return false;
            }
            ends.Push(Position + length);
            majorVersion = major;
            minorVersion = minor;
            return true;
        }

        /// <summary>Leaves the innermost chunk, skipping what was not read.</summary>
        public bool EndRead3dmChunk(bool suppressPartiallyReadChunkWarning)
        {
            if (ends.Count == 0) return false;
            long end = ends.Pop();
            bool inside = Position <= end;
            Reader.BaseStream.Position = end;
            return inside;
        }

        public Guid ReadGuid() { Need(16); return new Guid(Reader.ReadBytes(16)); }
        public int ReadInt() { Need(4); return Reader.ReadInt32(); }
        public uint ReadUInt() { Need(4); return Reader.ReadUInt32(); }

        public int[] ReadIntArray()
        {
            int count = ReadInt();
            if (count < 0) throw new InvalidDataException("Negative array length.");
            Need(4L * count);
            var values = new int[count];
            for (int i = 0; i < count; i++) values[i] = Reader.ReadInt32();
            return values;
        }
    }
}
