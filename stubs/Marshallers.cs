// Stand-in for Ixvera.Proglibs.Ipc2: the buffers and the marshallers of native values.
using System;
using System.IO;
using System.Text;
namespace Ixvera.Proglibs.Ipc2
{
    public class ByteStream
    {
        internal ByteStream(MemoryStream stream)
        {
            Stream = stream;
            Writer = new BinaryWriter(stream);
            Reader = new BinaryReader(stream);
        }
        internal MemoryStream Stream { get; }
        public BinaryWriter Writer { get; }
        public BinaryReader Reader { get; }
    }
    public static class IntMarshaller
    {
        public static void Encode(BinaryWriter toSend, Int32 value, ConnectionHandler ch)
        {
            toSend.Write(value);
        }
        public static Int32 Decode(BinaryReader data, ConnectionHandler ch)
        {
            return data.ReadInt32();
        }
    }
    public static class ByteMarshaller
    {
        public static void Encode(BinaryWriter toSend, byte value, ConnectionHandler ch)
        {
            toSend.Write(value);
        }
        public static byte Decode(BinaryReader data, ConnectionHandler ch)
        {
            return data.ReadByte();
        }
    }
    public static class StringMarshaller
    {
        public static Int32 SizeOf(string value)
        {
            return sizeof(Int32) + Encoding.UTF8.GetByteCount(value);
        }
        public static void Encode(BinaryWriter toSend, string value, ConnectionHandler ch)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            toSend.Write(bytes.Length);
            toSend.Write(bytes);
        }
        public static string Decode(BinaryReader data, ConnectionHandler ch)
        {
            return Encoding.UTF8.GetString(data.ReadBytes(data.ReadInt32()));
        }
    }
}
