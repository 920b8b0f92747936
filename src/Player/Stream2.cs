/*
 * Wraps a stream and moves 32-bit ints, in BitConverter's byte order, and single bytes through it.
 * The caller must read values back in the order they were written.
 */
using System;
using System.IO;

namespace Player
{
    /// <summary>
    /// Writes and reads 32-bit ints and single bytes on a stream, for player.cfg.
    /// </summary>
    public class Stream2
    {
        private Stream stream;
        public Stream2(Stream base_stream)
        {
            stream = base_stream;
        }
        public void W32(int value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }
        public int R32()
        {
            byte[] b = new byte[4];
            // At end of stream the unread bytes stay zero.
            stream.Read(b, 0, 4);
            return BitConverter.ToInt32(b, 0);
        }
        public void WByte(byte value)
        {
            stream.WriteByte(value);
        }
        public int RByte()
        {
            return stream.ReadByte();
        }
        public void Close()
        {
            stream.Close();
        }
    }
}
