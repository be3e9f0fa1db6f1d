using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.MessageBreaker;
using Xunit;

namespace Common.Tests
{
    public class MessageBreakerTests
    {
        [Fact]
        public void LargeMessageIsBrokenIntoChunksAndJoinedAgain()
        {
            var data = new byte[70000];
            new Random(1).NextBytes(data);
            var original = new Message { SourceId = Guid.NewGuid(), TargetModuleId = Guid.NewGuid(), DataType = 1234, Data = data };
            var sender = new MessageBreakerHelper(65535);
            var receiver = new MessageBreakerHelper(65535);
            var completed = new List<Message>();
            receiver.CompleteMessage += (s, m) => completed.Add(m);

            List<Message> chunks = sender.BreakMessage(original);
            Assert.Equal(3, chunks.Count); // 65535 + 4465 bytes, then the empty terminator
            foreach (var chunk in chunks)
                receiver.IncomingNewMessage(chunk);

            var joined = Assert.Single(completed);
            Assert.Equal(data, joined.Data);
            Assert.Equal(1234, joined.DataType);
            Assert.Equal(original.SourceId, joined.SourceId);
            Assert.Equal(original.TargetModuleId, joined.TargetModuleId);
        }

        [Fact]
        public void ChunksOfTwoSourcesAreJoinedSeparatelyAndAStrayTerminatorIsIgnored()
        {
            var breaker = new MessageBreakerHelper(100);
            var a = breaker.BreakMessage(new Message { SourceId = Guid.NewGuid(), Data = Enumerable.Repeat((byte)1, 250).ToArray() });
            var b = breaker.BreakMessage(new Message { SourceId = Guid.NewGuid(), Data = Enumerable.Repeat((byte)2, 150).ToArray() });
            var completed = new List<Message>();
            breaker.CompleteMessage += (s, m) => completed.Add(m);

            breaker.IncomingNewMessage(b[b.Count - 1]); // terminator before any chunk of b
            for (int i = 0; i < Math.Max(a.Count, b.Count); i++)
            {
                if (i < a.Count) breaker.IncomingNewMessage(a[i]);
                if (i < b.Count) breaker.IncomingNewMessage(b[i]);
            }

            Assert.Equal(2, completed.Count);
            Assert.Equal(Enumerable.Repeat((byte)2, 150), completed[0].Data);
            Assert.Equal(Enumerable.Repeat((byte)1, 250), completed[1].Data);
        }
    }
}
