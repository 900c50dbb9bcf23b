// Stands in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity and the headless screen behind them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Boolean IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        /// <summary>
        /// Puts the headless Android platform behind Xamarin.Forms. The calling thread becomes the main
        /// thread unless the phone has made one already.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (Looper.MainLooper.Thread == null)
                Looper.PrepareMainLooper();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new PhoneDeviceInfo();
            Device.PlatformServices = new AndroidPlatformServices(activity);
            if (IsInitialized)
                return;
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, AppStorage>();
            HeadlessPlatform.SubscribeDialogs();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private Boolean _started;
        private Boolean _stopped;

        /// <summary>
        /// Makes the application current and shows its main page; it starts with the activity.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            _application = application;
            HeadlessPlatform.Attach(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            StartOrResumeApplication();
        }

        protected override void OnResume()
        {
            base.OnResume();
            StartOrResumeApplication();
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (_application == null || !_started || _stopped)
                return;
            _stopped = true;
            _application.SendSleep();
        }

        private void StartOrResumeApplication()
        {
            if (_application == null)
                return;
            if (!_started)
            {
                _started = true;
                _application.SendStart();
                HeadlessPlatform.Show(_application.MainPage);
            }
            else if (_stopped)
            {
                _stopped = false;
                _application.SendResume();
            }
        }
    }

    /// <summary>
    /// The screen as the phone reads it: the page shown, the dialogs waiting for an answer, the main looper.
    /// </summary>
    public static class HeadlessPlatform
    {
        private static readonly Object Subscriber = new Object();
        private static readonly List<Object> PendingDialogs = new List<Object>();
        private static readonly HashSet<Shell> Shells = new HashSet<Shell>();
        private static Application _application;

        /// <summary>
        /// Raised when a dialog (alert, action sheet, prompt) opens or is answered.
        /// </summary>
        public static event EventHandler DialogsChanged;

        public static Looper MainLooper => Looper.MainLooper;

        public static Application Application => _application;

        /// <summary>
        /// The open dialogs, oldest first: AlertArguments, ActionSheetArguments or PromptArguments.
        /// </summary>
        public static IReadOnlyList<Object> Dialogs
        {
            get
            {
                lock (PendingDialogs)
                    return PendingDialogs.ToArray();
            }
        }

        /// <summary>
        /// The dialog on top, the one that takes the touch; null when none is open.
        /// </summary>
        public static Object Dialog
        {
            get
            {
                lock (PendingDialogs)
                    return PendingDialogs.LastOrDefault();
            }
        }

        /// <summary>
        /// The page on the screen: the top modal page, else the main page, down through Shell,
        /// navigation, tabbed and flyout pages to the page shown.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                Page page = _application?.MainPage;
                if (page == null)
                    return null;
                page = page.Navigation.ModalStack.LastOrDefault() ?? page;
                while (true)
                {
                    Page inner = page is Shell shell ? shell.CurrentPage
                        : page is NavigationPage navigation ? navigation.CurrentPage
                        : page is TabbedPage tabbed ? tabbed.CurrentPage
                        : page is CarouselPage carousel ? carousel.CurrentPage
                        : page is FlyoutPage flyout ? flyout.Detail : null;
                    if (inner == null || inner == page)
                        return page;
                    page = inner;
                }
            }
        }

        /// <summary>
        /// Touches a button of the top dialog, by its text; a prompt takes the typed text with its accept
        /// button. Gives false when no open dialog has that button.
        /// </summary>
        public static Boolean Answer(String button, String text = null)
        {
            Object dialog = Dialog;
            Action answer = null;
            if (dialog is AlertArguments alert)
            {
                if (Same(button, alert.Accept))
                    answer = () => alert.SetResult(true);
                else if (Same(button, alert.Cancel))
                    answer = () => alert.SetResult(false);
            }
            else if (dialog is ActionSheetArguments sheet)
            {
                String chosen = new[] { sheet.Destruction, sheet.Cancel }.Concat(sheet.Buttons ?? Enumerable.Empty<String>())
                    .FirstOrDefault(b => Same(button, b));
                if (chosen != null)
                    answer = () => sheet.SetResult(chosen);
            }
            else if (dialog is PromptArguments prompt)
            {
                if (Same(button, prompt.Accept))
                    answer = () => prompt.SetResult(text ?? prompt.InitialValue ?? "");
                else if (Same(button, prompt.Cancel))
                    answer = () => prompt.SetResult(null);
            }
            if (answer == null)
                return false;
            Close(dialog);
            answer();
            return true;
        }

        /// <summary>
        /// The back key closes the top dialog without a button: an alert gives false, the others null.
        /// </summary>
        public static Boolean Dismiss()
        {
            Object dialog = Dialog;
            if (dialog == null)
                return false;
            Close(dialog);
            if (dialog is AlertArguments alert)
                alert.SetResult(false);
            else if (dialog is ActionSheetArguments sheet)
                sheet.SetResult(null);
            else
                ((PromptArguments)dialog).SetResult(null);
            return true;
        }

        internal static void SubscribeDialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => Open(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) => Open(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, args) => Open(args));
        }

        /// <summary>
        /// Every element that joins the application gets the platform, as a renderer would give it.
        /// </summary>
        internal static void Attach(Application application)
        {
            _application = application;
            application.DescendantAdded += (sender, e) => Enable(e.Element);
            application.ModalPushing += (sender, e) => EnableTree(e.Modal);
            application.ModalPushed += (sender, e) => e.Modal.SendAppearing();
            application.ModalPopped += (sender, e) => e.Modal.SendDisappearing();
            application.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    application.MainPage?.SendDisappearing();
            };
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            EnableTree(application.MainPage);
        }

        internal static void Show(Page page)
        {
            if (page == null)
                return;
            EnableTree(page);
            if (page is Shell shell && Shells.Add(shell))
                shell.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentItem) || e.PropertyName == nameof(Shell.CurrentState))
                        ShowShellContent(shell);
                };
            page.SendAppearing();
            if (page is Shell shown)
                ShowShellContent(shown);
        }

        /// <summary>
        /// A shell shows the page of its current content, made from the content's template when first shown.
        /// </summary>
        private static void ShowShellContent(Shell shell)
        {
            if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
                content.GetOrCreateContent();
        }

        private static void EnableTree(Element root)
        {
            if (root == null)
                return;
            Enable(root);
            foreach (Element element in root.Descendants())
                Enable(element);
        }

        private static void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                if (visual is TabbedPage tabbed)
                    ShowTabs(tabbed);
            }
        }

        /// <summary>
        /// As the tab bar does: while the tabbed page is on the screen, the tab left disappears and the tab selected appears.
        /// </summary>
        private static void ShowTabs(TabbedPage tabbed)
        {
            tabbed.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(TabbedPage.CurrentPage) && tabbed.CurrentPage != null && tabbed.CurrentPage == CurrentPage)
                    tabbed.CurrentPage.SendDisappearing();
            };
            tabbed.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(TabbedPage.CurrentPage) && tabbed.CurrentPage != null && tabbed.CurrentPage == CurrentPage)
                    tabbed.CurrentPage.SendAppearing();
            };
        }

        private static void Open(Object dialog)
        {
            lock (PendingDialogs)
                PendingDialogs.Add(dialog);
            DialogsChanged?.Invoke(null, EventArgs.Empty);
        }

        private static void Close(Object dialog)
        {
            lock (PendingDialogs)
                PendingDialogs.Remove(dialog);
            DialogsChanged?.Invoke(null, EventArgs.Empty);
        }

        private static Boolean Same(String button, String label) => label != null && String.Equals(button, label, StringComparison.OrdinalIgnoreCase);
    }
}
