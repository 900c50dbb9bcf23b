/*
 * Backs the developer tools page that lists the .txt log files from the logs folder under the
 * documents folder, sorted by name in descending order, and lets the user open, delete, refresh or
 * email them. OnPageAppearing runs the refresh on the main thread from a pool task, while the
 * commands act on LogItem entries. Page must be set before SendEmailExecute can show its error
 * alerts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using EldaDor.Helpers;
using EldaDor.PlatformInterfaces;
using EldaDor.Services;
using Language;
using Logging;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xamarin.Forms;
using ImageSource = Xamarin.Forms.ImageSource;

namespace EldaDor.ViewModels.Pages
{
    /// <summary>
    /// Name is the log file name without its extension, used for display and sorting; FilePath is
    /// the full path used to open or delete the file.
    /// </summary>
    public class LogItem
    {
        public LogItem(string name, string filePath)
        {
            Name = name;
            FilePath = filePath;
        }

        public string Name { get; }
        public string FilePath { get; }
    }
    public class DeveloperToolsViewModel : CommonViewModel
    {
        /// <summary>
        /// A new ImageSource is created on each read.
        /// </summary>
        public ImageSource ImageSendEmail => ImageSource.FromFile("SendWhite.png");

        public ObservableCollection<LogItem> LogItems { get; } = new ObservableCollection<LogItem>();

        public ICommand DeleteLogItemCommand { get; }
        public ICommand LogItemsRefreshCommand { get; }
        public ICommand SendEmailCommand { get; }
        public ICommand LogItemTappedCommand { get; }

        /// <summary>
        /// Settable only from outside; SendEmailExecute calls DisplayAlert on it, so it must be set
        /// before an email attempt fails.
        /// </summary>
        public ContentPage Page { private get; set; }

        private bool _isRefreshingLogItems;
        public bool IsRefreshingLogItems
        {
            set => SetProperty(ref _isRefreshingLogItems, value);
            get => _isRefreshingLogItems;
        }

        public DeveloperToolsViewModel()
        {
            this.LogInfo($"{nameof(DeveloperToolsViewModel)}()");

            LogItemsRefreshCommand = new Command(LogItemsRefreshExecute);
            SendEmailCommand = new Command(SendEmailExecute);
            LogItemTappedCommand = new Command(LogItemTappedExecute);
            DeleteLogItemCommand = new Command(DeleteLogItemExecute);
        }

        internal void OnPageAppearing()
        {
            IsBusy = true;

            // Start using Task.Run, so UI will not stall! The UI is updated a while later, but not causing a quasi standstill!
            Task.Run(() =>
            {
                // The pool thread waits until the main-thread refresh is done; its exceptions
                // arrive wrapped in an AggregateException and are logged, and IsBusy is cleared
                // from the pool thread in either case.
                try
                {
                    // The bound collection is only changed on the main thread, one refresh after the other.
                    Device.InvokeOnMainThreadAsync(LogItemsRefreshExecute).Wait();
                }
                catch (Exception exception)
                {
                    this.LogError(exception);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        private void DeleteLogItemExecute(object item)
        {
            if (!(item is LogItem logItem))
            {
                return;
            }

            // The file goes first; if FileDelete throws, Remove is not reached and the entry stays
            // listed.
            App.GetService<IFileHelper>().FileDelete(logItem.FilePath);
            LogItems.Remove(logItem);
        }

        private async void LogItemTappedExecute(object item)
        {
            if (!(item is LogItem logItem))
            {
                return;
            }

            // Hands the file to the platform, which opens it in a matching app.
            await Launcher.OpenAsync(new OpenFileRequest
            {
                File = new ReadOnlyFile(logItem.FilePath)
            });
        }

        private async void SendEmailExecute()
        {
            // The catch blocks only record a code; the alerts are shown afterwards from the
            // switch, and code 0 shows nothing.
            var error = 0; // 0=OK, 1=FeatureNotSupported, 2=Other
            try
            {
                var platformString = DeviceInfo.Platform.ToString();
                var message = new EmailMessage
                {
                    To = new List<string>
                    {
                        "support@vendor.example"
                    },
                    Subject = $"Log files of the BELMETEC G-Log {platformString} App",
                    BodyFormat = EmailBodyFormat.PlainText,
                    Body = $"Good day,\r\n" +
                           $"please find attached the log files of the BELMETEC G-Log {platformString} App.\r\n" +
                           $"© BELMETEC GmbH. All rights reserved."
                };

                // Every .txt file in the logs folder is attached; a missing folder sends the
                // message without attachments.
                var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "logs");
                if (Directory.Exists(logFolder))
                {
                    var txtFiles = Directory.GetFiles(logFolder, "*.txt");
                    foreach (var txtFile in txtFiles)
                    {
                        message.Attachments.Add(new EmailAttachment(txtFile, "text/plain"));
                    }
                }

                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // No email client available
                error = 1;
            }
            catch (Exception)
            {
                error = 2;
            }

            switch (error)
            {
                case 1: // FeatureNotSupported
                    await Page.DisplayAlert(Strings.MessageHeaderError, Strings.EmailNotSupported, Strings.Ok);
                    break;
                case 2: // Other
                    await Page.DisplayAlert(Strings.MessageHeaderError, Strings.SendingEmailFailed, Strings.Ok);
                    break;
            }
        }

        /// <summary>
        /// This runs on the main thread, also from OnPageAppearing, as it changes the bound
        /// collection directly.
        /// </summary>
        private void LogItemsRefreshExecute()
        {
            // IsRefreshingLogItems stays true while the list is rebuilt; a missing folder leaves
            // the list empty.
            IsRefreshingLogItems = true;
            LogItems.Clear();

            var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "logs");
            if (Directory.Exists(logFolder))
            {
                var txtFiles = Directory.GetFiles(logFolder, "*.txt");
                foreach (var txtFile in txtFiles)
                {
                    var name = Path.GetFileNameWithoutExtension(txtFile);
                    LogItems.Add(new LogItem(name, txtFile));
                }
            }

            // The comparison swaps its arguments, so names sort in descending ordinal order:
            // "log_b" comes before "log_a".
            HistoryItemsHelper.Sort(LogItems, (item1, item2) => string.Compare(item2.Name, item1.Name, StringComparison.Ordinal));

            // Also announces the whole collection as changed after the sort.
            OnPropertyChanged(nameof(LogItems));

            IsRefreshingLogItems = false;
        }
    }
}
