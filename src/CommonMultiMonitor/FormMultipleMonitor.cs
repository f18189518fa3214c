using System.Drawing;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using XScreenCtrl;

namespace CommonMultiMonitor
{
    /// <summary>
    /// 다중 모니터 뷰어: 한 Screen ID의 창. 위에 메뉴, 아래에 XScreen.
    /// 위치는 MultiMonitorMan이 Location으로 정한다.
    /// </summary>
    public class FormMultipleMonitor : BaseFormMan
    {
        public uint nScreenID;
        public XScreen xScreen;
        public MultiMonitorMenu MonitorMenu;

        /// <summary>
        /// 로그인 된 유저의 능력치
        /// </summary>
        public USER_CAP xScreenUserCap;

        /// <summary>
        /// 표시할 디스플레이 번호 (1부터)
        /// </summary>
        int m_nModuleID;

        /// <summary>
        /// 로그인 된 유저의 비밀번호
        /// </summary>
        string m_strPassword;

        /// <summary>
        /// 마지막 환경 유지 설정
        /// </summary>
        bool m_bKeepLastSetting;

        UserGroup m_UserGroup;

        DataCenter m_DataCenter;

        /// <summary>
        /// 요청을 보내는 곳 (MultiMonitorMan.Request)
        /// </summary>
        delegateRequest m_Request;

        /// <summary>
        /// 시퀀스 진행 여부
        /// </summary>
        bool m_bSequenceRunning;

        public FormMultipleMonitor(uint nScreenID, int nModuleID, int nMaxTile, delegateRequest Request, string strPassword)
        {
            this.nScreenID = nScreenID;
            m_nModuleID = nModuleID;
            m_Request = Request;
            m_strPassword = strPassword;
            m_nManType = MAN_TYPE.MULTI_MONITOR;
            Text = string.Format("Multi Monitor {0} (display {1})", nScreenID, nModuleID);
            StartPosition = FormStartPosition.Manual;
            Size = new Size(1280, 760);

            xScreen = new XScreen(nScreenID, nMaxTile) { Dock = DockStyle.Fill };
            MonitorMenu = new MultiMonitorMenu(this) { Dock = DockStyle.Top };
            Controls.Add(xScreen);
            Controls.Add(MonitorMenu);
        }

        public void IsKeepLastSetting(bool bKeepLastSetting)
        {
            m_bKeepLastSetting = bKeepLastSetting;
        }
        public void SetUserGroup(UserGroup userGroup)
        {
            m_UserGroup = userGroup;
        }
        public void SetDataCenter(DataCenter dataCenter)
        {
            m_DataCenter = dataCenter;
        }
        public void SetRequest(delegateRequest Request)
        {
            m_Request = Request;
        }

        /// <summary>
        /// 매니저가 이 뷰어를 닫을 때 쓴다.
        /// </summary>
        public void CloseByRequest()
        {
            Close();
        }
        public void StopSequence()
        {
            m_bSequenceRunning = false;
        }
        /// <summary>
        /// 영상이 열린 타일마다 영상 닫기를 요청한다.
        /// </summary>
        public void MediaAllClose()
        {
            foreach (TileStatus status in xScreen.TileStatuses)
            {
                if (status.m_bMediaOpen)
                {
                    RequestObj reqObj = new RequestObj(REQ_TYPE.REQ_MEDIA_CLOSE, SUB_REQ_TYPE.NONE);
                    reqObj.m_nScreenID = nScreenID;
                    reqObj.m_nTileID = status.m_nTileID;
                    Request(ref reqObj);
                }
            }
        }

        public override int Request(ref RequestObj ReqObj)
        {
            if (m_Request == null)
            {
                return (int)RES_CODE.ERR_INTERNAL;
            }
            return m_Request(ref ReqObj);
        }
        public override int OnEvent(EventObj EvtObj)
        {
            return xScreen.OnEvent(EvtObj);
        }
        public override int OnResponse(RequestObj ResObj)
        {
            return xScreen.OnResponse(ResObj);
        }
    }

    /// <summary>
    /// MULTI_MONITOR 요청에 실어 LIVE_VIEWER에 보내는 뷰어 배열
    /// </summary>
    public class MultiMonitorObj
    {
        public FormMultipleMonitor[] m_MultiMonitor;
    }
}
