/*
 * Task helpers. WithCancellation races a task against a TaskCompletionSource that the token
 * cancels. If the token fires first, the caller gets a TaskCanceledException while the original
 * task keeps running unobserved. With a null source, the registration is default and nothing can
 * cancel, so the call simply awaits the task.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Velvivio.Toolkit.Extensions
{
    public static class TaskExtension
    {
        public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationTokenSource? cancellationTokenSource)
        {
            TaskCompletionSource<T> taskCompletionSource = new TaskCompletionSource<T>();
            using CancellationTokenRegistration registration = cancellationTokenSource?.Token.Register(() => taskCompletionSource.TrySetCanceled()) ?? default;
            Task<T> completedTask = await Task.WhenAny(task, taskCompletionSource.Task);
            if (completedTask == task)
            {
                // Awaiting the task itself rethrows its exception to the caller instead of
                // wrapping it.
                T result = await task;

                // If the token fired after the task won the race, TrySetResult does nothing and
                // the caller still sees cancellation.
                taskCompletionSource.TrySetResult(result);
                return await taskCompletionSource.Task;
            }
            return await taskCompletionSource.Task;
        }

        public static Task WhenAll(this IEnumerable<Task> tasks)
        {
            return Task.WhenAll(tasks);
        }

        public static Task<T> RunOnThread<T>(this Task<T> task)
        {
            // The lambda hands back the task already given, and Task.Run unwraps it, returning a
            // proxy that completes when that task does.
            return Task.Run(() => task);
        }

        public static Task RunOnThread(this Task task)
        {
            return Task.Run(() => task);
        }
    }
}
