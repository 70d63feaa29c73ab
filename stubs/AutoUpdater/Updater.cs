// Stand-in for the SoftwareDriven.AutoUpdater.Core base class and types that UpdateManagerService calls: that package
// isn't served and the update server can't be had here. A check finds no newer version (IsUpToDate); an update
// without a download is cancelled.
using System.Diagnostics;
using System.Reflection;

namespace SoftwareDriven.AutoUpdater.Core
{
    public enum UpdateType
    {
        Optional,
        Mandatory
    }

    public class UpdateInfo
    {
        public string InstalledVersion { get; set; }
        public string CurrentVersion { get; set; }
        public UpdateType Type { get; set; }
        public string InstallerArgs { get; set; }
        public string DownloadPath { get; set; }
    }

    public class DownloadProgressEventArgs : EventArgs
    {
        public int ProgressPercentage { get; set; }
        public long CompletedSize { get; set; }
        public long TotalSize { get; set; }
    }

    public interface IPersistenceProvider
    {
        DateTime? GetRemindLater();
        void SetRemindLater(DateTime? remindLaterAt);
        Version GetSkippedVersion();
        void SetSkippedVersion(Version version);
    }

    public abstract class Updater
    {
        protected Updater(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public IPersistenceProvider PersistenceProvider { get; set; }

        public Assembly Assembly { get; set; } = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        public event EventHandler IsUpToDate;
        public event EventHandler<UpdateInfo> UpdateAvailable;
        public event EventHandler<UpdateInfo> DownloadStarted;
        public event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;
        public event EventHandler<UpdateInfo> DownloadCompleted;
        public event EventHandler<UpdateInfo> DownloadCanceled;
        public event EventHandler CloseApplication;

        /// <summary>No update server is reachable: the running version is the newest.</summary>
        public Task CheckForUpdates()
        {
            IsUpToDate?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>Runs the installer for a downloaded update; with nothing downloaded the update is cancelled.</summary>
        public async Task ExecuteUpdate(UpdateInfo update)
        {
            if (update == null || string.IsNullOrEmpty(update.DownloadPath) || !File.Exists(update.DownloadPath))
            {
                DownloadCanceled?.Invoke(this, update);
                return;
            }
            DownloadCompleted?.Invoke(this, update);
            StartUpdateProcess(await CreateProcessStartInfoAsync(update));
        }

        protected virtual Task<ProcessStartInfo> CreateProcessStartInfoAsync(UpdateInfo update)
        {
            return Task.FromResult(new ProcessStartInfo(update.DownloadPath) { UseShellExecute = true });
        }

        protected virtual void StartUpdateProcess(ProcessStartInfo processStartInfo)
        {
            Process.Start(processStartInfo);
            CloseApplication?.Invoke(this, EventArgs.Empty);
        }
    }
}
