/*
 * Reports weighted, multi-stage progress as newline-delimited JSON over a named pipe server, to a
 * client accepted by WaitForClient. Progress keeps the last percent of each stage and sends the
 * weighted total with every report. SmoothProgress drives one stage from a timer, so the total
 * keeps moving during a step of unknown length, and completes that stage on Stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using System.Timers;

using Timer = System.Timers.Timer;

namespace BriteZa.Bases;

internal class ProgressBase
{
    public class Progress : IDisposable
    {
        /// <summary>
        /// Maps each stage key to its weight; a stage adds its full weight at 100 percent, so
        /// weights that sum to 100 give a total in percent.
        /// </summary>
        private readonly Dictionary<string, double> _stages;
        private readonly Dictionary<string, double> _stagePercents = new();
        private readonly NamedPipeServerStream _server;
        /// <summary>
        /// Serializes reports, because SmoothProgress calls ReportProgress from timer threads.
        /// </summary>
        private readonly object _lock = new();
        private bool _isDisposed;

        public Progress(string pipeName, Dictionary<string, double> stages)
        {
            _stages = stages;
            _server = new(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
        }

        public void WaitForClient()
        {
            if (!_server.IsConnected)
                _server.WaitForConnection();
        }

        public void ReportProgress(string stageKey, string? description = null, double percent = 100)
        {
            lock (_lock)
            {
                if (!_stages.ContainsKey(stageKey))
                    throw new InvalidOperationException($"Stage '{stageKey}' does not exist.");

                // The percent is stored before the connection check, so reports made while no
                // client is connected still count toward later totals.
                percent = Math.Max(0, Math.Min(100, percent));
                _stagePercents[stageKey] = percent;
                if (!_server.IsConnected) return;
                // Stages never reported count as 0. For example, weights {a:30, b:70} with a at
                // 100 and b at 50 give 30 + 35 = 65, sent as "65.00".
                double Total = 0;
                foreach (var kvp in _stages)
                {
                    _stagePercents.TryGetValue(kvp.Key, out var p);
                    Total += kvp.Value * p / 100.0;
                }

                // Each message is one JSON object ending in "\n", with percent as a two-decimal
                // string and the stage key as the description when none is given. An IOException
                // from the pipe is ignored, so the caller keeps running.
                try
                {
                    string json = JsonSerializer.Serialize(
                        new
                        {
                            percent = Math.Round(Math.Min(100, Total), 2).ToString("F2"),
                            description = description ?? stageKey
                        }) + "\n";

                    byte[] bytes = Encoding.UTF8.GetBytes(json);
                    _server.Write(bytes, 0, bytes.Length);
                    _server.Flush();
                }
                catch (IOException)
                {

                }
            }
        }

        public void Dispose()
        {
            // Repeated calls dispose the pipe only once.
            if (!_isDisposed)
            {
                _server?.Dispose();
                _isDisposed = true;
            }
        }
    }

    public class SmoothProgress
    {
        Timer? timer;
        Stopwatch sw = new();

        Progress progress;
        string text;

        double seconds = 20.0;
        double startPercent;
        double maxPercent = 95.0;

        public SmoothProgress(Progress progress, string text, double seconds = 20.0, double startPercent = 0.0, double maxPercent = 95.0)
        {
            this.progress = progress;
            this.text = text;
            this.seconds = seconds;
            this.startPercent = startPercent;
            this.maxPercent = maxPercent;
        }

        public void Start()
        {
            sw.Restart();
            // Elapsed fires every 200 ms on a thread-pool thread.
            timer = new Timer(200);
            timer.Elapsed += (_, _) =>
            {
                // Ramps linearly from startPercent to maxPercent over the given seconds, then
                // holds at maxPercent; with the defaults, 10 s elapsed gives 10/20*95 = 47.5.
                var p = Math.Min(maxPercent, sw.Elapsed.TotalSeconds / seconds * (maxPercent - startPercent) + startPercent);
                progress.ReportProgress(text, null, p);
            };
            timer.Start();
        }

        public void Stop()
        {
            timer?.Stop();
            timer?.Dispose();
            sw.Stop();
            // The default percent of 100 marks the stage complete after the timer has stopped.
            progress.ReportProgress(text);
        }
    }
}
