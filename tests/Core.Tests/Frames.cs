using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.Alrovel.Common.Command;

namespace Core.Tests
{
    /// <summary>A participant's side of the wire: the 76-byte header of TcpMessageSender, then the payload.</summary>
    internal static class Frames
    {
        public static void Write(Stream stream, Message message)
        {
            var data = message.Data ?? new byte[0];
            var frame = new List<byte>();
            frame.AddRange(BitConverter.GetBytes((int)message.Priority));
            frame.AddRange(message.SourceId.ToByteArray());
            frame.AddRange(message.SourceModuleId.ToByteArray());
            frame.AddRange(message.TargetId.ToByteArray());
            frame.AddRange(message.TargetModuleId.ToByteArray());
            frame.AddRange(BitConverter.GetBytes(message.DataType));
            frame.AddRange(BitConverter.GetBytes(data.Length));
            frame.AddRange(data);
            stream.Write(frame.ToArray(), 0, frame.Count);
            stream.Flush();
        }

        public static Message Read(Stream stream)
        {
            var header = ReadExactly(stream, MessageConstants.HeaderSize);
            return new Message
            {
                Priority = (MessagePriority)BitConverter.ToInt32(header, 0),
                SourceId = new Guid(header.Skip(4).Take(16).ToArray()),
                SourceModuleId = new Guid(header.Skip(20).Take(16).ToArray()),
                TargetId = new Guid(header.Skip(36).Take(16).ToArray()),
                TargetModuleId = new Guid(header.Skip(52).Take(16).ToArray()),
                DataType = BitConverter.ToInt32(header, 68),
                Data = ReadExactly(stream, BitConverter.ToInt32(header, 72))
            };
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0) throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }
    }
}
