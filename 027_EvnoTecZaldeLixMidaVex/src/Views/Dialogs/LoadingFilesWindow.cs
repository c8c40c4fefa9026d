using System.Windows;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Dialogs
{
    /// <summary>
    /// The progress of reading the drawings (file n of m) with a Stop button, which cancels the extraction
    /// through the progress events. Closed by the wizard when the work ends.
    /// </summary>
    public class LoadingFilesWindow : DialogWindowBase
    {
        private readonly ProgressDialogOptions _options;
        private readonly TextBlock _file = new TextBlock { MinWidth = 360 };
        private readonly ProgressBar _bar = new ProgressBar { Height = 16, Margin = new Thickness(0, 6, 0, 6) };
        private readonly TextBlock _status = new TextBlock();
        private volatile bool _stopRequested;
        private bool _internalClose;

        public LoadingFilesWindow(ProgressDialogOptions options) : base((options ?? new ProgressDialogOptions()).WindowTitle)
        {
            _options = options ?? new ProgressDialogOptions();
            _file.Text = _options.EmptyFileLabel;
            Add(_file);
            Add(_bar);
            Add(_status);
            AddButton(_options.StopButtonLabel, (s, e) => _stopRequested = true);
            Closing += (s, e) =>
            {
                if (!_internalClose)
                {
                    _stopRequested = true;
                    e.Cancel = true;
                }
            };
        }

        /// <summary>The extractor's progress (on its worker thread): shows it and passes on a stop request.</summary>
        public void OnProgress(object sender, MidaVexProgressEventArgs args)
        {
            if (_stopRequested)
                args.CancelExport = true;
            string fileName = args.FileName;
            int current = args.CurFileNum, total = args.TotalFileNum;
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                _file.Text = string.IsNullOrEmpty(fileName) ? _options.EmptyFileLabel : string.Format(_options.CurrentFileLabelFormat, fileName);
                _bar.Maximum = System.Math.Max(1, total);
                _bar.Value = current;
                _status.Text = string.Format(_options.ProgressStatusFormat, current, total);
            }));
        }

        public void InternalClose()
        {
            _internalClose = true;
            if (IsVisible)
                DialogResult = !_stopRequested;
            else
                Close();
        }
    }
}
