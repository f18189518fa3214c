// The example that plays the host: the client's shell and its LIVE_VIEWER manager, which load
// MultiMonitorMan. Each line typed on standard input becomes an event or a reply (see README).
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;
using CommonLib.IManager;
using CommonMultiMonitor;
using DllMultiMonitorMan;

namespace MultiMonitorHost
{
    /// <summary>
    /// LIVE_VIEWER 역할: 매니저의 LIVE_VIEWER 입구를 받아 오는 요청을 출력한다.
    /// </summary>
    class LiveViewerSink : IManInputSink
    {
        /// <summary>
        /// Only the two type fields are set here; m_BaseMan stays null, so requests are handled by
        /// the Request override below and not passed on.
        /// </summary>
        public LiveViewerSink()
        {
            m_nManType = MAN_TYPE.LIVE_VIEWER;
            m_nDestManType = MAN_TYPE.MULTI_MONITOR;
        }
        /// <summary>
        /// Requests that the manager sends through its LIVE_VIEWER input end here, because
        /// AcceptInput in Main linked that input to this sink. Requestors print top of stack first,
        /// and every MultiMonitorObj in the data lists its viewers. Returning SUCCESS tells the
        /// manager the request was taken.
        /// </summary>
        public override int Request(ref RequestObj ReqObj)
        {
            Console.WriteLine("REQUEST {0}/{1} requestors [{2}]", ReqObj.m_nCommand, ReqObj.m_nSubCommand, string.Join(",", ReqObj.m_stkRequestor));
            foreach (MultiMonitorObj mmObj in ReqObj.m_lstData.OfType<MultiMonitorObj>())
            {
                foreach (FormMultipleMonitor frmMonitor in mmObj.m_MultiMonitor)
                {
                    // The tile figure is the number of child controls of the viewer's XScreen.
                    Console.WriteLine("  viewer screen {0}: {1} tiles at {2},{3}", frmMonitor.nScreenID, frmMonitor.xScreen.Controls.Count, frmMonitor.Location.X, frmMonitor.Location.Y);
                }
            }
            return (int)RES_CODE.SUCCESS;
        }
    }

    static class Program
    {
        static MultiMonitorMan m_MultiMonitorMan;
        static LiveViewerSink m_LiveViewer = new LiveViewerSink();

        [STAThread]
        static void Main()
        {
            m_MultiMonitorMan = new MultiMonitorMan();
            // SysInfo is filled before the manager starts. Main monitor 0 is fixed at 16 tiles,
            // and monitors 1 to 3 get 16, 9 and 4.
            DataCenter.GetInstance().SysInfo = MakeSystemInfo(new[] { "16", "9", "4" });
            // AcceptInput links both ways: the manager's requests reach LiveViewerSink.Request,
            // and Send reaches the manager through m_Input.
            m_LiveViewer.AcceptInput(m_MultiMonitorMan.GetInput(MAN_TYPE.LIVE_VIEWER));
            // Lines are read only after Load, so the form's handle exists before anything is
            // Invoked on it.
            m_MultiMonitorMan.Load += (sender, args) =>
            {
                m_MultiMonitorMan.StartService();
                // As a background thread it does not keep the process alive once the form closes.
                new Thread(ReadLines) { IsBackground = true }.Start();
            };
            Application.Run(m_MultiMonitorMan);
        }

        /// <summary>
        /// 입력 줄을 읽는 스레드: 보낸 것은 매니저의 메시지 스레드를 거친다.
        /// </summary>
        static void ReadLines()
        {
            string strLine;
            // ReadLine returns null at end of input. Only then does the service stop and the form
            // close, and Close is marshalled through Invoke onto the form's thread.
            while ((strLine = Console.ReadLine()) != null)
            {
                // A blank line gives zero tokens and is skipped by the Length check below.
                string[] tokens = strLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (tokens.Length > 0 && !Send(tokens))
                    {
                        Console.WriteLine("can't read: {0}", strLine);
                    }
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is IndexOutOfRangeException)
                {
                    // Bad lines are reported and reading goes on. For example, "REQ_LOGIN SUCCESS
                    // 1" has no tile token, so tokens[3] throws IndexOutOfRangeException.
                    Console.WriteLine("can't read: {0} ({1})", strLine, ex.Message);
                }
            }
            m_MultiMonitorMan.StopService();
            m_MultiMonitorMan.Invoke(new Action(m_MultiMonitorMan.Close));
        }

        /// <summary>
        /// Events fall through to OnEvent at the end, while responses return early after
        /// OnResponse. The result is false only when the first token is neither a keyword nor an
        /// EVENT_TYPE or REQ_TYPE name.
        /// </summary>
        static bool Send(string[] tokens)
        {
            IManInput Input = m_LiveViewer.m_Input;
            EventObj evtObj = new EventObj();
            EVENT_TYPE nEvent;
            REQ_TYPE nRequest;
            switch (tokens[0])
            {
                // The password is tokens[2], so a line without it throws and is reported by
                // ReadLines.
                case "login":   // login GROUP PASSWORD [PERMISSION,...]
                    evtObj.m_nCommand = EVENT_TYPE.LOGIN;
                    evtObj.m_lstData.Add(MakeUserGroup(tokens));
                    evtObj.m_lstData.Add(new User { m_strPassword = tokens[2] });
                    break;
                case "user":    // user GROUP [PERMISSION,...]
                    evtObj.m_nCommand = EVENT_TYPE.UPDATE_OBJECT;
                    evtObj.m_nSubCommand = SUB_EVENT_TYPE.UPDATE_USER;
                    evtObj.m_lstData.Add(MakeUserGroup(tokens));
                    break;
                case "config":  // config TILES1 TILES2 TILES3 [avi] [LANGUAGE]
                    SystemInfo sysInfo = MakeSystemInfo(tokens.Skip(1).ToArray());
                    // The new settings go into DataCenter and also travel in the event's data.
                    DataCenter.GetInstance().SysInfo = sysInfo;
                    evtObj.m_nCommand = EVENT_TYPE.UPDATE_OBJECT;
                    evtObj.m_nSubCommand = SUB_EVENT_TYPE.CONFIG;
                    evtObj.m_lstData.Add(sysInfo);
                    break;
                case "show":
                case "hide":
                    evtObj.m_nCommand = EVENT_TYPE.SHOW_VIEWER;
                    evtObj.m_lstData.Add(new ShowViewer { m_bShow = tokens[0] == "show", m_nManType = MAN_TYPE.UI_MAN });
                    break;
                default:
                    // EVENT_TYPE is tried before REQ_TYPE, so "MULTI_MONITOR", a name in both
                    // enums, always becomes an event.
                    if (Enum.TryParse(tokens[0], out nEvent))   // EVENT_TYPE [SUB_EVENT_TYPE] [PARAM] [PARAM2]
                    {
                        evtObj.m_nCommand = nEvent;
                        int nNext = 1;
                        // A second token that starts with a digit or '-' is a parameter, not a
                        // sub-event. "MULTI_MONITOR MULTI_MONITOR_ARRANGE 2" moves nNext to 2,
                        // which gives m_nParam 2 and m_nParam2 0. "MULTI_MONITOR 2 5" gives 2 and
                        // 5.
                        if (tokens.Length > 1 && !char.IsDigit(tokens[1][0]) && tokens[1][0] != '-')
                        {
                            evtObj.m_nSubCommand = (SUB_EVENT_TYPE)Enum.Parse(typeof(SUB_EVENT_TYPE), tokens[nNext++]);
                        }
                        evtObj.m_nParam = tokens.Length > nNext ? int.Parse(tokens[nNext]) : 0;
                        evtObj.m_nParam2 = tokens.Length > nNext + 1 ? int.Parse(tokens[nNext + 1]) : 0;
                        break;
                    }
                    if (Enum.TryParse(tokens[0], out nRequest))   // REQ_TYPE RES_CODE SCREEN TILE [DATUM]
                    {
                        RequestObj resObj = new RequestObj(nRequest, SUB_REQ_TYPE.NONE);
                        resObj.m_nResCode = (RES_CODE)Enum.Parse(typeof(RES_CODE), tokens[1]);
                        resObj.m_nScreenID = uint.Parse(tokens[2]);
                        resObj.m_nTileID = uint.Parse(tokens[3]);
                        if (tokens.Length > 4)
                        {
                            // The remaining tokens are joined with single spaces, so a string
                            // datum can hold spaces, with runs of spaces reduced to one.
                            resObj.m_lstData.Add(ParseDatum(string.Join(" ", tokens.Skip(4))));
                        }
                        Input.OnResponse(resObj);
                        return true;
                    }
                    return false;
            }
            Input.OnEvent(evtObj);
            return true;
        }

        /// <summary>
        /// 1920x1080 은 Size, 2.5 는 float, true/false 는 bool, 그 밖은 문자열
        /// </summary>
        static object ParseDatum(string strDatum)
        {
            // The order matters. "1920x1080" becomes Size(1920,1080), "3" becomes the float 3
            // rather than an int, and "3x" fails all three parsers and stays a string.
            string[] size = strDatum.Split('x');
            int nWidth, nHeight;
            float fValue;
            bool bValue;
            if (size.Length == 2 && int.TryParse(size[0], out nWidth) && int.TryParse(size[1], out nHeight))
                return new Size(nWidth, nHeight);
            // InvariantCulture makes '.' the decimal mark whatever the machine's locale.
            if (float.TryParse(strDatum, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fValue))
                return fValue;
            if (bool.TryParse(strDatum, out bValue))
                return bValue;
            return strDatum;
        }

        static UserGroup MakeUserGroup(string[] tokens)
        {
            // For login the permission follows the password at index 3, and for user it sits at
            // index 2. Enum.Parse accepts "LIVE,PTZ" for this flags enum, giving 5, and an absent
            // token gives NONE.
            int nPermission = tokens[0] == "login" ? 3 : 2;
            return new UserGroup
            {
                Uuid = tokens[1],
                m_nPermission = tokens.Length > nPermission ? (USER_CAP)Enum.Parse(typeof(USER_CAP), tokens[nPermission]) : USER_CAP.NONE
            };
        }

        /// <summary>
        /// 모니터 1~3의 타일 개수, 그리고 avi / 언어 이름
        /// </summary>
        static SystemInfo MakeSystemInfo(string[] tokens)
        {
            SystemInfo sysInfo = new SystemInfo();
            // Tokens 0 to 2 map to monitors 1 to 3, so fewer than three tokens throws
            // IndexOutOfRangeException. Any later option other than "avi" must be a LANGUAGE_TYPE
            // name, as in "config 9 4 0 avi KOREAN".
            sysInfo.m_Monitor[0].m_nMaxTile = 16;
            for (int nIndex = 0; nIndex < 3; nIndex++)
            {
                sysInfo.m_Monitor[nIndex + 1].m_nMaxTile = int.Parse(tokens[nIndex]);
            }
            foreach (string strOption in tokens.Skip(3))
            {
                if (strOption == "avi")
                    sysInfo.m_nRecFileType = RECORD_FILE_TYPE.RECORD_AVI;
                else
                    sysInfo.m_nLanguage = (LANGUAGE_TYPE)Enum.Parse(typeof(LANGUAGE_TYPE), strOption);
            }
            return sysInfo;
        }
    }
}
