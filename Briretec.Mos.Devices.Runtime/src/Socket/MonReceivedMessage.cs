namespace Briretec.Mos.Devices.Runtime.Socket
{
    /// <summary>
    /// One datagram a connector received: its bytes are the first Size bytes of Data.
    /// </summary>
    public sealed class MonReceivedMessage
    {
        public MonReceivedMessage(byte[] data, int size)
        {
            Data = data;
            Size = size;
        }

        public byte[] Data { get; }

        public int Size { get; }
    }
}
