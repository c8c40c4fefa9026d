// Stand-in for Pelrilin.NamedPipeServer: a named pipe (System.IO.Pipes) on which the host reads
// the dialog's messages, one a line. A "close|..." message ends the dialog's process once sent.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace Pelrilin
{
    public class NamedPipeServer
    {
        readonly string pipeName;

        public NamedPipeServer(string pipeName) { this.pipeName = pipeName; }

        /// <summary>Messages for the host, sent in order once it has connected.</summary>
        public BlockingCollection<string> _QuestMsg { get; } = new BlockingCollection<string>();

        /// <summary>Opens the pipe and sends the messages from a background thread.</summary>
        public void CreateServer()
        {
            var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1);
            new Thread(() => Serve(pipe)) { IsBackground = true }.Start();
        }

        void Serve(NamedPipeServerStream pipe)
        {
            pipe.WaitForConnection();
            var writer = new StreamWriter(pipe) { AutoFlush = true };
            foreach (var message in _QuestMsg.GetConsumingEnumerable())
            {
                writer.WriteLine(message);
                if (message.StartsWith("close|"))
                {
                    pipe.Dispose();
                    Environment.Exit(0);
                }
            }
        }
    }
}
