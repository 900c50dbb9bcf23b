// Stand-in for the phone and its Android host: launches EldaDor.Android's launcher activity, pumps the one main thread,
// and turns text commands into touches, radio events and lifecycle calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Plugin.CurrentActivity;
using Plugin.Nfc;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace Phone
{
    public sealed class Phone : IDisposable
    {
        public const string Help = "commands: menu, go <route or title>, tap <text>, type <field> <text>, pick <item>, " +
            "swipe-delete <item>, back, answer <button>, nfc <file>, nfc-off, ble <file>, scan <text>, gps <lat> <lon>, " +
            "wait <text>, sleep, resume, screen, quit";

        private readonly Instrumentation _instrumentation = new Instrumentation();
        private Activity _activity;
        private TaskCompletionSource<string> _picker;
        private string _pickerTitle;

        /// <summary>Makes home (default ~/.eldador) the app's home folder, as a fresh install if it is new.</summary>
        public Phone(string home = null)
        {
            Home = Path.GetFullPath(home ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".eldador"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("ELDADOR_HOME", Home);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Home);
            // The phone's cloud setting points at this machine's WebDAV server, never at the address the code names.
            if (Xamarin.Essentials.Preferences.Get("cloud_server", (string)null) == null)
                Xamarin.Essentials.Preferences.Set("cloud_server", CloudServer);
        }

        /// <summary>This machine's WebDAV server: ELDADOR_WEBDAV, else the nginx of .ci/webdav.conf.</summary>
        public static string CloudServer => Environment.GetEnvironmentVariable("ELDADOR_WEBDAV") ?? "http://127.0.0.1:8642";

        public string Home { get; }

        /// <summary>What the phone tells besides the screen: toasts, what would open, the vibrator.</summary>
        public event Action<string> Said;

        /// <summary>The app's launcher activity: the one marked MainLauncher, as Android reads it from the manifest.</summary>
        private static Type LauncherActivity()
        {
            var assembly = typeof(EldaDor.Droid.MainActivity).Assembly;
            return assembly.GetTypes().Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        }

        /// <summary>Starts the phone's main thread, which launches the app and then runs its message queue.</summary>
        public string Start()
        {
            var launched = new TaskCompletionSource<bool>();
            var main = new Thread(() =>
            {
                try
                {
                    Looper.PrepareMainLooper();
                    Launch();
                    launched.SetResult(true);
                }
                catch (Exception exception)
                {
                    launched.SetException(exception);
                    return;
                }
                Looper.MainLooper.Loop();
            }) { Name = "main", IsBackground = true };
            main.Start();
            launched.Task.GetAwaiter().GetResult();
            Settle();
            return Screen();
        }

        private void Launch()
        {
            Android.Widget.Toast.Shown += (sender, toast) => Say($"[toast] {toast.Text}");
            Context.ActivityStarted += (sender, intent) => Say($"[open] {intent.Action} {intent.Data}".TrimEnd());
            Xamarin.Essentials.Email.Composing = message => Say($"[email] to: {String.Join(", ", message.To)}; subject: {message.Subject}\n{message.Body}\n" +
                String.Join("\n", message.Attachments.Select(file => $"[attachment] {file.FullPath}")));
            Xamarin.Essentials.Share.Sharing = request => Say($"[share] {request.Title}: {request.File.FullPath}");
            Xamarin.Essentials.Launcher.Opening = target => Say($"[open] {target}");
            Xamarin.Essentials.Vibration.Vibrating = () => Say("[vibrate]");
            Xamarin.Essentials.FilePicker.Picking = options =>
            {
                _pickerTitle = options.PickerTitle;
                _picker = new TaskCompletionSource<string>();
                return _picker.Task;
            };
            var type = LauncherActivity();
            _activity = (Activity)Activator.CreateInstance(type);
            Xamarin.Essentials.AppInfo.AppAssembly = type.Assembly;
            Xamarin.Essentials.Platform.CurrentActivity = _activity;
            CrossCurrentActivity.Current.Activity = _activity;
            _instrumentation.Launch(_activity, new Intent(Intent.ActionMain));
        }

        /// <summary>Runs the function on the main thread and gives its result (or throws its exception).</summary>
        private static T OnMain<T>(Func<T> function)
        {
            if (Looper.MainLooper.IsCurrentThread)
                return function();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Looper.MainLooper.Post(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception exception)
                {
                    done.SetException(exception);
                }
            }, TimeSpan.Zero);
            return done.Task.GetAwaiter().GetResult();
        }

        private void Say(string text)
        {
            Said?.Invoke(text);
        }

        /// <summary>Runs one command line; gives the screen after it, or what the command shows.</summary>
        public string Execute(string line)
        {
            if (line.Trim().StartsWith("wait ", StringComparison.OrdinalIgnoreCase))
            {
                var text = line.Trim().Substring(5).Trim();
                return Wait(text, TimeSpan.FromSeconds(15)) ? Screen() : $"not seen: {text}\n" + Screen();
            }
            var result = OnMain(() => Run(line));
            Settle();
            return result ?? Screen();
        }

        private string Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var command = parts[0].ToLowerInvariant();
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (command)
                {
                    case "":
                        return "";
                    case "menu":
                        return Menu();
                    case "screen":
                        return Screen();
                    case "go":
                        Go(argument);
                        break;
                    case "tap":
                        Need(TapOn(argument), argument);
                        break;
                    case "type":
                        Type(argument);
                        break;
                    case "pick":
                        Pick(argument);
                        break;
                    case "swipe-delete":
                        SwipeDelete(argument);
                        break;
                    case "back":
                        Back();
                        break;
                    case "answer":
                        Need(HeadlessPlatform.Answer(argument), argument);
                        break;
                    case "nfc":
                        var tag = Sensors.TagFile(argument);
                        Sensors.TagEntered(tag);
                        _instrumentation.DeliverNewIntent(_activity, new Intent("android.nfc.action.NDEF_DISCOVERED").PutExtra(CrossNfc.ExtraTagFile, tag), true);
                        break;
                    case "nfc-off":
                        CrossNfc.Current.TagRemoved();
                        Sensors.TagLeft();
                        break;
                    case "ble":
                        Sensors.LoadBle(argument);
                        break;
                    case "scan":
                        // The text goes straight to the camera views as the raw value of a
                        // detected code, with no camera frame, unlike the library, which reads
                        // codes from the preview. The true or false that See gives is not passed
                        // on.
                        GoogleVisionBarCodeScanner.CameraView.See(argument);
                        break;
                    case "gps":
                        // The given latitude and longitude become the location at once, unlike a
                        // real phone, which gets its position from a location fix.
                        var position = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(value => Double.Parse(value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                        Xamarin.Essentials.Geolocation.Position = new Xamarin.Essentials.Location(position[0], position[1]);
                        break;
                    case "sleep":
                        _instrumentation.Background(_activity);
                        break;
                    case "resume":
                        _instrumentation.Foreground(_activity);
                        break;
                    default:
                        return $"unknown command: {command}\n{Help}\n";
                }
            }
            catch (Exception exception) when (exception is ArgumentException || exception is InvalidOperationException || exception is FormatException || exception is IOException || exception is IndexOutOfRangeException)
            {
                return $"{command}: {exception.Message}\n" + Screen();
            }
            return null;
        }

        private static void Need(bool done, string what)
        {
            if (!done)
                throw new ArgumentException($"nothing to touch called '{what}'");
        }

        /// <summary>Waits until the main thread has had nothing due for a moment (timers may keep ticking) and the page is not Busy.</summary>
        public void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            var quiet = 0;
            while (quiet < 4 && DateTime.UtcNow < end)
            {
                var (next, busy) = OnMain(() => (Looper.MainLooper.NextDue, Busy()));
                quiet = !busy && (next == null || next > TimeSpan.FromMilliseconds(200)) ? quiet + 1 : 0;
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// True while the page shown is busy and draws a running activity indicator, which covers its controls while its
        /// checks run on a worker thread.
        /// </summary>
        private static bool Busy() => Display.CurrentPage() is Page page && page.IsBusy &&
                                      Display.Walk(page).Any(element => element is ActivityIndicator indicator && indicator.IsRunning);

        /// <summary>Waits until the screen shows the text, up to the timeout.</summary>
        public bool Wait(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (Screen().IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public string Screen()
        {
            return OnMain(Draw);
        }

        private string Draw()
        {
            // Dialogs and the file picker come out as lines after the page and its popups, unlike
            // a real phone, which draws them over the page.
            var text = Display.Render(PopupNavigation.Instance.PopupStack);
            foreach (var dialog in HeadlessPlatform.Dialogs)
            {
                switch (dialog)
                {
                    case AlertArguments alert:
                        text += $"** alert: {alert.Title}: {alert.Message} " + String.Join(" ", new[] { alert.Cancel, alert.Accept }.Where(button => button != null).Select(button => $"[{button}]")) + "\n";
                        break;
                    case ActionSheetArguments sheet:
                        text += $"** choose: {sheet.Title} " + String.Join(" ", new[] { sheet.Destruction, sheet.Cancel }.Concat(sheet.Buttons).Where(button => button != null).Select(button => $"[{button}]")) + "\n";
                        break;
                    case PromptArguments prompt:
                        text += $"** prompt: {prompt.Title}: {prompt.Message} [{prompt.Cancel}] [{prompt.Accept}]\n";
                        break;
                }
            }
            if (_picker != null)
                text += $"** file picker: {_pickerTitle} (pick <file>, back)\n";
            return text;
        }

        private string Menu()
        {
            var shell = Shell.Current;
            var items = shell.Items.SelectMany(item => item.Items.SelectMany(section => section.Items.Select(content => (item, section, content))))
                .Where(entry => entry.item.IsVisible && entry.section.IsVisible && entry.content.IsVisible && Shell.GetFlyoutItemIsVisible(entry.content))
                .Select(entry => $"- {entry.content.Title} ({entry.content.Route})" + (shell.CurrentItem == entry.item ? " <" : ""));
            return String.Join("\n", items) + "\n";
        }

        private void Go(string target)
        {
            var shell = Shell.Current;
            var content = shell.Items.SelectMany(item => item.Items.SelectMany(section => section.Items))
                .FirstOrDefault(entry => Display.Same(entry.Route, target) || Display.Same(entry.Title, target));
            if (content == null || !content.IsVisible)
                throw new ArgumentException($"no menu item '{target}'");
            shell.GoToAsync("//" + content.Route);
        }

        private bool TapOn(string text)
        {
            return Display.Tap(TopLayer(), text);
        }

        private static Page TopLayer()
        {
            return (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Display.CurrentPage();
        }

        /// <summary>type field text: the field is an entry's placeholder, the label before it, or its position.</summary>
        private void Type(string argument)
        {
            var entries = new List<(InputView view, string placeholder, string label)>();
            string lastLabel = null;
            foreach (var element in Display.Walk(TopLayer()))
            {
                if (element is Label label)
                    lastLabel = label.FormattedText?.ToString() ?? label.Text;
                else if (element is Entry entry)
                    entries.Add((entry, entry.Placeholder, lastLabel));
                else if (element is Editor editor)
                    entries.Add((editor, editor.Placeholder, lastLabel));
            }
            foreach (var (view, placeholder, label) in entries)
            {
                foreach (var name in new[] { placeholder, label }.Where(name => !String.IsNullOrWhiteSpace(name)))
                {
                    if (argument.StartsWith(name.Trim() + " ", StringComparison.OrdinalIgnoreCase) || argument.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        Enter(view, argument.Substring(Math.Min(argument.Length, name.Trim().Length)).Trim());
                        return;
                    }
                }
            }
            var parts = argument.Split(new[] { ' ' }, 2);
            if (Int32.TryParse(parts[0], out var position) && position >= 1 && position <= entries.Count)
            {
                Enter(entries[position - 1].view, parts.Length > 1 ? parts[1] : "");
                return;
            }
            throw new ArgumentException($"no field for '{argument}'");
        }

        private static void Enter(InputView view, string text)
        {
            // The whole text is set in one step and Completed is raised every time. When typing on
            // a real phone, the text changes one key at a time and Completed fires only when the
            // return key is pressed.
            view.Focus();
            view.Text = text;
            (view as Entry)?.SendCompleted();
            view.Unfocus();
        }

        /// <summary>The first visible list item whose text holds the given text, with its list.</summary>
        private static (Element list, Element item, int index) FindItem(string text)
        {
            foreach (var list in Display.Walk(TopLayer()).Where(element => element is ListView || element is ItemsView))
            {
                var index = 0;
                foreach (var item in Display.Items(list))
                {
                    if (Display.ItemText(item).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                        return (list, item, index);
                    index++;
                }
            }
            throw new ArgumentException($"no list item '{text}'");
        }

        private void Pick(string text)
        {
            if (_picker != null)
            {
                var picker = _picker;
                _picker = null;
                picker.SetResult(Path.GetFullPath(text));
                return;
            }
            var (list, item, index) = FindItem(text);
            if (list is ListView listView)
            {
                listView.NotifyRowTapped(index, (Cell)item);
                return;
            }
            var itemsView = (SelectableItemsView)list;
            if (itemsView.SelectionMode != SelectionMode.None)
            {
                itemsView.SelectedItem = item.BindingContext;
                return;
            }
            Need(Display.Walk(item).OfType<View>().Any(view => view.GestureRecognizers.Count > 0) &&
                Display.Tap(item, Display.ItemText(item).Split(" | ")[0]), text);
        }

        private static void SwipeDelete(string text)
        {
            var (_, item, _) = FindItem(text);
            // The cell's first context action runs at once, with no menu shown for the user to
            // pick from, as Android would show after a long press.
            var action = (item as Cell)?.ContextActions.FirstOrDefault() ?? throw new ArgumentException($"'{text}' has no swipe action");
            ((IMenuItemController)action).Activate();
        }

        private void Back()
        {
            if (HeadlessPlatform.Dismiss())
                return;
            if (_picker != null)
            {
                var picker = _picker;
                _picker = null;
                picker.SetResult(null);
                return;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
                return;
            }
            // Back on the main page goes only to Xamarin.Forms. When nothing handles it, the app
            // stays open here, whereas on a real phone the activity's own back handling then
            // closes it or sends it to the background.
            Application.Current.MainPage.SendBackButtonPressed();
        }

        public void Dispose()
        {
            Looper.MainLooper.Quit();
        }
    }
}
