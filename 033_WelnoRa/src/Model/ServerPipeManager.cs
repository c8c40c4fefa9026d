/*
 * Carries update-progress messages to a peer process over a named pipe and reads its replies,
 * through one lazily created instance. The constructor connects to the pipe named in LocalConfig
 * and, only if that succeeds, starts a consumer task that drains _writeQueue. WriteAsync enqueues
 * for that consumer, while Write waits for the queue to empty and then writes directly. A write or
 * read failure disposes the queue and the pipe and cancels the consumer, after which every write
 * is dropped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Pipes;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using System.IO;


namespace WelnoRa.Model
{
    class ServerPipeManager
    {
        /// <summary>
        /// Each value goes out as decimal text in front of the payload: DownLoadSuccess is 4, so
        /// the text "ok" is sent as "4ok". ReStartDownLoad (5) is also the reply that
        /// Service.Update waits for.
        /// </summary>
        public enum MsgType
        {
            BeginDownLoad = 0,
            InDownLoad,
            DownLoadErrorNet,
            DownLoadErrorDisk,
            DownLoadSuccess,
            ReStartDownLoad,
        }

        private static Lazy<ServerPipeManager> lazyInstance = new Lazy<ServerPipeManager>(() => new ServerPipeManager());
        private Task _consumerTask;

        /// <summary>
        /// Stays null when no pipe name is configured, and HandleWriteFailure sets it back to null.
        /// If Connect throws, it remains an unconnected stream.
        /// </summary>
        private NamedPipeClientStream clientPipe = null;
        private BlockingCollection<byte[]> _writeQueue = new BlockingCollection<byte[]>();
        /// <summary>
        /// Only HandleWriteFailure cancels this, and it is never recreated, so a stopped consumer
        /// is not restarted.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly object _lockObj = new object();
        private ServerPipeManager()
        {
            if (LocalConfig.Instance.PipeName != null)
            {
                try
                {
                    clientPipe = new NamedPipeClientStream(".", LocalConfig.Instance.PipeName, PipeDirection.InOut);
                    // Waits up to 5000 ms for the server end. A timeout throws, is logged below,
                    // and no consumer is started.
                    clientPipe.Connect(5000);

                    StartConsumerThread();
                }
                catch (Exception ex)
                {
                    Logger.Log("create NamePipe " + LocalConfig.Instance.PipeName + " exception: " + ex.Message);
                }
            }
        }


        public static ServerPipeManager Instance
        {
            get { return lazyInstance.Value; }
        }

        public bool PipeConnect()
        {
            if (clientPipe == null || !clientPipe.IsConnected)
            {
                return false;
            }
            return true;
        }


        private void StartConsumerThread()
        {
            _consumerTask = Task.Factory.StartNew(() => ProcessQueueAsync(_cts.Token), _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        private async Task ProcessQueueAsync(CancellationToken ct)
        {
            try
            {
                // Blocks until a buffer is added or ct is cancelled. Cancellation surfaces as the
                // OperationCanceledException caught below as the normal exit.
                foreach (var data in _writeQueue.GetConsumingEnumerable(ct))
                {
                    if (!PipeConnect())
                    {
                        // 处理客户端断开情况
                        Console.WriteLine("客户端未连接，数据被丢弃");
                        // Buffers taken while the pipe is down are discarded, not put back.
                        continue;
                    }

                    try
                    {
                        await clientPipe.WriteAsync(data, 0, data.Length, ct);
                        await clientPipe.FlushAsync(ct); // 确保立即发送
                    }
                    catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is OperationCanceledException)
                    {
                        Logger.Log("Write Pipe exception: " + ex.Message);
                        HandleWriteFailure();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // 正常退出
            }
        }

        /// <summary>
        /// Returns at once: it prefixes the type number, encodes as UTF-8 and enqueues. Example:
        /// InDownLoad (1) with "50" enqueues the bytes of "150".
        /// </summary>
        public void WriteAsync(string msg, MsgType type)
        {
            if (PipeConnect())
            {
                msg = ((int)type).ToString() + msg;
                byte[] buffer = Encoding.UTF8.GetBytes(msg);
                _writeQueue.Add(buffer);
            }
            else
            {
                Console.WriteLine("客户端未连接，忽略写入");
            }
        }

        public void Write(string msg, MsgType type)
        {
            // Spins until the consumer has taken every queued buffer, so this direct write follows
            // earlier WriteAsync messages.
            while (_writeQueue.Count != 0)
            {
                continue;
            }

            if (PipeConnect())
            {
                msg = ((int)type).ToString() + msg;
                Byte[] data = Encoding.UTF8.GetBytes(msg);
                clientPipe.Write(data, 0, data.Length);
            }
            else
            {
                Console.WriteLine("客户端未连接，忽略写入");
            }
        }

        /// <summary>
        /// Does one Read of up to data.Length bytes and returns the count, or 0 when the pipe is
        /// down or the read threw. A zero-byte read on a pipe that is no longer connected, or an
        /// exception, shuts the WPF application down. An exception also releases the pipe.
        /// </summary>
        public int Read(Byte[] data)
        {
            if (PipeConnect())
            {
                try
                {
                    int readLen = clientPipe.Read(data, 0, data.Length);
                    if (readLen == 0 && !clientPipe.IsConnected)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Application.Current.Shutdown();
                        });
                    }

                    return readLen;
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is OperationCanceledException)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Application.Current.Shutdown();
                    });

                    Console.WriteLine("读取失败: " + ex.Message);
                    HandleWriteFailure();
                }
            }

            return 0;
        }

        // 失败处理方法
        private void HandleWriteFailure()
        {
            // The queue swap and the pipe release happen together under the lock. The token is
            // cancelled after the lock is released.
            lock (clientPipe)
            {
                var oldQueue = _writeQueue;
                _writeQueue = new BlockingCollection<byte[]>();
                oldQueue.Dispose();

                // 释放旧连接
                clientPipe?.Dispose();
                clientPipe = null;
            }

            // 停止当前消费者线程
            _cts.Cancel();
        }
    }
}
