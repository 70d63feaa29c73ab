/*
 * Provides the service's self-update flow on top of the AutoUpdater base Updater and registers it
 * for dependency injection. Init must run once before checking. It installs an in-memory
 * persistence provider and subscribes handlers to the updater's events. The handlers convert the
 * library's UpdateInfo into the service's eTUpdateInfo kept in _UpdateInfo, and the
 * update-available handler also keeps the raw UpdateInfo that ExecuteUpdateAsync needs. The two
 * overrides change how the base updater builds and starts the installer: it is launched from
 * beside the service folder and the process then exits. Check and execute failures are logged
 * rather than thrown to callers.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using SoftwareDriven.AutoUpdater.Core;
using syriRia.eTerminalService.Core.Model;
using System.IO;
using Microsoft.AspNetCore.SignalR.Client;
using System.Net.Http;
using SixLabors.ImageSharp;
using Microsoft.Extensions.Logging;

namespace syriRia.eTerminalService.Services.UpdateSrv
{
    public static class Extensions
    {
        /// <summary>
        /// Registers UpdateManagerService as a singleton, so one instance holds the event
        /// subscriptions and the last update state for the whole app.
        /// </summary>
        public static IServiceCollection AddSelfUpdateModule(this IServiceCollection builder)
        {
            builder.AddInfrastructure();
            return builder;
        }

        private static IServiceCollection AddInfrastructure(
            this IServiceCollection builder)
        {
            builder.AddSingleton<IUpdateManagerService, UpdateManagerService>();
            return builder;
        }
    }

    public class UpdateManagerService : Updater, IUpdateManagerService
    {
        /// <summary>
        /// Holds remind-later and skipped-version values only in fields, so both are lost when the
        /// process restarts.
        /// </summary>
        private class MDPersistenceProvider : IPersistenceProvider
        {
            private DateTime? _RemindLater;
            private Version _SkippedVersion;

            public DateTime? GetRemindLater()
            {
                return _RemindLater;
            }

            public void SetRemindLater(DateTime? remindLaterAt)
            {
                _RemindLater = remindLaterAt;
            }

            public Version GetSkippedVersion()
            {
                return _SkippedVersion;
            }

            public void SetSkippedVersion(Version version)
            {
                _SkippedVersion = version;
            }
        }

        private readonly ILogger<UpdateManagerService> _Logger;
        private eTUpdateInfo _UpdateInfo;
        private UpdateInfo _UpdateManagerUpdateInfo;
        /// <summary>
        /// Guards Init; a second subscription would run every handler twice per updater event.
        /// </summary>
        private bool _InitDone;

        public UpdateManagerService(ILogger<UpdateManagerService> logger) : base("https://files.example/updates/eterminal-update?download=1")
        {
            _Logger = logger;
        }

        public void Init()
        {
            if (!_InitDone)
            {
                _InitDone = true;
                PersistenceProvider = new MDPersistenceProvider();
                // Subscribe to updater to know if update available, download finished etc.
                IsUpToDate += On_IsUpToDate;
                UpdateAvailable += On_UpdateAvailable;
                DownloadStarted += On_DownloadStarted;
                DownloadProgressChanged += On_DownloadProgressChanged;
                DownloadCompleted += On_DownloadCompleted;
                DownloadCanceled += On_DownloadCanceled;
                CloseApplication += On_CloseApplication;
                _Logger.LogInformation("UpdateManagerService started");
            }
        }

        /// <summary>
        /// Returns whatever the event handlers last stored: null if no handler has run yet, and the
        /// previous value if the check throws.
        /// </summary>
        public async Task<eTUpdateInfo> CheckForUpdatesAsync( bool startMandatoryUpdateAutomatically = false )
        {
            _Logger.LogInformation("UpdateManagerService check for updates...");
            try
            {
                await CheckForUpdates();
                // The mandatory flag is read from _UpdateInfo, which the handlers fill from the
                // updater's events.
                if (startMandatoryUpdateAutomatically && _UpdateInfo != null && _UpdateInfo.IsMandatoryUpdate)
                {
                    await ExecuteUpdateAsync();
                }
            }
            catch (Exception err)
            {
                _Logger.LogError(err, "Check for updates failed.");
            }
            return _UpdateInfo;
        }

        public async Task ExecuteUpdateAsync()
        {
            // _UpdateManagerUpdateInfo is set only by On_UpdateAvailable, so an update can run
            // only after a check has reported a new version.
            if (_UpdateInfo == null || _UpdateManagerUpdateInfo == null)
            {
                _Logger.LogWarning("Start update process failed no update information available");
            }
            else
            {
                _Logger.LogInformation($"Start update process.... to Version {_UpdateInfo.AvailableAppVersion}");
                try
                {
                    await ExecuteUpdate(_UpdateManagerUpdateInfo);
                }
                catch (Exception err)
                {
                    _Logger.LogError(err, "Apply updates failed.");
                }
            }
        }

        /// <summary>
        /// The updater's own process launch is replaced: the installer is started and the process exits here.
        /// On_CloseApplication logs _UpdateInfo, so it must be set beforehand.
        /// </summary>
        protected override void StartUpdateProcess(ProcessStartInfo processStartInfo)
        {
            Process.Start(processStartInfo);
            // On_CloseApplication ends the process with exit code 0, so nothing after this call
            // runs. The handler ignores its arguments, so null event args are fine.
            On_CloseApplication(this, null);
        }

        protected override Task<ProcessStartInfo> CreateProcessStartInfoAsync(UpdateInfo update)
        {
            // Takes the parent of the service root. For example, a root of C:\eT\Service gives
            // C:\eT. The call also sets the process current directory to the root.
            string curDir = Path.GetDirectoryName(Utility.GetAndSetServiceRootDirIF());


            //Code block to accommodate for custom updater commands.
            string[] safeSplits = update.InstallerArgs.Split("#", StringSplitOptions.TrimEntries);
            string installerPath = safeSplits.ElementAtOrDefault(0) != null
                                    ? Path.Combine( curDir, safeSplits.ElementAtOrDefault(0) )
                                    : "msiexec"; //Default path if commandline argument was malformed.

            // Null when InstallerArgs contains no '#'.
            string batPath = safeSplits.ElementAtOrDefault(1);

            //Block that builds the installer commandline with extracted details from UpdateEntry
            List<string> installerArgs = new List<string>
            {
                    "/s" + " \"" + update.DownloadPath + "\"",
                    "/p" + " \"" + System.Diagnostics.Process.GetCurrentProcess().Id.ToString() + "\"",
                    "/w" + " \"" + 10.ToString() + "\""
            };

            // The shell starts the installer from its own folder.
            var startInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = installerPath,
                WorkingDirectory = Path.GetDirectoryName(installerPath),
                UseShellExecute = true, // Win32 Shell will be used to start the process
                Arguments = String.Join(" ", installerArgs)
            };
            // The extra argument is appended unquoted. For example: /s "C:\tmp\pkg.msi" /p "4321"
            // /w "10" post.bat.
            if (!string.IsNullOrEmpty(batPath))
            {
                startInfo.Arguments = startInfo.Arguments + " " + batPath;
            }
            return Task.FromResult(startInfo);
        }

        private void On_IsUpToDate(object sender, EventArgs e)
        {
            // Up to date: the current and available versions are both the running assembly's
            // version, and the type is None.
            _UpdateInfo = CreateFrom(Assembly);
            _Logger.LogInformation($"-- Application is on newest version {_UpdateInfo.AvailableAppVersion} --");
        }
        private void On_UpdateAvailable(object sender, UpdateInfo e)
        {
            // The only place the raw UpdateInfo is kept for ExecuteUpdateAsync.
            _UpdateManagerUpdateInfo = e;
            _UpdateInfo = CreateFrom(e);
            _Logger.LogInformation($"-- New version available {_UpdateInfo.AvailableAppVersion} Mandatory: {_UpdateInfo.IsMandatoryUpdate} --");
        }
        private void On_DownloadStarted(object sender, UpdateInfo e)
        {
            _UpdateInfo = CreateFrom(e);
            _Logger.LogInformation($"-- Download started: {_UpdateInfo.AvailableAppVersion} Mandatory: {_UpdateInfo.IsMandatoryUpdate} --");
        }
        private void On_DownloadProgressChanged(object sender, DownloadProgressEventArgs e)
        {
            _Logger.LogInformation($"-- Download Progress: {e.ProgressPercentage}% Size: {e.CompletedSize} - {e.TotalSize}");
        }
        private void On_DownloadCompleted(object sender, UpdateInfo e)
        {
            _UpdateInfo = CreateFrom(e);
            _Logger.LogInformation($"-- Download completed: {_UpdateInfo.AvailableAppVersion} Mandatory: {_UpdateInfo.IsMandatoryUpdate} --");
        }
        private void On_DownloadCanceled(object sender, UpdateInfo e)
        {
            _UpdateInfo = CreateFrom(e);
            _Logger.LogInformation($"-- Update canceled {_UpdateInfo.AvailableAppVersion} --");
        }

        private void On_CloseApplication(object sender, System.EventArgs e)
        {
            // Reads _UpdateInfo, so it throws NullReferenceException before exiting if no handler
            // has set it yet.
            _Logger.LogInformation($"-- Restart needed to apply new update {_UpdateInfo.AvailableAppVersion} --");
            Environment.Exit(0);
        }

        private eTUpdateInfo CreateFrom(Assembly assembly)
        {
            return new eTUpdateInfo
            {
                CurrentAppVersion = assembly.GetName().Version,
                AvailableAppVersion = assembly.GetName().Version,
                Details = new eTUpdateInfoDetails
                {
                    Type = eTUpdateType.None
                }
            };
        }

        private eTUpdateInfo CreateFrom(UpdateInfo info)
        {
            // Version.Parse throws FormatException when either version string is not a valid
            // version.
            return new eTUpdateInfo
            {
                CurrentAppVersion = Version.Parse(info.InstalledVersion),
                AvailableAppVersion = Version.Parse(info.CurrentVersion),
                Details = new eTUpdateInfoDetails
                {
                    Type = info.Type == UpdateType.Mandatory ? eTUpdateType.Mandatory : eTUpdateType.Recommended
                }
            };
        }
    }
}
