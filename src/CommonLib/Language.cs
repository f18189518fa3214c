using System;
using System.Collections.Generic;
using System.IO;

namespace CommonLib
{
    /// <summary>
    /// 문자열 리소스: 프로그램 옆의 Language.txt (한 줄에 ID=문자열)
    /// </summary>
    public class Language
    {
        static Language m_Instance;

        Dictionary<string, string> m_dicText = CommUtil.ReadKeyValueFile("Language.txt");

        public static Language GetInstance()
        {
            lock (typeof(Language))
            {
                if (m_Instance == null)
                {
                    m_Instance = new Language();
                }
                return m_Instance;
            }
        }
        /// <summary>
        /// ID의 문자열. 없는 ID는 ID 그대로.
        /// </summary>
        public string GetText(string strID)
        {
            string strText;
            return m_dicText.TryGetValue(strID, out strText) ? strText : strID;
        }
    }

    /// <summary>
    /// 프로그램 옆의 Settings.ini (한 줄에 KEY=VALUE) 에서 읽은 설정
    /// </summary>
    public static class INI_VALUE
    {
        /// <summary>
        /// 로그인할 때 검색 키워드 템플릿 목록도 요청할지 (1: 예)
        /// </summary>
        public static bool USE_CUSTOM_KEYWORD_LIST = ReadValue("USE_CUSTOM_KEYWORD_LIST") == "1";

        private static string ReadValue(string strKey)
        {
            string strValue;
            return CommUtil.ReadKeyValueFile("Settings.ini").TryGetValue(strKey, out strValue) ? strValue : null;
        }
    }
}
