/*
 * Splits outgoing messages into size-limited chunks and reassembles incoming ones. BreakMessage
 * copies the header into each chunk, marks every data chunk with IncompleteMessageFlag and appends
 * one extra message marked with CompleteMessageFlag. IncomingNewMessage keeps one
 * MessageQueueElement per SourceId and adds each flagged chunk to it. On the completion marker it
 * joins the chunks, drops the queue and raises CompleteMessage. Messages carrying neither flag
 * pass straight through, and both sides must agree on the flags and MessageMaxSize.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.MessageBreaker.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.Alrovel.MessageBreaker
{
    public class MessageBreakerHelper : IMessageBreakerHelper, IMessageBreakerSender, IMessageBreakerListener
    {
        public EventHandler<Message> CompleteMessage { get; set; }
        public EventHandler<Message> IncompleteMessage { get; set; }

        public long MessageMaxSize { get; set; }

        public int IncompleteMessageFlag { get; } = 0x40000000;
        public int CompleteMessageFlag { get; } = 0x20000000;

        private readonly Int32 _unMaskBytes = 0xFFFFF;

        /// <summary>
        /// There is one reassembly queue per sender, keyed by SourceId only, so chunks of two
        /// messages from the same source sent at the same time land in the same queue.
        /// </summary>
        private readonly Dictionary<Guid, MessageQueueElement> _allQueueElements;
        private readonly object processMessageLock = new object();

        public MessageBreakerHelper(int messageMaxSize)
        {
            _allQueueElements = new Dictionary<Guid, MessageQueueElement>();
            MessageMaxSize = messageMaxSize;
        }

        /// <summary>
        /// The unmask value is passed to every new queue and must clear both flag bits, or
        /// reassembled messages keep the flags in DataType.
        /// </summary>
        public MessageBreakerHelper(int messageMaxSize, int incompleteMessageFlag, int completeMessageFlag, int unMaskFlag)
        {
            _allQueueElements = new Dictionary<Guid, MessageQueueElement>();

            MessageMaxSize = messageMaxSize;
            IncompleteMessageFlag = incompleteMessageFlag;
            CompleteMessageFlag = completeMessageFlag;
            _unMaskBytes = unMaskFlag;
        }

        public void IncomingNewMessage(Message message)
        {
            Message messsage = null;
            bool messageArrived = false;

            // This checks that all bits of the flag are set. It runs before the completion test,
            // so a message carrying both flags is buffered as a chunk.
            if (IncompleteMessageFlag == (message.DataType & IncompleteMessageFlag))
            {
                // A chunk with no data, or one larger than this side's MessageMaxSize, discards
                // everything already buffered for its source.
                if (message.Data == null || message.Data.Length > MessageMaxSize)
                {
                    _allQueueElements.Remove(message.SourceId);
                    return;
                }
                if (_allQueueElements.ContainsKey(message.SourceId))
                {
                    _allQueueElements[message.SourceId].AddMessage(message);
                }
                else
                {
                    _allQueueElements.Add(message.SourceId, new MessageQueueElement(_unMaskBytes));
                    _allQueueElements[message.SourceId].AddMessage(message);
                }
                // IncompleteMessage fires once for each chunk, with the raw chunk, before the
                // message is whole.
                if (IncompleteMessage != null && IncompleteMessage.GetInvocationList().Length > 0)
                {
                    IncompleteMessage(this, message);
                }
            }
            else if (CompleteMessageFlag == (message.DataType & CompleteMessageFlag))
            {
                MessageQueueElement queueElement;
                // A completion marker with no queue for its source is dropped without any event,
                // for example after an oversized chunk removed that queue.
                if (!_allQueueElements.TryGetValue(message.SourceId, out queueElement))
                {
                    return;
                }
                messageArrived = true;
                // The marker's own Data is ignored and the payload is rebuilt from the buffered
                // chunks. If the queue holds no chunks, the event receives null. The queue is then
                // removed, so the next chunk from this source starts fresh.
                messsage = queueElement.ConstructCompleteMessage();
                _allQueueElements.Remove(message.SourceId);
            }
            else
            {
                messageArrived = true;
                messsage = message;
            }

            if (messageArrived)
            {
                CompleteMessage(this, messsage);
            }
        }

        public List<Message> BreakMessage(Message message)
        {
            if (message.Data.Length > MessageMaxSize)
            {
                List<Message> messages = new List<Message>();
                // This is the number of data chunks, rounded up: 2500 bytes with a maximum of 1000
                // gives 2.5, so 3. The decimal division keeps integer division from truncating it
                // to 2.
                int messageCount = (int)Math.Ceiling((decimal)message.Data.Length / MessageMaxSize);
                int startPosition = 0;
                // The loop fills all but the last chunk with exactly MessageMaxSize bytes; in the
                // example that is two chunks of 1000.
                while (messages.Count != messageCount - 1)
                {
                    Message oldMessage = CopyMessageInfo(message);
                    oldMessage.DataType |= IncompleteMessageFlag;
                    oldMessage.Data = new byte[MessageMaxSize];
                    Array.Copy(message.Data, startPosition, oldMessage.Data, 0, oldMessage.Data.Length);
                    startPosition += oldMessage.Data.Length;
                    messages.Add(oldMessage);
                }
                Message lastMessage = CopyMessageInfo(message);
                lastMessage.DataType |= IncompleteMessageFlag;
                // The remainder goes into the last chunk, which still carries
                // IncompleteMessageFlag: 2500 - 1000 * 2 = 500 bytes. An exact multiple such as
                // 3000 leaves a full 1000.
                long sizeLeft = message.Data.Length - (MessageMaxSize * messages.Count);
                lastMessage.Data = new byte[sizeLeft];
                Array.Copy(message.Data, startPosition, lastMessage.Data, 0, lastMessage.Data.Length);
                messages.Add(lastMessage);
                // The final message carries only the header plus CompleteMessageFlag, with no Data
                // assigned. It tells the receiver to join the chunks, so the example yields four
                // messages.
                Message completeMessage = CopyMessageInfo(message);
                completeMessage.DataType |= CompleteMessageFlag;
                messages.Add(completeMessage);

                return messages;
            }
            // A message that fits is returned as the same object in a one-element list, with no
            // flags added.
            return new List<Message>(new Message[] { message });
        }

        /// <summary>
        /// Copies the header fields but not Data, so every chunk and the marker get their own
        /// Message.
        /// </summary>
        private Message CopyMessageInfo(Message msg)
        {
            return new Message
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
