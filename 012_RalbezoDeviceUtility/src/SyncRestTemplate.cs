/*
 * Overrides the task-based request execution to run the callback-based variant on the default
 * thread pool scheduler. A TaskCompletionSource turns its completion callback into the returned
 * task: cancelled, faulted or completed with the response.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Spring.Http;
using Spring.Rest.Client;

namespace Ralbezo.DeviceUtility
{
    public class SyncRestTemplate : RestTemplate
    {
        private readonly TaskFactory taskFactory =
            new TaskFactory(TaskScheduler.Default); // never attached to AspNetSynchronizationContext

        protected override Task<T> DoExecuteAsync<T>(
            // Replace previous method with this one in Spring.NET Rest3.0.1 source code
            Uri uri, HttpMethod method,
            IRequestCallback requestCallback,
            IResponseExtractor<T> responseExtractor,
            CancellationToken cancellationToken)
        {
            var taskCompletionSource = new TaskCompletionSource<T>();
            // The returned task finishes only when the callback fires, not when this start-up work
            // item ends.
            taskFactory.StartNew(() =>
            {
                var canceler = this.DoExecuteAsync(uri, method,
                    requestCallback, responseExtractor,
                    args =>
                    {
                        if (args.Cancelled)
                            taskCompletionSource.TrySetCanceled();
                        else if (args.Error != null)
                            taskCompletionSource.TrySetException(args.Error);
                        else
                            taskCompletionSource.TrySetResult(args.Response);
                    });
                // The token is hooked up only after the request starts; an already cancelled token
                // runs the cancel callback at once.
                cancellationToken.Register(() => canceler.Cancel());
            });
            return taskCompletionSource.Task;
        }
    }
}
