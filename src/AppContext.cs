using System;
using System.IO;

namespace BelriZo
{
    /// <summary>
    /// The program's data folder, LocalApplicationData/BelriZo, and its log.
    /// </summary>
    internal static class AppContext
    {
        private static readonly object _logLock = new object();

        public static string DataFolder
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BelriZo");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// Appends one line, a time stamp and the parts, to log.txt in the data folder.
        /// </summary>
        public static void Log(params string?[] parts)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + string.Join(" ", parts) + Environment.NewLine;
            lock (_logLock)
            {
                File.AppendAllText(Path.Combine(DataFolder, "log.txt"), line);
            }
        }
    }
}
