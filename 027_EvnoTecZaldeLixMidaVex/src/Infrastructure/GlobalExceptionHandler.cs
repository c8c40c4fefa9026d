/*
 * Routes unhandled exceptions from the UI dispatcher, the app domain and unobserved tasks into one
 * error dialog. Initialize attaches all three handlers and Uninitialize detaches them; the
 * dispatcher handler is attached only if an Application exists at that moment. Each handler
 * forwards to ShowUserMessage, which builds the text and caption and shows the dialog on the UI
 * thread, skipping it once the dispatcher is shutting down.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace EvnoTec.ZaldeLix.MidaVex.Infrastructure
{
    internal static class GlobalExceptionHandler
    {
        public static void Initialize()
        {
            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
            }

            AppDomain.CurrentDomain.UnhandledException += OnDomainUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        public static void Uninitialize()
        {
            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException -= OnDispatcherUnhandledException;
            }

            AppDomain.CurrentDomain.UnhandledException -= OnDomainUnhandledException;
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
        }

        private static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ShowUserMessage(e.Exception);
            // Marking the exception handled keeps the dispatcher running, so the application
            // continues after the dialog.
            e.Handled = true;
        }

        private static void OnDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ShowUserMessage(e.ExceptionObject as Exception ?? new Exception(null, e.ExceptionObject as Exception));
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            ShowUserMessage(e.Exception);
            // SetObserved stops the runtime from treating the faulted task's exception as
            // unhandled when the task is finalized.
            e.SetObserved();
        }

        private static void ShowUserMessage(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            // ToString includes the exception type, message and stack trace, so the dialog shows
            // full details.
            var message = exception.ToString();

            if (string.IsNullOrWhiteSpace(message))
            {
                message = exception.GetType().FullName ?? string.Empty;
            }

            // The main window's title becomes the caption, falling back to the process's friendly
            // name.
            var caption = Application.Current?.MainWindow?.Title;
            if (string.IsNullOrWhiteSpace(caption))
            {
                caption = AppDomain.CurrentDomain.FriendlyName ?? string.Empty;
            }

            if (Application.Current?.Dispatcher?.HasShutdownStarted == true ||
                Application.Current?.Dispatcher?.HasShutdownFinished == true ||
                Application.Current?.Dispatcher == null)
            {
                return;
            }

            // Off the UI thread, the dialog is queued with BeginInvoke and this method returns
            // without waiting for it.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                MessageDialogService.ShowOk(message, caption, MessageBoxImage.Error);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageDialogService.ShowOk(message, caption, MessageBoxImage.Error);
                }));
            }
        }
    }
}
