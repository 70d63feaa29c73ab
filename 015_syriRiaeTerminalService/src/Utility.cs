/*
 * Static helpers shared across the service. They cover platform checks, feature switches driven by
 * marker files in the service root, network and machine-name lookups, path resolution against the
 * service root, creation of standard subfolders, rounding of DateTime to a TimeSpan grid, and
 * small collection extensions. Many helpers call GetAndSetServiceRootDirIF, which by default also
 * sets the process current directory to the root. That is why GetAbsolutePath with no base path
 * then resolves relative to the root. The lookup helpers catch exceptions and return null or
 * partial text instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using Microsoft.ApplicationInsights;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using syriRia.eTerminalService.EventLogViewer;
using System.Web;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace syriRia.eTerminalService
{
    public static partial class Utility
    {
        public static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        public static bool IsLinux => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

        /// <summary>
        /// Enabled by a "swagger.yes" file in the service root, or by a development hosting
        /// environment.
        /// </summary>
        public static bool AllowSwagger(IWebHostEnvironment env = null) 
        {
            return YesFileExists("swagger") || ( env != null && env.IsDevelopment() );
        }
        /// <summary>
        /// On unless a "healthCheck.no" file exists in the service root.
        /// </summary>
        public static bool AllowAppInsights() 
        { 
            return !NoFileExists("healthCheck");
        }
                
        /// <summary>
        /// Converts the first value of the parameter with Convert.ChangeType. For example,
        /// "?page=3" read as int gives 3. A missing or empty parameter gives default(T), and text
        /// that cannot convert throws.
        /// </summary>
        public static T GetQueryParameterValue<T>(this IQueryCollection httpQuery, string queryParameterName)
        {
            return httpQuery.TryGetValue(queryParameterName, out StringValues token) && !string.IsNullOrEmpty(token.FirstOrDefault()) ? 
                (T)Convert.ChangeType(token.FirstOrDefault(), typeof(T)) : default(T);            
        }

        public static string GetLocalIP()
        {
            string localIP = null;
            try
            {
                // Connecting a UDP socket sends nothing; it only picks the route, so LocalEndPoint
                // is the IPv4 address of the interface used for outgoing traffic.
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, 0))
                {
                    socket.Connect("8.8.8.8", 65530);
                    IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
                    localIP = endPoint.Address.ToString();
                }
            }
            catch { }
            // Without a usable route, falls back to the first IPv4 address the host name resolves
            // to; the result stays null if there is none.
            if (string.IsNullOrEmpty(localIP))
            {
                var host = Dns.GetHostAddresses(Dns.GetHostName())
                    .Where(x => x.AddressFamily == AddressFamily.InterNetwork);
                localIP = host.FirstOrDefault()?.ToString();
            }
            return localIP;
        }

        /// <summary>
        /// Scans only the top level of the folder. Files that fail to load are skipped silently,
        /// and a missing folder makes Directory.GetFiles throw.
        /// </summary>
        public static IEnumerable<Assembly> LoadAssemblies(string folderPath)
        {
            var assemblies = new List<Assembly>();
            var dllFiles = Directory.GetFiles(folderPath, "*.dll");
            foreach (string dllFile in dllFiles)
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(dllFile);
                    assemblies.Add(assembly);
                }
                catch { }
            }
            return assemblies;
        }


        public static string TryGetComputerName()
        {
            string computerName = null;
            try
            {
                computerName = Environment.MachineName;
            }
            catch (Exception err)
            {
                Console.WriteLine("Detect GetComputerName failed" + err.ToString());
            }
            return computerName;
        }

        public static string TryGetComputerDNS_Names()
        {
            string str = null;
            try
            {
                // Select is lazy, so the reverse lookups run inside string.Join. If one fails, str
                // keeps "MACHINE;" with no host names.
                var array = Dns.GetHostAddresses(Environment.MachineName).Where(x => x.AddressFamily == AddressFamily.InterNetwork).Select(x => Dns.GetHostEntry(x).HostName);
                // Result looks like "MACHINE;host-a;host-b".
                str = Environment.MachineName + ";";
                str += string.Join(';', array);
            }
            catch (Exception err)
            {
                Console.WriteLine("Detect GetComputerDNS failed" + err.ToString());
            }

            return str;
        }

        public static string TryGetComputerV4_IPS()
        {
            string str = null;
            try
            {
                var array = Dns.GetHostAddresses(Environment.MachineName).Where(x => x.AddressFamily == AddressFamily.InterNetwork).Select(x => x.ToString());
                str = string.Join(';', array);
            }
            catch (Exception err)
            {
                Console.WriteLine("Detect GetComputerIps failed" + err.ToString());
            }

            return str;
        }

        public static string TryGetServiceDisplayName()
        {
            string displayName = null;
            try
            {
                string key = "SOFTWARE\\WOW6432Node\\syriRia";
                // Passing false leaves the process current directory unchanged.
                string rootDir = GetAndSetServiceRootDirIF(false);
                // Tries the Service subfolder of the root first, then the root itself; the result
                // is null when neither yields a display name or the lookup throws.
                displayName = EventLogViewer.Utils.SearchKey(key, "InstallFolder", Path.Combine(rootDir, "Service"), "DisplayName");
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = EventLogViewer.Utils.SearchKey(key, "InstallFolder", rootDir, "DisplayName");
                }
                if (string.IsNullOrEmpty(displayName))
                {
                    Console.WriteLine($"[SERVICE] ServiceDisplayName not set");
                }
                else
                {
                    Console.WriteLine($"[SERVICE] ServiceDisplayName found: " + displayName);
                }
            }
            catch (Exception err)
            {
                Console.WriteLine("[EVENTLOG] Detect ServiceDisplayName failed use fallback: " + err.ToString());
            }

            return displayName;
        }

        /// <summary>
        /// Resolves a path against the service root. For example, "\Settings\a.json" becomes
        /// "Settings\a.json" and then "&lt;root&gt;\Settings\a.json". Null or empty input is
        /// returned unchanged.
        /// </summary>
        public static string ConvertToAbsolutePathIf(string path) 
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            // A single leading backslash is removed, so the path resolves under the service root and
            // not under the drive root; a network share path (two backslashes) is kept.
            if (path.StartsWith( '\\' ) && !path.StartsWith("\\\\"))
            {
                path = path.Substring(1);
            }
            string retVal = GetAbsolutePath(GetAndSetServiceRootDirIF(), path);
            if (IsLinux)
            {
                // Converts Windows separators so paths stored with backslashes still work on
                // Linux.
                retVal = retVal.Replace('\\', '/');
            }
            return retVal;
        }

        public static string GetPluginsRootDir()
        {
            return GetRootSubDir("Plugins");
        }
        
        public static string GetSettingsRootDir()
        {
            return GetRootSubDir("Settings");
        }

        public static string GetEnvironmentSettingsRootDir()
        {
            return GetRootSubDir("EnvironmentSettings");
        }

        public static string GetExternalResourcesRootDir()
        {
            return GetRootSubDir("ExternalResources");
        }

        public static string GetExternalResourcesMediaRootDir()
        {
            return GetRootSubDir("ExternalResources/media");
        }

        public static string GetWebRootDir()
        {
            string wwwrootDir = GetRootSubDir("wwwroot");
            return wwwrootDir;
        }

        /// <summary>
        /// Creates the folder on first use; CreateDirectory also builds intermediate folders, so
        /// "ExternalResources/media" works on a fresh root.
        /// </summary>
        public static string GetRootSubDir(string subFolder)
        {
            var root = GetAndSetServiceRootDirIF();
            string retVal = Path.Combine(root, subFolder);
            if (!Directory.Exists(retVal))
            {
                Directory.CreateDirectory(retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Failures are logged only when a logger is passed; otherwise they are ignored.
        /// </summary>
        public static void TryCreateDirectory(this string directoryPath, ILogger logger = null)
        {
            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, "TryCreateDirectory failed");
            }
        }

        
        public static bool YesFileExists(string name) => FlagFileExists(name, "yes");
        
        public static bool NoFileExists(string name) => FlagFileExists(name, "no");

        /// <summary>
        /// Checks for "&lt;root&gt;/&lt;name&gt;.&lt;flag&gt;", for example "swagger.yes".
        /// </summary>
        public static bool FlagFileExists(string name, string flag)
        {
            string root = GetAndSetServiceRootDirIF();
            var filePath = Path.Combine(root, name + "." + flag);
            var retVal = File.Exists(filePath);
            return retVal;
        }

        /// <summary>
        /// Root order: the folder of AppContext.BaseDirectory (the trailing separator is dropped,
        /// so "/opt/et/" gives "/opt/et"), then the host's ContentRootPath once a service provider
        /// exists, then the temp folder. By default it also changes the process-wide current
        /// directory.
        /// </summary>
        public static string GetAndSetServiceRootDirIF(bool setDetectedDir = true)
        {
            string retVal = Path.GetDirectoryName(AppContext.BaseDirectory);
            if (string.IsNullOrEmpty(retVal) && AppContextService._ServiceProvider != null)
            {
                retVal = AppContextService._ServiceProvider.GetService<IWebHostEnvironment>().ContentRootPath;
            }
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = Path.GetTempPath();
            }
            if (setDetectedDir)
            {
                System.IO.Directory.SetCurrentDirectory(retVal);
            }
            return retVal;
        }

        public static string GetAbsolutePath(string path)
        {
            return GetAbsolutePath(null, path);
        }

        /// <summary>
        /// Rooted paths other than a bare "\" root are returned as they are. A path starting with
        /// the separator goes onto the drive of the base, so base C:\et with "\logs" gives C:\logs.
        /// Other paths are joined to the base, so "..\x" with C:\et\svc gives C:\et\x. A null path
        /// returns null.
        /// </summary>
        public static string GetAbsolutePath(string basePath, string path)
        {
            if (path == null) return null;
            if (basePath == null)
            {
                basePath = Path.GetFullPath("."); // quick way of getting current working directory
            }
            else
            {
                // The inner call has a null base, so the recursion is only one level deep.
                basePath = GetAbsolutePath(null, basePath); // to be sure full path is built out of the working directory
            }
            string retVal;
            if (Path.IsPathRooted(path) && !"\\".Equals(Path.GetPathRoot(path)))
            {
                retVal = path;
            }
            else
            {
                if (path.StartsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    retVal =  Path.Combine(Path.GetPathRoot(basePath), path.TrimStart(Path.DirectorySeparatorChar));
                }
                else
                {
                    retVal = Path.Combine(basePath, path);
                }
            }
            return Path.GetFullPath(retVal); // resolves any internal "..\" to get the true full path.
        }

        /// <summary>
        /// Forces a lazy sequence to run, for example a Select with side effects; a null source
        /// does nothing.
        /// </summary>
        public static void Execute<TSource>(this IEnumerable<TSource> source)
        {
            _ = source?.Count();
        }

        /// <summary>
        /// Ticks count from 0001-01-01, so the grid is aligned to that. With d = 15 min, 10:07 has
        /// remainder 7 min and moves 8 min to 10:15, while 10:15 stays unchanged. A zero d throws
        /// DivideByZeroException.
        /// </summary>
        public static DateTime RoundUp(this DateTime dt, TimeSpan d)
        {
            var modTicks = dt.Ticks % d.Ticks;
            var delta = modTicks != 0 ? d.Ticks - modTicks : 0;
            return new DateTime(dt.Ticks + delta, dt.Kind);
        }

        /// <summary>
        /// With d = 15 min, 10:07 drops its 7 min remainder to give 10:00.
        /// </summary>
        public static DateTime RoundDown(this DateTime dt, TimeSpan d)
        {
            var delta = dt.Ticks % d.Ticks;
            return new DateTime(dt.Ticks - delta, dt.Kind);
        }

        public static DateTime RoundToNearest(this DateTime dt, TimeSpan d)
        {
            var delta = dt.Ticks % d.Ticks;
            // Only a remainder strictly above half rounds up. With d = 15 min, 10:07:30 is exactly
            // half and gives 10:00, while 10:08 gives 10:15.
            bool roundUp = delta > d.Ticks / 2;
            var offset = roundUp ? d.Ticks : 0;

            return new DateTime(dt.Ticks + offset - delta, dt.Kind);
        }

        /// <summary>
        /// Lazy: items leave the queue only as they are enumerated. A queue of 5 with chunkSize 3
        /// yields 3 and keeps 2, and stopping early keeps the rest.
        /// </summary>
        public static IEnumerable<T> DequeueChunk<T>(this Queue<T> queue, int chunkSize)
        {
            for (int i = 0; i < chunkSize && queue.Count > 0; i++)
            {
                bool dequeSuccessful = queue.TryDequeue(out T dequeuedValue);
                if (dequeSuccessful)
                {
                    yield return dequeuedValue;
                }
            }
        }

        public static T PeekOrDefault<T>(this Stack<T> queue)
        {
            if(queue.Count > 0)
            {
                return queue.Peek();
            }
            return default(T);
        }

        /// <summary>
        /// Stack enumeration starts at the top, so index 0 is the next item Peek would return.
        /// Nothing is removed, and null elements are skipped, so fewer than chunkSize items may
        /// come back.
        /// </summary>
        public static IEnumerable<T> PeekChunk<T>(this Stack<T> queue, int chunkSize)
        {
            for (int iChunk = 0; iChunk < chunkSize && iChunk < queue.Count; iChunk++)
            {
                T elementAtChunk = queue.ElementAtOrDefault(iChunk);
                if (elementAtChunk != null) { 
                    yield return elementAtChunk; 
                }
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the dictionary is null, the key is absent or
        /// TryRemove throws, for example on a null key.
        /// </summary>
        public static bool Remove<TKey, TVal>(this ConcurrentDictionary<TKey, TVal> dictionary, TKey key)
        {
            bool succ = false;
            try
            {
                if (dictionary != null)
                {
                    succ = dictionary.TryRemove(key, out TVal ignore);
                }
            }
            catch { }
            return succ;
        }

    }
}
