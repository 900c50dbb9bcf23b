// Stands in for Xamarin.Essentials.MainThread: runs work on the UI thread through Xamarin.Forms' Device.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            if (!Device.IsInvokeRequired)
                return funcTask();

            var completion = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    completion.TrySetResult(await funcTask());
                }
                catch (Exception exception)
                {
                    completion.TrySetException(exception);
                }
            });
            return completion.Task;
        }
    }
}
