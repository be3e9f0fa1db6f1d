/*
 * Buffers the chunks received from one source and joins them back into one message. AddMessage
 * appends each chunk in arrival order and keeps a running byte total. ConstructCompleteMessage
 * allocates one array of that total, copies the chunks into it in order, and takes the header
 * fields from the first chunk.
 */
using System;
using Intel.Alrovel.Common.Command;
using System.Collections.Generic;
using System.Linq;

namespace Intel.Alrovel.MessageBreaker.Core
{
    public class MessageQueueElement
    {
        private readonly List<Message> _chunkedMessages;
        private int _completeMessageSize;
        public Guid UserId { get; set; }

        private readonly Int32 _unMaskBytes = 0xFFFFF;

        public MessageQueueElement()
        {
            _chunkedMessages = new List<Message>();
        }

        public MessageQueueElement(int unMaskBytes)
        {
            _chunkedMessages = new List<Message>();
            _unMaskBytes = unMaskBytes;
        }

        public void ClearQueue()
        {
            _chunkedMessages.Clear();
            _completeMessageSize = 0;
        }

        public void AddMessage(Message msg)
        {
            // A chunk that would push the total past int.MaxValue is dropped and every chunk
            // already buffered is discarded, so the queue starts again empty. The test is written
            // as a subtraction so that it cannot overflow itself.
            if (msg.Data.Length > int.MaxValue - _completeMessageSize)
            {
                ClearQueue();
                return;
            }
            _chunkedMessages.Add(msg);
            _completeMessageSize += msg.Data.Length;
        }

        public Message ConstructCompleteMessage()
        {
            if (_chunkedMessages.Count > 0)
            {
                byte[] completeData = new byte[_completeMessageSize];
                int startPosition = 0;
                foreach (Message msg in _chunkedMessages)
                {
                    Array.Copy(msg.Data, 0, completeData, startPosition, msg.Data.Length);
                    startPosition += msg.Data.Length;
                }

                var first = _chunkedMessages.FirstOrDefault();
                if (first == null)
                    return null;

                Message msgCopy = CopyMessageInfo(first);
                // ANDing with the mask clears every bit outside it. With the defaults, the flags
                // 0x40000000 and 0x20000000 lie above 0xFFFFF, so the joined message gets back the
                // DataType it had before it was split.
                msgCopy.DataType = msgCopy.DataType & _unMaskBytes;
                msgCopy.Data = completeData;
                return msgCopy;
            }
            return null;
        }

        private Message CopyMessageInfo(Message msg)
        {
            return msg == null ? null : new Message
            {
                DataType = msg.DataType,
                Priority = msg.Priority,
                SourceId = msg.SourceId,
                SourceModuleId = msg.SourceModuleId,
                TargetId = msg.TargetId,
                TargetModuleId = msg.TargetModuleId
            };
        }
    }
}
