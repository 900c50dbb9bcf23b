// Stands in for Rg.Plugins.Popup's PopupNavigation and IPopupNavigation: the stack of popups the phone draws on top.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// Holds only push, pop and the stack, whereas the library's interface also has PopAllAsync,
    /// RemovePageAsync and push and pop events.
    /// </summary>
    public interface IPopupNavigation
    {
        /// <summary>The popups shown, the top one last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        private class PopupStackNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack
            {
                get
                {
                    lock (_stack)
                        return _stack.ToList();
                }
            }

            public Task PushAsync(PopupPage page, bool animate = true) => OnMainThread(async () =>
            {
                lock (_stack)
                {
                    if (_stack.Contains(page))
                        throw new InvalidOperationException("The popup is already shown.");
                    _stack.Add(page);
                }
                // Shown over the app: the page reaches the app's resources as its child.
                page.Parent = Application.Current;
                if (animate)
                    page.Animation?.Preparing(page.Content, page);
                ((IPageController)page).SendAppearing();
                if (animate && page.Animation != null)
                    await page.Animation.Appearing(page.Content, page);
            });

            public Task PopAsync(bool animate = true) => OnMainThread(async () =>
            {
                PopupPage page;
                lock (_stack)
                {
                    page = _stack.LastOrDefault() ?? throw new InvalidOperationException("No popup is shown.");
                    _stack.Remove(page);
                }
                if (animate && page.Animation != null)
                    await page.Animation.Disappearing(page.Content, page);
                ((IPageController)page).SendDisappearing();
                if (animate)
                    page.Animation?.Disposing(page.Content, page);
                page.Parent = null;
            });

            private static Task OnMainThread(Func<Task> action)
            {
                if (!Device.IsInvokeRequired)
                    return action();

                var completion = new TaskCompletionSource<bool>();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await action();
                        completion.TrySetResult(true);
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
}
