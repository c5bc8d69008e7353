// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System.IO;
using Android.Runtime;

namespace Android.OS
{
    // A parcel: values written in order to a byte buffer and read back from the current position.
    [Register("android/os/Parcel", DoNotGenerateAcw = true)]
    public sealed class Parcel : Java.Lang.Object
    {
        readonly MemoryStream data = new MemoryStream();
        readonly BinaryWriter writer;
        readonly BinaryReader reader;

        Parcel()
        {
            writer = new BinaryWriter(data);
            reader = new BinaryReader(data);
        }

        public static Parcel Obtain()
        {
            return new Parcel();
        }

        public int DataSize() => (int)data.Length;

        public int DataPosition() => (int)data.Position;

        public void SetDataPosition(int pos)
        {
            data.Position = pos;
        }

        public byte[] Marshall() => data.ToArray();

        public void Unmarshall(byte[] bytes, int offset, int length)
        {
            data.SetLength(0);
            data.Write(bytes, offset, length);
        }

        public void Recycle()
        {
            data.SetLength(0);
        }

        public void WriteInt(int val) => writer.Write(val);

        public void WriteLong(long val) => writer.Write(val);

        public void WriteFloat(float val) => writer.Write(val);

        public void WriteString(string val)
        {
            writer.Write(val != null);
            if (val != null)
            {
                writer.Write(val);
            }
        }

        public int ReadInt() => reader.ReadInt32();

        public long ReadLong() => reader.ReadInt64();

        public float ReadFloat() => reader.ReadSingle();

        public string ReadString() => reader.ReadBoolean() ? reader.ReadString() : null;
    }
}
