/*
 * Writes one line per call, formatted as time, message type in brackets, then the message; a
 * single lock keeps concurrent callers from interleaving their appends.
 */
using System;
using System.IO;

namespace MELNOTOR.Log
{
    public enum MsgType
    {
        Normal,
        Warning,
        Error
    }

    /// <summary>
    /// 日志：每天一个文件，写在程序集旁的log目录中
    /// </summary>
    public static class Logger
    {
        private static readonly object myLock = new object();

        public static void wirte(MsgType type, string message)
        {
            lock (myLock)
            {
                string folder = Path.Combine(Path.GetDirectoryName(typeof(Logger).Assembly.Location), "log");
                // CreateDirectory does nothing when the folder already exists, so it can run on
                // every write.
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, type, message, Environment.NewLine));
            }
        }

        /// <summary>
        /// Logs the exception's full ToString text, including its stack trace, at Error level.
        /// </summary>
        public static void wirte(Exception ex)
        {
            wirte(MsgType.Error, ex.ToString());
        }
    }
}
