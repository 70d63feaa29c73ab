using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace syriRia.eTerminalService.ExternalAPI
{
    using System;
    using System.Linq;
    using System.Net.Http.Headers;

    /// <summary>
    /// Klasse <see cref="Utility"/> definiert statische Methoden, die im gesamten eTerminal Service nutzbar sind.
    /// </summary>
    /// <remarks>
    /// Die Erstellung von Instanzen dieser Klasse sind nicht vorgesehen.
    /// Jede Funktion stellt einen bestimmten Hilfsvorgang bereit, daher sind alle Methoden innerhalb dieser Klasse statisch.
    /// </remarks>
    public static class Utility
    {
        #region " Properties "

        #region " Helper Properties "

        /// <summary>
        /// Gets ob das aktuelle Betriebssystem Linux ist.
        /// </summary>
        public static bool IsLinux
        {
            get
            {
                return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
            }
        }
        #endregion

        #endregion

        #region " Functions "

        #region " Validation "

        /// <summary>
        ///  Konvertiert den relativen Pfad in einen absoluten, sofern er nicht leer ist.
        /// </summary>
        /// <param name="path">Der relative Pfad</param>
        /// <returns>Einen absoluten Pfad</returns>
        public static string ConvertToAbsolutePathIf(string path)
        {
            // A null or empty path is returned unchanged rather than resolved against the service
            // root.
            string result = null;
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            else
            {
                // Relative Pfade starten beginnen mit einem "\", das die SerivceDirName erstetzt
                if (path.StartsWith("\\") && !path.StartsWith("\\\\"))
                {
                    // A single leading backslash marks the path as relative to the service
                    // directory. Removing it stops GetAbsolutePath from combining the path with
                    // the drive root instead.
                    path = path.Substring(1);
                }

                result = GetAbsolutePath(GetAndSetServiceRootDirIF(true), path);

                if(IsLinux)
                {
                    // Separators are normalised after resolving, so Windows-style configured paths
                    // such as "\data\x" become "/…/data/x" on Linux.
                    result = result.Replace('\\', '/');
                }
            }

            return result;
        }

        /// <summary>
        /// Ermittelt den absoluten Pfad aus dem relativen Pfad und einem optionalen Basis-Pfad.
        /// </summary>
        /// <param name="basePath">Der Basis-Pfad des eTerminal Service (optional)</param>
        /// <param name="path">Der relative Pfad</param>
        /// <returns>Gibt einen absoluten Pfad</returns>
        public static string GetAbsolutePath(string basePath, string path)
        {
            // Result ist nur im If path is rooted oder wird im Path path.Combine gefüllt
            string result = null;

            if (path == null)
            {
                return null;
            }

            // A null base path falls back to the current working directory, not to the service
            // directory.
            if (basePath == null)
            {
                // Use the current working directory as base path
                basePath = Path.GetFullPath(".");
            }
            else
            {
                // The recursion is bounded, because the inner call always passes a null base.
                basePath = GetAbsolutePath(null, basePath);
            }

            // A path whose root is only "\" counts as rooted on Windows but has no drive, so it is
            // sent to the combine branch.
            if (Path.IsPathRooted(path) && !("\\".Equals(Path.GetPathRoot(path))))
            {
                // Just return
                result = path;
            }
            else
            {
                // Otherwise Combine full path with base path
                if (path.StartsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    // If it starts with a separator it is combined with the root of the base path.
                    result = Path.Combine(
                        Path.GetPathRoot(basePath),
                        path.TrimStart(Path.DirectorySeparatorChar));
                }
                else
                {
                    // Path.Combine returns path alone if path is rooted, so a "\x" path on a
                    // non-Windows system can still end up here.
                    result = Path.Combine(basePath, path);
                }
            }

            // Return the combined full path
            return Path.GetFullPath(result);
        }

        /// <summary>
        /// Gets the ServiceRoot Dir from AppContext.BaseDirectory.
        /// </summary>
        /// <param name="setDetectedDir">if set to <c>true</c> [set detected dir].</param>
        /// <returns></returns>
        public static string GetAndSetServiceRootDirIF(bool setDetectedDir = true)
        {
            // BaseDirectory normally ends with a separator, so GetDirectoryName returns that
            // directory itself, not its parent. setDetectedDir does not affect the result.
            return Path.GetDirectoryName(AppContext.BaseDirectory);
        }

        #endregion

        #endregion


    }
}
