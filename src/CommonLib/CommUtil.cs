using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.Devices;
using LogLib;

namespace CommonLib
{
    public static class CommUtil
    {
        /// <summary>
        /// 여유 물리 메모리의 하한 (바이트). 여유 메모리가 이 값 이하이면 CheckMemory가 false.
        /// </summary>
        public static ulong m_nMinFreeMemory = 200UL * 1024 * 1024;

        /// <summary>
        /// 여유 물리 메모리가 하한보다 많은지 확인
        /// </summary>
        /// <param name="bWriteLog">부족할 때 로그를 남길지</param>
        public static bool CheckMemory(bool bWriteLog)
        {
            ulong nFreeMemory = new ComputerInfo().AvailablePhysicalMemory;
            if (nFreeMemory > m_nMinFreeMemory)
            {
                return true;
            }
            if (bWriteLog)
            {
                LogManager.OutputDebugString((uint)SERVICE_TYPE.LIVE_VIEWER, null, "[MEMORY] free " + nFreeMemory + " bytes");
            }
            return false;
        }

        /// <summary>
        /// 프로그램 옆의 KEY=VALUE 파일을 읽는다 (없으면 빈 목록)
        /// </summary>
        internal static Dictionary<string, string> ReadKeyValueFile(string strFileName)
        {
            Dictionary<string, string> dicValue = new Dictionary<string, string>();
            string strPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strFileName);
            if (!File.Exists(strPath))
            {
                return dicValue;
            }
            foreach (string strLine in File.ReadAllLines(strPath))
            {
                int nPos = strLine.IndexOf('=');
                if (nPos > 0 && !strLine.StartsWith("#"))
                {
                    dicValue[strLine.Substring(0, nPos).Trim()] = strLine.Substring(nPos + 1).Trim();
                }
            }
            return dicValue;
        }
    }
}
