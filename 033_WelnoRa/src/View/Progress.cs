/*
 * Moves a view model's download percentage forward on a timer, inside a sub-range of the whole
 * bar. The timer starts in the constructor, but each tick does nothing until Start is called. Each
 * tick picks one of three sources: a slow creep capped at 5 while a named-pipe connection is being
 * made, the last "progress" value read from the connected pipe, or a plain +1 per tick up to 99
 * when there is no pipe. connectToPipe runs the connection on a worker task, and the
 * pipeConnecting flag, guarded by pipeLock, tells the timer thread which mode applies.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Pipes;

namespace WelnoRa.View
{
    public class Progress : IDisposable
    {
        private System.Threading.Timer timer = null;
        /// <summary>
        /// Fractions of the whole bar that this phase fills; the defaults 0 and 1 give it the full
        /// bar.
        /// </summary>
        private float startRegion = 0;
        private float endRegion = 1;
        /// <summary>
        /// Local progress for this phase on a 0–100 scale, mapped into the region on every tick.
        /// </summary>
        private int progress = 0;
        private bool bStart = false;
        private string pipeName = "InstallPatches";
        private NamedPipeClientStream pipeClient = null;
        private bool pipeConnecting = false;
        private readonly object pipeLock = new object();

        public Progress(DownloadControlViewModel viewModel, int period = 200)
        {
            // A due time of 0 fires the first tick at once, and later ticks follow every period
            // milliseconds (default 200) on a thread-pool thread; ticks return early until Start
            // sets bStart.
            timer = new System.Threading.Timer(TimerCallback, viewModel, 0, period);
        }
        public float StartRegion { get => startRegion; set => startRegion = value; }
        public float EndRegion { get => endRegion; set => endRegion = value; }
        public int CurrentProgress { get => progress; set => progress = value; }

        public void connectToPipe()
        {
            try
            {
                // set connecting status before run
                lock (pipeLock) 
                {
                    // The flag is raised before the worker starts, so ticks from now on use the
                    // capped-at-5 mode and do not read a half-made client.
                    pipeConnecting = true; 
                }

                //if pipe already connected dispose it
                if (pipeClient != null && pipeClient.IsConnected)
                {
                    // An existing connected client is dropped so the new task can replace it with
                    // a fresh connection.
                    pipeClient.Dispose();
                    pipeClient = null;
                }
  
                // create connect thread
                Task.Run(() =>
                {
                    try
                    {
                        // "." means the local machine; the client only reads from the pipe.
                        pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.In);
                        // If this times out, pipeClient stays set but not connected, so later
                        // ticks fall through to the plain +1 mode.
                        pipeClient.Connect(10000);   // wait up to 10 seconds timeout
              
                        Model.Logger.Log("Successfully connected to pipe: " + pipeName);

                        // set connection status
                        lock (pipeLock)
                        {
                            pipeConnecting = false;
                        }
                    }
                    catch (TimeoutException)
                    {
                        Model.Logger.Log("Connection timeout for pipe: " + pipeName);
                        lock (pipeLock)
                        {
                            pipeConnecting = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Model.Logger.Log("connect To Progress Pipe: " + pipeName + ", error: " + ex.Message);
                        lock (pipeLock)
                        {
                            pipeConnecting = false;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Model.Logger.Log("Error starting connection thread: " + ex.Message);
                lock (pipeLock)
                {
                    pipeConnecting = false;
                }
            }
        }

        private bool PipeConnecting()
        {
            lock (pipeLock)
            {
                return pipeConnecting;
            }
        }

        private static string ExtractValue(string json, string key)
        {
            // find last key
            int lastIndex = json.LastIndexOf(key);
            // If the key is missing, the method returns "N/A"; double.TryParse then fails and
            // reports 0.
            if (lastIndex == -1) return "N/A";

            // Moves the index to the first character after the key, which includes the opening
            // quote of the value.
            lastIndex += key.Length;
            // find next " position
            int endIndex = json.IndexOf("\"", lastIndex);
            if (endIndex == -1) return "N/A";

            return json.Substring(lastIndex, endIndex - lastIndex);
        }
        
        private double getProgressByPipe()
        {
            double progress = 0;
            if (pipeClient != null && pipeClient.IsConnected)
            {
                // receive all data at once
                var buffer = new byte[4096]; 
                // Reads once into the 4096-byte buffer, so only this chunk is decoded.
                // ExtractValue uses LastIndexOf, so the newest value in the chunk wins.
                int bytesRead = pipeClient.Read(buffer, 0, buffer.Length);
                string data = Encoding.UTF8.GetString(buffer, 0, bytesRead);

                // get last progress values
                if (!string.IsNullOrWhiteSpace(data))
                {
                    string result = ExtractValue(data, "\"progress\":\"");
                    Model.Logger.Log("progress: " + result );
                    double.TryParse(result, out progress);
                }
            }
            return progress;
        }
        private void TimerCallback(object state)
        {
            if (!bStart)
                return;
            DownloadControlViewModel viewModel = (DownloadControlViewModel)state;

            if (PipeConnecting())
            {
                // Climbs by 1 per tick while connecting but stops at 5. For example, 3 becomes 4,
                // and 5 stays at 5.
                progress =  (progress + 1 > 5) ? 5 : (progress + 1);
            }
            else if (pipeClient != null && pipeClient.IsConnected)
            {
                // Maps pipe progress 0–100 onto 5–100 by scaling it by 0.95. For example, 50
                // becomes 5 + (int)47.5 = 52, and 100 becomes 100.
                int now = 5 + (int)(getProgressByPipe() * 9.5 / 10);
                // Local progress never moves backwards, so a failed parse, which reads as 0 and
                // gives 5, leaves the earlier value in place.
                progress = now > progress ? now : progress;
            }
            else
            {
                // With no pipe, the bar creeps by 1 per tick and stops at 99, so it never shows
                // done on its own.
                if (progress < 99)
                    progress++;
            }
            // Places local progress inside the region. For example, with start 0.2, end 0.6 and
            // progress 50, the result is 20 + 50 × 0.4 = 40.
            viewModel.DownloadProgress = (int)(100 * startRegion + progress * (endRegion - startRegion));

        }
        /// <summary>
        /// clear progress
        /// </summary>
        public void ResetCurrentProgress()
        {
            progress = 0;
        }
        /// <summary>
        /// After being called, the progress bar will be updated over time otherwise nothing will be done.
        /// </summary>
        public void Start()
        {
            bStart = true;
        }
        public void Dispose()
        {
            // Stops further timer ticks.
            timer.Dispose();
        }
    }
}
