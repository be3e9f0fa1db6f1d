/*
 * Routes hub messages through four in-memory priority queues (core, high, normal, low) and hands
 * them out one at a time. Producers call TryEnqueueMessage, TrySendMessage or
 * TryBreakAndEnqueueMessage, and each accepted message raises MessageAvailable. Consumers then
 * pull from NextAvailableMessage, which serves queues in priority order, with a per-queue ratio
 * counter that lets lower queues through periodically. OnConfigurationLoaded reapplies the
 * configured size limit and ratio, and the size limit is also pushed to the message breaker so
 * that split parts fit the queues.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.MessageBreaker;
using Intel.Alrovel.Utilities;
using Intel.Alrovel.Windows.Core.Command.Connection;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Utils;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
	/// <summary>
	/// Message router for Hub using queue
	/// </summary>
	public class HubQueueMessageRouter : MarshalByRefObjectBase, IMessageRouter, IMessageSender
	{
		/// <summary>
		/// Event triggered when messageis available
		/// </summary>
		public event EventHandler MessageAvailable;

		/// <summary>
		/// Indicate if messages available
		/// </summary>
		public bool IsMessageAvailable
		{
			// True when at least one of the four queues holds a message; the grouping is
			// equivalent to testing each queue for non-emptiness.
			get { return (!(CoreMessageQueueModel.Queue.IsEmpty && HighMessageQueueModel.Queue.IsEmpty && NormalMessageQueueModel.Queue.IsEmpty)) || (!LowMessageQueueModel.Queue.IsEmpty); }
		}

		/// <summary>
		/// Get the next message in queue
		/// </summary>
		public Message NextAvailableMessage
		{
			get
			{
				// The lock serializes consumers, so the RatioCounter read and increment inside
				// TryDequeueMessage never race between two readers.
				lock (_syncNextAvailableMessage)
				{
					// Counts passes in which no queue yielded a message. A pass can come up empty
					// when a non-empty queue has just hit its ratio, so the next pass usually
					// succeeds.
					var failed = 0;
					while (IsMessageAvailable)
					{
						Message message;

						// Queues are tried strictly from core down to low. A lower queue is
						// reached only when every higher queue is empty, is at its ratio limit
						// (and has just reset), or has an invalid ratio.
						if (TryDequeueMessage(CoreMessageQueueModel, out message))
						{
							return message;
						}

						if (TryDequeueMessage(HighMessageQueueModel, out message))
						{
							return message;
						}

						if (TryDequeueMessage(NormalMessageQueueModel, out message))
						{
							return message;
						}

						if (TryDequeueMessage(LowMessageQueueModel, out message))
						{
							return message;
						}

						// The check runs before the increment, so the loop gives up on the fifth
						// empty pass. This happens, for example, when the only non-empty queue has
						// a ratio below 1.
						if (failed == 4)
						{
							HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, "At NextAvailableMessage: Unexpected error in dequeue message");
							break;
						}

						failed++;
					}
					// Returned when every queue is empty or after the failed-pass limit. Callers
					// such as ClearMessages treat null as a stop signal.
					return null;
				}
			}
		}

		/// <summary>
		/// Message queue model for core messages.
		/// </summary>
		/// <remarks>
		/// Note: Ratio value for this queue model is not updated.
		/// </remarks>
		public MessageQueueModel CoreMessageQueueModel { get; }

		/// <summary>
		/// Message queue model for high messages
		/// </summary>
		public MessageQueueModel HighMessageQueueModel { get; }

		/// <summary>
		/// Message queue model for normal messages
		/// </summary>
		public MessageQueueModel NormalMessageQueueModel { get; }

		/// <summary>
		/// Message queue model for low messages.
		/// </summary>
		public MessageQueueModel LowMessageQueueModel { get; }

		/// <summary>
		/// Current message size for queue high and normal
		/// </summary>
		public int CurrentMessageSize { get; set; }

		/// <summary>
		/// Message breaker for sending messages
		/// </summary>
		public IMessageBreakerSender MessageBreakerSender { get; }

		/// <inheritdoc />
		public int MessageSize => CurrentMessageSize;

		/// <summary>
		/// Lock object used only by NextAvailableMessage.
		/// </summary>
		private readonly Object _syncNextAvailableMessage = new Object();

		#region CONSTRUCTOR
		/// <summary>
		/// Constructor of <see cref="HubQueueMessageRouter"/> class.
		/// </summary>
		/// <param name="messageBreakerSender">Instance of <see cref="IMessageBreakerSender"/>.</param>
		public HubQueueMessageRouter(IMessageBreakerSender messageBreakerSender)
		{
			MessageBreakerSender = messageBreakerSender ?? throw new ArgumentNullException(nameof(messageBreakerSender));

			// Core ratio is int.MaxValue and AssignRatio never changes it, so core messages are
			// effectively always served before anything else.
			CoreMessageQueueModel = new MessageQueueModel
			{
				Queue = new ConcurrentQueue<Message>(),
				QueueCapacity = int.MaxValue,
				MinQueueCapacity = 4,
				MaxQueueCapacity = int.MaxValue,
				MessageSize = 100 * 1024 * 1024,
				MinMessageSize = 16 * 1024,
				MaxMessageSize = 100 * 1024 * 1024,
				Ratio = int.MaxValue,
				RatioCounter = 0
			};

			// With a ratio of 4, four high messages are dequeued in a row. On the fifth call the
			// counter resets and control falls through to the normal queue, letting one normal
			// message through.
			HighMessageQueueModel = new MessageQueueModel
			{
				Queue = new ConcurrentQueue<Message>(),
				QueueCapacity = 16,
				MinQueueCapacity = 4,
				MaxQueueCapacity = 256,
				MessageSize = 64 * 1024 - 1,
				MinMessageSize = 16 * 1024,
				MaxMessageSize = 1024 * 1024,
				Ratio = 4,
				RatioCounter = 0
			};

			NormalMessageQueueModel = new MessageQueueModel
			{
				Queue = new ConcurrentQueue<Message>(),
				QueueCapacity = 16,
				MinQueueCapacity = 4,
				MaxQueueCapacity = 256,
				MessageSize = 64 * 1024 - 1,
				MinMessageSize = 16 * 1024,
				MaxMessageSize = 1024 * 1024,
				Ratio = 4,
				RatioCounter = 0
			};

			// Low keeps an int.MaxValue ratio, so it is served only when the three higher queues
			// yield nothing in a pass.
			LowMessageQueueModel = new MessageQueueModel
			{
				Queue = new ConcurrentQueue<Message>(),
				QueueCapacity = 16,
				MinQueueCapacity = 4,
				MaxQueueCapacity = 256,
				MessageSize = 64 * 1024 - 1,
				MinMessageSize = 16 * 1024,
				MaxMessageSize = 1024 * 1024,
				Ratio = int.MaxValue,
				RatioCounter = 0
			};
			//Default value
			CurrentMessageSize = 64 * 1024 - 1;
			// Keeps the breaker's split size equal to the queue size limit, so broken parts pass
			// the length check in TryEnqueueMessage.
			MessageBreakerSender.MessageMaxSize = CurrentMessageSize;
		}
		#endregion
		#region IMessageRouter implementation

		/// <inheritdoc />
		public bool TryEnqueueMessage(Message message)
		{
			switch (message.Priority)
			{
				case MessagePriority.Core:
					// Core-priority messages are accepted only from the core module id. This queue
					// has no length or capacity check.
					if (message.SourceModuleId != MessageConstants.CoreId) return false;

					CoreMessageQueueModel.Queue.Enqueue(message);
					MessageAvailable?.Invoke(this, EventArgs.Empty);
					return true;

				case MessagePriority.High:
					// Messages larger than the queue's MessageSize (65535 bytes by default) are
					// rejected outright rather than waited on.
					if (message.Data.Length > HighMessageQueueModel.MessageSize)
					{
						HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, $"At TryEnqueueMessage> Invalid message data length. Given value: {message.Data.Length}");
						return false;
					}

					// Capacity defaults to 16. When the queue is full, the message is dropped with
					// a warning and the switch falls through to return false.
					if (HighMessageQueueModel.Queue.Count < HighMessageQueueModel.QueueCapacity)
					{
						HighMessageQueueModel.Queue.Enqueue(message);
						MessageAvailable?.Invoke(this, EventArgs.Empty);
						return true;
					}

					HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"At TryEnqueueMessage> High queue is full. Messages inside queue: {HighMessageQueueModel.Queue.Count}");
					break;

				case MessagePriority.Normal:
					if (message.Data.Length > NormalMessageQueueModel.MessageSize)
					{
						HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, $"At TryEnqueueMessage> Invalid message data length. Given value: {message.Data.Length}");
						return false;
					}

					if (NormalMessageQueueModel.Queue.Count < NormalMessageQueueModel.QueueCapacity)
					{
						NormalMessageQueueModel.Queue.Enqueue(message);
						MessageAvailable?.Invoke(this, EventArgs.Empty);
						return true;
					}

					HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"At TryEnqueueMessage> Normal queue is full. Messages inside queue: {NormalMessageQueueModel.Queue.Count}");
					break;

				case MessagePriority.Low:
					if (message.Data.Length > LowMessageQueueModel.MessageSize)
					{
						HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, $"At TryEnqueueMessage> Invalid message data length. Given value: {message.Data.Length}");
						return false;
					}

					if (LowMessageQueueModel.Queue.Count < LowMessageQueueModel.QueueCapacity)
					{
						LowMessageQueueModel.Queue.Enqueue(message);
						MessageAvailable?.Invoke(this, EventArgs.Empty);
						return true;
					}

					HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"At TryEnqueueMessage> Low queue is full. Messages inside queue: {LowMessageQueueModel.Queue.Count}");
					break;
			}
			// Also reached for any priority not handled by the switch.
			return false;
		}

		/// <summary>
		/// Break and try enqueue message
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="messageGotBroken">Indicate if message got broken</param>
		/// <returns>Success</returns>
		public bool TryBreakAndEnqueueMessage(Message message, out bool messageGotBroken)
		{
			messageGotBroken = false;

			try
			{
				// A null result means no split was needed, and the original message is enqueued
				// whole.
				var messages = MessageBreakerSender.BreakMessage(message);

				if (messages == null)
				{
					TryEnqueueMessage(message);
				}
				else
				{
					messageGotBroken = true;
					foreach (var messagePart in messages)
					{
						TryEnqueueMessage(messagePart);
					}
				}

				// True only means no exception was thrown. The individual TryEnqueueMessage
				// results are not checked, so a part rejected for size or a full queue still
				// yields true here.
				return true;
			}
			catch (Exception e)
			{
				HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At TryBreakAndEnqueueMessage", e);
			}
			return false;
		}

		/// <inheritdoc />
		public bool TrySendMessage(Message message)
		{
			// Enqueues without breaking, so an oversized message is rejected rather than split.
			return TryEnqueueMessage(message);
		}

		#endregion

		/// <summary>
		/// Called when the configuration loaded
		/// </summary>
		public void OnConfigurationLoaded(object sender, EventArgs eventArgs)
		{
			// Applies the configured size limit first, then the ratio. Each step returns early
			// when its value is unchanged.
			AssignMessageSize();
			AssignRatio();
		}

		/// <summary>
		/// Clear all the messages waiting
		/// </summary>
		public void ClearMessages()
		{
			// Dequeues and discards messages until the queues are empty. It stops early if
			// NextAvailableMessage gives up and returns null, which can leave messages queued.
			while (IsMessageAvailable)
			{
				if (NextAvailableMessage == null) return;
			}
		}

		/// <summary>
		/// Try to dequeue message from queue
		/// </summary>
		/// <param name="messageQueueModel">The queue to dequeue message from</param>
		/// <param name="message">The message to get from queue</param>
		/// <returns>Success</returns>
		private bool TryDequeueMessage(MessageQueueModel messageQueueModel, out Message message)
		{
			message = null;

			// A ratio below 1 makes the queue unservable, and every call logs an error.
			if (messageQueueModel.Ratio < 1)
			{
				HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name,
					$"At TryDequeueMessage> Invalid ratio value. Must be higher than zero. Given value: {messageQueueModel.Ratio}");
				return false;
			}

			if (!messageQueueModel.Queue.IsEmpty)
			{
				// RatioCounter counts consecutive dequeues from this queue across calls. It is
				// reset only when it reaches Ratio while the queue still holds messages, not when
				// the queue empties.
				if (messageQueueModel.RatioCounter < messageQueueModel.Ratio)
				{
					var success = messageQueueModel.Queue.TryDequeue(out message);
					if (success)
					{
						messageQueueModel.RatioCounter++;
						return true;
					}
				}
				else
				{
					// Returning false after the reset hands this turn to the next lower queue. The
					// following call starts a fresh run of up to Ratio messages.
					messageQueueModel.RatioCounter = 0;
				}
			}
			return false;
		}

		/// <summary>
		/// Will update queue model with current ratio value
		/// </summary>
		private void AssignRatio()
		{
			// Reads MessageQueueRatio with a default of 1. With 1, high and normal alternate
			// whenever both have messages: one high, then the counter resets and one normal goes
			// through.
			var currentRatio = (int)CommonProcedures.GetHubConfigurationLongPropertyValue("MessageQueueRatio", 1L, null);
			if (HighMessageQueueModel.Ratio == currentRatio && NormalMessageQueueModel.Ratio == currentRatio) return;

			// Only the high and normal ratios are changed. Existing RatioCounter values are kept.
			HighMessageQueueModel.Ratio = NormalMessageQueueModel.Ratio = currentRatio;

			HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"Configuration updated> MessageQueueRatio value has been modified for high and normal queues. Given value: {currentRatio}");
		}

		/// <summary>
		/// Will update queue model with current message size value.
		/// </summary>
		private void AssignMessageSize()
		{
			// The change test compares against CurrentMessageSize, not against each queue's own
			// MessageSize.
			var currentMessageSize = (int)CommonProcedures.GetHubConfigurationLongPropertyValue("MessageMaxSize", 16L * 1024, 1024L * 1024);
			if (CurrentMessageSize == currentMessageSize) return;

			// Core keeps its separate 100 MiB limit, which TryEnqueueMessage does not check.
			HighMessageQueueModel.MessageSize = NormalMessageQueueModel.MessageSize = LowMessageQueueModel.MessageSize = currentMessageSize;

			HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"Configuration updated> MessageMaxSize value has been modified for high, normal and low queues. Given value: {currentMessageSize}");

			CurrentMessageSize = currentMessageSize;
			// Pushed to the breaker after the queues are updated, so later splits use the new
			// limit.
			MessageBreakerSender.MessageMaxSize = CurrentMessageSize;
		}
	}
}
