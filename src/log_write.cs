/*
 * Appends exception details to a daily log under a Log folder relative to the working directory,
 * holding a write lock so entries from the monitor threads do not interleave. Any failure while
 * logging is swallowed, so callers never get an exception from it.
 */
using System;
using System.IO;
using System.Threading;

namespace 气体监测上位机
{
    // 全局日志类
    internal class log_write
    {
        // 创建写入锁，保证多线程安全
        private static readonly ReaderWriterLockSlim LogWriteLock = new ReaderWriterLockSlim();

        public static void LogWrite(Exception ex)
        {
            try
            {
                if (!Directory.Exists("Log"))
                {
                    Directory.CreateDirectory("Log");
                }
                // One file a day, named yyyyMMdd.
                string path = "Log\\" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                // Each entry is framed by a timestamp header and a footer, with message, inner
                // exception text (empty when there is none) and stack trace between.
                string txt = "\r\n----------------------" + DateTime.Now.ToString() + " --------------------------\r\n" + ex.Message + "\r\n" + ex.InnerException?.ToString() + "\r\n" + ex.StackTrace + "\r\n----------------------footer--------------------------\r\n";
                try
                {
                    LogWriteLock.EnterWriteLock();
                    File.AppendAllText(path, txt);
                }
                finally
                {
                    LogWriteLock.ExitWriteLock();
                }
            }
            catch { }
        }
    }
}
