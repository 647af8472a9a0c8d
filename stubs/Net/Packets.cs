// Stand-in for XNA Net (the console's session service): the packet writer and reader.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>Collects what a gamer sends; a send takes its bytes and empties it.</summary>
    public sealed class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        internal byte[] Take()
        {
            Flush();
            var stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    /// <summary>Reads the packet that ReceiveData put in it.</summary>
    public sealed class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        internal void Load(byte[] data)
        {
            var stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data);
            stream.Position = 0;
        }
    }
}
