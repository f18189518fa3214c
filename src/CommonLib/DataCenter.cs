namespace CommonLib
{
    /// <summary>
    /// 클라이언트가 함께 쓰는 데이타 (SysInfo는 호스트가 설정하기 전까지 null)
    /// </summary>
    public class DataCenter
    {
        static readonly DataCenter m_Instance = new DataCenter();

        public SystemInfo SysInfo;

        public static DataCenter GetInstance()
        {
            return m_Instance;
        }
    }

    /// <summary>
    /// 시스템 설정
    /// </summary>
    public class SystemInfo
    {
        public RECORD_FILE_TYPE m_nRecFileType;
        public LANGUAGE_TYPE m_nLanguage;
        public bool m_bKeepLastEnvironment;
        /// <summary>
        /// 0번은 메인 모니터, 1~3번은 다중 모니터 뷰어
        /// </summary>
        public MonitorInfo[] m_Monitor = { new MonitorInfo(), new MonitorInfo(), new MonitorInfo(), new MonitorInfo() };
    }

    /// <summary>
    /// 모니터 하나의 설정
    /// </summary>
    public class MonitorInfo
    {
        /// <summary>
        /// 타일 개수 (0이면 사용 안함)
        /// </summary>
        public int m_nMaxTile;
        /// <summary>
        /// 표시할 디스플레이 번호 (1부터)
        /// </summary>
        public int m_nMonitorIndex = 1;
    }

    /// <summary>
    /// 유저 그룹
    /// </summary>
    public class UserGroup
    {
        public string Uuid;
        public USER_CAP m_nPermission;
    }

    /// <summary>
    /// 유저
    /// </summary>
    public class User
    {
        public string m_strPassword;
    }

    /// <summary>
    /// 뷰어 보이기/숨기기
    /// </summary>
    public class ShowViewer
    {
        public bool m_bShow;
        /// <summary>
        /// 보이기/숨기기를 한 매니저
        /// </summary>
        public MAN_TYPE m_nManType;
    }
}
