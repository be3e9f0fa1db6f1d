using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Xunit;

namespace Common.Tests
{
    public class CommandSerializerTests
    {
        public class NoteCommand : CommandBase
        {
            public NoteCommand() : base(null) { }
            public NoteCommand(ICommandSerializer serializer) : base(serializer) { }
            public Guid Id { get; set; }
            public string Text { get; set; }
            public MessagePriority Priority { get; set; }

            public override Message ToMessage() => new Message { Priority = Priority, DataType = 7, Data = CommandSerializer.Serialize(this) };
            public override string PrintObject() => Text;
        }

        [Theory]
        [InlineData(typeof(JsonCommandSerializer))]
        [InlineData(typeof(BsonCommandSerializer))]
        public void CommandTravelsThroughAMessageAndBack(Type serializerType)
        {
            var serializer = (ICommandSerializer)Activator.CreateInstance(serializerType);
            var command = new NoteCommand(serializer) { Id = Guid.NewGuid(), Text = "héllo", Priority = MessagePriority.High };

            Message message = command.ToMessage();
            var back = serializer.Deserialize<NoteCommand>(message.Data);

            Assert.Equal(command.Id, back.Id);
            Assert.Equal("héllo", back.Text);
            Assert.Equal(MessagePriority.High, back.Priority);
            Assert.Null(back.CommandSerializer);
        }
    }
}
