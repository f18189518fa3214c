/*
 * Writes timestamped trace lines tagged with a numeric service type and the sender's type name,
 * and defines the log codes used to key message dialogs.
 */
using System;
using System.Diagnostics;

namespace LogLib
{
    /// <summary>
    /// 로그 코드
    /// </summary>
    public enum LogCode { ERR_SYSTEM_MEMORY_FULL }

    public static class LogManager
    {
        /// <summary>
        /// 추적 로그 한 줄
        /// </summary>
        public static void OutputDebugString(uint nServiceType, object sender, string strText)
        {
            // A null sender leaves the middle tag empty, so a line reads like "[12:00:00.000][0][]
            // text", with LIVE_VIEWER printed as 0.
            Trace.WriteLine(string.Format("[{0:HH:mm:ss.fff}][{1}][{2}] {3}", DateTime.Now, nServiceType, sender == null ? "" : sender.GetType().Name, strText));
        }
    }
}
