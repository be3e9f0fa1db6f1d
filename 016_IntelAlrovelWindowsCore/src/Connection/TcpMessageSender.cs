/*
 * Sends queued messages over the owning connection's TLS stream from one dedicated worker thread.
 * Enqueue adds a message and wakes the worker through a one-slot semaphore. The worker drains the
 * queue and writes each message as a binary header plus payload, then waits at most 500 ms before
 * checking again. A send failure raises OnSendError, drops everything still queued and sends the
 * worker back to waiting.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Intel.Alrovel.Common.Command;

namespace Intel.Alrovel.Windows.Core.Connection
{
    public class TcpMessageSender : ITcpMessageSender, IDisposable
    {
        private Thread _worker;

        private readonly TcpUserConnection _user;

        /// <summary>
        /// The worker sets this just before it waits; UnlockSender releases only while it is true,
        /// so enqueues during draining add no wake-ups.
        /// </summary>
        private bool _isLocked;

        private readonly ConcurrentQueue<Message> _sendQueue = new ConcurrentQueue<Message>();

        private bool _running = true;

        /// <summary>
        /// Starts at zero with a maximum of one, so at most one wake-up can be pending for the
        /// worker.
        /// </summary>
        private readonly Semaphore _execSemaphore = new Semaphore(0, 1);
        private readonly object _lockTcpMessageSender = new object();
        /// <summary>
        /// Serializes whole-frame writes and flushes so two frames never interleave on the stream.
        /// </summary>
        private readonly object _sslStreamWrapperAccessLocker = new object();

        public TcpMessageSender(TcpUserConnection user)
        {
            _user = user;
        }

        public event EventHandler<ISendMessageErrorArgs> OnSendError;

        public int QueueLength => _sendQueue.Count;

        public void Start()
        {
            // _running starts true, so the first call also takes this branch; any earlier worker
            // is aborted before a new one is created.
            if (_running)
            {
                _running = false;
                _worker?.Abort();
            }

            _running = true;
            _worker = ThreadManager.Instance.CreateThread(SendWorker, "CF Command Sender Thread"); ;
            _worker.Start();
        }

        public void Stop()
        {
            // Does not wake the worker; the loop sees the cleared flag once its current wait of up
            // to 500 ms ends.
            _running = false;
        }

        public void CleanQueue()
        {
            while (_sendQueue.TryDequeue(out _))
            { }
        }

        public void Enqueue(Message message)
        {
            _sendQueue.Enqueue(message);
            UnlockSender();
        }

        #region Private methods

        private void LockSender()
        {
            _isLocked = true;
            try
            {
                // The 500 ms timeout limits how long a queued message waits when no release
                // reaches the worker, and lets the loop recheck _running.
                _execSemaphore.WaitOne(500);
            }
            catch (ThreadAbortException)
            {
                //swallow thread aborted exception 
                // no sense to log, because it is normal course of actions for STOP event
            }
            catch (ObjectDisposedException)
            {   // swallow disposed exception during stuch in  _execSemaphore.WaitOne()
                // sender/worker does not matter any more
            }
        }

        private void UnlockSender()
        {

            // Releases only while the worker is marked waiting; a release beyond the count of one is ignored.
            lock (_lockTcpMessageSender)
            {
                if (_isLocked)
                {
                    _isLocked = false;
                    try
                    {
                        _execSemaphore.Release();
                    }
                    catch (SemaphoreFullException)
                    {
                        // A release is already pending, so the worker will wake anyway.
                    }
                }
            }
        }

        private void SendMessage(Message message)
        {
            lock (_sslStreamWrapperAccessLocker)
            {
                var ptr = 0;
                // Frame layout: a 4-byte priority, then four GUIDs, a 4-byte data type, a 4-byte
                // payload length and the payload, with integers in platform byte order. A 10-byte
                // payload gives an array of HeaderSize + 10 bytes; null Data gives HeaderSize
                // bytes and a length field of 0.
                var data = new byte[MessageConstants.HeaderSize + (message.Data?.Length ?? 0)];
                Array.Copy(BitConverter.GetBytes((int)message.Priority), 0, data, 0, sizeof(int));
                ptr += sizeof(int);
                Array.Copy(message.SourceId.ToByteArray(), 0, data, sizeof(int), MessageConstants.SizeOfGuid);
                ptr += MessageConstants.SizeOfGuid;
                Array.Copy(message.SourceModuleId.ToByteArray(), 0, data, ptr, MessageConstants.SizeOfGuid);
                ptr += MessageConstants.SizeOfGuid;
                Array.Copy(message.TargetId.ToByteArray(), 0, data, ptr, MessageConstants.SizeOfGuid);
                ptr += MessageConstants.SizeOfGuid;
                Array.Copy(message.TargetModuleId.ToByteArray(), 0, data, ptr, MessageConstants.SizeOfGuid);
                ptr += MessageConstants.SizeOfGuid;
                Array.Copy(BitConverter.GetBytes(message.DataType), 0, data, ptr, sizeof(int));
                ptr += sizeof(int);

                int messageDataSize;
                if (message.Data != null)
                {
                    messageDataSize = message.Data.Length;
                    Array.Copy(BitConverter.GetBytes(message.Data.Length), 0, data, ptr, sizeof(int));
                }
                else
                {
                    messageDataSize = 0;
                    Array.Copy(BitConverter.GetBytes(0), 0, data, ptr, sizeof(int));
                }
                ptr += sizeof(int);
                if (message.Data != null)
                {
                    Array.Copy(message.Data, 0, data, ptr, messageDataSize);
                }

                // Flushing after each whole frame pushes the message out before the next one is
                // dequeued.
                _user.SslStreamWrapper.Write(data, 0, data.Length);
                _user.SslStreamWrapper.Flush();
            }
        }

        private void SendWorker()
        {
            while (_running)
            {
                while (true)
                {
                    Message message;
                    if (!_sendQueue.TryDequeue(out message))
                    {
                        break;
                    }
                    try
                    {
                        SendMessage(message);
                    }
                    catch (Exception ex)
                    {
                        // After the error is reported, the remaining messages are discarded and
                        // the inner loop ends, so nothing is retried.
                        OnSendError?.Invoke(this, new SendMessageErrorArgs(_user, ex));
                        CleanQueue();
                        break;
                    }
                }
                LockSender();
            }
        }
        #endregion

        public void Dispose()
        {
            // A worker blocked in WaitOne may then get ObjectDisposedException, which LockSender
            // swallows.
            _execSemaphore?.Dispose();
        }
    }
}
