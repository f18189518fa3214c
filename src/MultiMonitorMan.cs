/*
 * Manages up to three extra viewer windows (FormMultipleMonitor), each holding a screen ID taken
 * from a small in-use table, and passes requests, responses and events between those windows and
 * the LIVE_VIEWER manager. Responses and events come in through the nested IExternalInput. When
 * they arrive off the form's thread they are queued with PushMessage; otherwise OnResponse and
 * OnEvent handle them directly. Those handlers either send a message to every window or find one
 * window by screen ID through GetXScreen. Evt_MultiMonitor creates, grows, shrinks or closes the
 * window array and replies with the resulting array, while every request raised here or by the
 * windows leaves through Request to LIVE_VIEWER. Login must come before the windows are built,
 * because the user group, permission and password it stores are handed to each new window; logout
 * closes every window and pauses event handling until the next login.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

using XScreenCtrl;
using CommonLib;
using CommonLib.IManager;
using CommonLib.Control;
using CommonLib.Channels;
using CommonMultiMonitor;
using CommonMessageForms;
using LogLib;
using System.Runtime.InteropServices;
using ReportLib;
using System.Diagnostics;

namespace DllMultiMonitorMan
{
    /// <summary>
    /// The manager is itself a tiny form, which gives it a handle for InvokeRequired and Invoke,
    /// while the visible content lives in the FormMultipleMonitor array. The array and the
    /// screen-ID table must stay in step: each open window holds one ID marked true, and every
    /// close path in this class sets that ID back to false.
    /// </summary>
    public class MultiMonitorMan : BaseFormMan
    {
        /// <summary>
        /// 스케줄된 레포트 매니저
        /// </summary>
        ScheduledReportMan m_ScheduledReportMan = new ScheduledReportMan();

        /// <summary>
        /// 다중 모니터 생성시 초기화에 필요함.
        /// </summary>
        DataCenter m_DataCenter;

        /// <summary>
        /// 다중 모니터 리스트
        /// 줄면서 Display Index 가 바뀌면 문제 생김 .
        /// </summary>
        FormMultipleMonitor[] m_frmMonitor;

        /// <summary>
        /// 현재 유저 그룹
        /// </summary>
        UserGroup CurrentUserGroup;

        /// <summary>
        /// 언어셋
        /// </summary>
        LANGUAGE_TYPE m_nCurLanguageType;

        /// <summary>
        /// 로그인 된 유저의 능력치
        /// </summary>
        USER_CAP CurrentUserCap;

        /// <summary>
        /// 이전에 생성한 모니터 개수
        /// </summary>
        private int m_PreSubMonitorNum = 0;

        /// <summary>
        /// 선택된 타일의 Screen ID
        /// </summary>
        public uint m_nSelectedScreenID;

        /// <summary>
        /// 선택된 타일의 TileID
        /// </summary>
        public uint m_nSelectedTileID;

        /// <summary>
        /// 로그인 된 유저의 비밀번호
        /// </summary>
        private string m_strPassword;

        /// <summary>
        /// 유저 권한
        /// </summary>
        private USER_CAP m_UserCap;

        /// <summary>
        /// 스크린 ID 리스트
        /// </summary>
        Dictionary<uint, bool> m_dicXScreenID = new Dictionary<uint, bool>();

        /// <summary>
        /// 다음에 등록할 스크린 ID
        /// </summary>
        private uint m_xScreenID = 2;

        /// <summary>
        /// 경고메시지 중복호출방지
        /// </summary>
        OneBtnForm WaranMsg = null;

        /// <summary>
        /// 녹화에러메세지
        /// </summary>
        OneBtnForm RecordingErrorMsgBox;

        /// <summary>
        /// 다중 모니터 생성자
        /// </summary>
        public MultiMonitorMan()
        {
            // The shared DataCenter's SysInfo supplies the tile counts, monitor indexes and
            // recording file type read in Evt_MultiMonitor and OnSelectedTile.
            m_DataCenter = DataCenter.GetInstance();
            m_nManType = MAN_TYPE.MULTI_MONITOR;

            CommonLanguage = Language.GetInstance();
            // Registers the input that RequestEx looks up for LIVE_VIEWER; every outgoing request
            // from this manager and its windows depends on it, and without it RequestEx returns
            // -1.
            AddInput(new IExternalInput(this, MAN_TYPE.LIVE_VIEWER));
            // Shrinks the manager's own form to 1x1 pixels; the windows in m_frmMonitor carry the
            // viewer content.
            this.ClientSize = new Size(1, 1);
            // Seeds the ID table with 2, 3 and 4, all free, because the counter starts at 2.
            InitializeAvailableXScreenID();
            // Starting from an empty array lets every loop over m_frmMonitor.Length run before the
            // first arrangement event has built any window.
            m_frmMonitor = new FormMultipleMonitor[0]; // 안 널뜨게...
        }
        /// <summary>
        /// 사용 가능한 XScreen ID 3개를 초기화
        /// </summary>
        public void InitializeAvailableXScreenID()
        {
            // Uses the same lock as GetAvailableXScreenID and the close paths, which also read and
            // write the table.
            lock (m_dicXScreenID)
            {
                for (int xScreenCount = 0; xScreenCount < 3; xScreenCount++)
                {
                    // Each pass adds the counter as a free key and then advances it, so a second
                    // call would add 5, 6 and 7 instead of resetting the existing entries.
                    m_dicXScreenID[m_xScreenID++] = false;
                }
            }
        }
        /// <summary>
        /// Language singleton used for every tooltip and message text in this class; it is assigned
        /// in the constructor before any handler can run.
        /// </summary>
        Language CommonLanguage;
        /// <summary>
        /// 타일이 선택되어 있다는 이벤트 처리부
        /// </summary>
        /// <param name="args"></param>
        void OnSelectedTile(object sender, TileEventArgs args)
        {
            
            // One callback serves two purposes: a recording-stop notice flagged by
            // m_bRecordStopNotify, and an ordinary tile selection handled in the else branch.
            if (args.Status.m_bRecordStopNotify)
            {
                SystemInfo sysInfo = m_DataCenter.SysInfo;

                if (sysInfo != null)
                {
                    // Warns about large frames only when the system records to AVI. For example,
                    // 2048x1536 gives 3,145,728 pixels and passes the first test, while 1600x1200
                    // gives 1,920,000 and is matched only by the explicit size check.
                    if (args.Status.m_nImgHeight * args.Status.m_nImgWidth >= 3000000 || (args.Status.m_nImgWidth == 1600 && args.Status.m_nImgHeight == 1200))
                    {
                        if (sysInfo.m_nRecFileType == RECORD_FILE_TYPE.RECORD_AVI)
                        {
                            // Keeps a single warning form, so a repeated notice brings the same
                            // form forward instead of stacking new ones.
                            if (WaranMsg == null)
                            {
                                WaranMsg = new OneBtnForm(CommonLib.Language.GetInstance().GetText("IDS_CMS_WARNING"), MSG_IMAGE_TYPE.TYPE_ERR);
                                WaranMsg.MessageText = CommonLib.Language.GetInstance().GetText("IDS_CMS_OVER_THREE_MEGA_PIXEL_FOR_AVI_BACKUP");

                                // Opens the warning on the display that holds this manager's form.
                                WaranMsg.ParentScreeen = Screen.FromControl(this);
                                WaranMsg.TopMost = true;
                                WaranMsg.Show();
                            }
                            else
                            {
                                // 메세지 폼의 핸들 존재여부 체크.
                                if (WaranMsg.IsHandleCreated)
                                {
                                    // A form whose handle still exists is still usable, so it is
                                    // only activated and shown again.
                                    WaranMsg.Activate();
                                    WaranMsg.Show();
                                }
                                else
                                {
                                    // After the user has closed the form its handle is gone, so
                                    // the old object is disposed and rebuilt with the same title,
                                    // text and screen.
                                    WaranMsg.Dispose();
                                    WaranMsg = null;

                                    WaranMsg = new OneBtnForm(CommonLib.Language.GetInstance().GetText("IDS_CMS_WARNING"), MSG_IMAGE_TYPE.TYPE_ERR);
                                    WaranMsg.MessageText = CommonLib.Language.GetInstance().GetText("IDS_CMS_OVER_THREE_MEGA_PIXEL_FOR_AVI_BACKUP");

                                    WaranMsg.ParentScreeen = Screen.FromControl(this);
                                    WaranMsg.TopMost = true;
                                    WaranMsg.Show();
                                }
                            }
                        }
                    }
                }
                //Viewer Area 쪽은 lock 안함. 부팅 시에 버튼 클릭 제어 때문에.. 확률 상 요기에서 문제는 안일어난다.
                args.Status.m_bRecordStopNotify = false;
            }

            else
            {
                // Builds the zoom label from the digital-zoom ratio with one decimal; a ratio of 2
                // is shown as 2.0 after the label text, and both zoom tooltips append it.
                string strLabel = string.Format("{0}  {1:0.0}", CommonLanguage.GetText("IDS_CMS_SCRREN_NOWPECENT"), args.Status.m_fDzRatio);
                // Remembers which tile and screen now hold the selection; the loop below makes
                // sure only that screen is marked selected.
                m_nSelectedTileID = args.Status.m_nTileID;
                m_nSelectedScreenID = args.nScreenID;
                // Visits every window. The window that owns the selected tile is marked selected
                // and gets its buttons set from the tile state, and every other window is unmarked
                // with its buttons disabled.
                for (int monitorIter = 0; monitorIter < m_frmMonitor.Length; monitorIter++)
                {
                    if (m_frmMonitor[monitorIter].nScreenID == m_nSelectedScreenID)	//타일이 선택된 모니터
                    {
                        m_frmMonitor[monitorIter].xScreen.bSelectedScreen = true;
                        m_frmMonitor[monitorIter].MonitorMenu.ExpansionBt.ToolTipText = string.Format("[{0}]  {1}", CommonLanguage.GetText("IDS_CMS_SCREEN_ZOOMIN"), strLabel);
                        m_frmMonitor[monitorIter].MonitorMenu.ReductionBt.ToolTipText = string.Format("[{0}]  {1}", CommonLanguage.GetText("IDS_CMS_SCREEN_ZOOMOUT"), strLabel);
                        if (!args.Status.m_bConnect)	//연결 되지 않으면 영상 종료만 활성화 나머지는 비활성화
                        {
                            // A disconnected tile disables the controls, but still passes the
                            // tile's own status along.
                            m_frmMonitor[monitorIter].MonitorMenu.ActivateButtonControlState(false, args);
                        }
                        else
                            if (args.Status.m_bConnect)
                            {
                                if (!args.Status.m_bMediaOpen)		//영상이 열려있지 않으면 줌에 관한 처리만 비활성화
                                {
                                    // A connected tile with no open media also disables the
                                    // controls, but with an empty TileEventArgs instead of the
                                    // tile's status.
                                    m_frmMonitor[monitorIter].MonitorMenu.ActivateButtonControlState(false, new TileEventArgs());
                                }
                                else if (args.Status.m_bMediaOpen)	//모든 제어 활성화
                                {
                                    // Only a connected tile with open media enables the controls,
                                    // using the tile's own status.
                                    m_frmMonitor[monitorIter].MonitorMenu.ActivateButtonControlState(true, args);
                                }
                            }
                    }
                    else
                    {
                        m_frmMonitor[monitorIter].xScreen.bSelectedScreen = false;
                        m_frmMonitor[monitorIter].MonitorMenu.ActivateButtonControlState(false, args);//타일이 선택되지 않으면 모니터 모든 제어 비활성화
                    }
                }   
            }
        }


        /// <summary>
        /// Dispatches a response by command. Some go to every window's xScreen, some to one xScreen
        /// found by screen ID, and commands that are not listed are ignored and answered with
        /// SUCCESS.
        /// </summary>
        public override int OnResponse(RequestObj ResObj)
        {
            // Responses can still arrive while the form is being torn down; returning early keeps
            // the handlers away from disposed windows.
            if (this.Disposing || this.IsDisposed)
            {
                return (int)RES_CODE.SUCCESS;
            }

            switch (ResObj.m_nCommand)
            {
                case REQ_TYPE.REQ_LOGIN: return Res_Login(ResObj);
                case REQ_TYPE.REQ_GET_OBJECT:
                    // Update-object responses first reach every window's menu through
                    // Res_GetObject. Then, like every other get-object response, they are passed
                    // to each xScreen.
                    if (ResObj.m_nSubCommand == SUB_REQ_TYPE.UPDATE_OBJECT) { Res_GetObject(ResObj); }
                    //config object는 전부보내서 init
                    for(int dnIter = 0; dnIter < m_frmMonitor.Length; dnIter++)
                    {
                        this.m_frmMonitor[dnIter].xScreen.OnResponse(ResObj);
                    }
                    break;
                // Recording topology goes to every xScreen, so each one is initialised with the
                // full record object set.
                case REQ_TYPE.REQ_GET_RECORD_TOPOLOGY:
                    //record object는 전부보내서 init
                    for (int dnIter = 0; dnIter < m_frmMonitor.Length; dnIter++)
                    {
                        this.m_frmMonitor[dnIter].xScreen.OnResponse(ResObj);
                    }
                    break;
                case REQ_TYPE.REQ_GET_TOPOLOGY:
                    for (int tvIter = 0; tvIter < m_frmMonitor.Length; tvIter++)
                        //모니터 id에 보낸다.
                    {
                        // Topology is handed to each FormMultipleMonitor's own OnResponse rather
                        // than straight to its xScreen.
                        this.m_frmMonitor[tvIter].OnResponse(ResObj);
                    }
                    break;
                case REQ_TYPE.REQ_MEDIA_OPEN:
                // Live opens and playback opens share the same handling.
                case REQ_TYPE.REQ_PLAYBACK_OPEN: return Res_MediaOpen(ResObj);
                case REQ_TYPE.REQ_MEDIA_CLOSE: return Res_MediaClose(ResObj);
                case REQ_TYPE.REQ_MEDIA_PROPERTY_CHANGE:
                // Property changes fall through to the talk handler; its result is dropped, and
                // SUCCESS is returned after the break.
                case REQ_TYPE.REQ_TALK: Res_MediaTalk(ResObj); break;
                    
                //전체 모니터에 보낸다. 이유는 마지막액션의 TILE_ID 가 최상위로 그림그려지는 구조로써 마지막 선택되었던 화면에대한 스테이터스가 해제가 안되기 때문이다...
                case REQ_TYPE.REQ_PTZ_ACTION:
                    for (int mdIter = 0; mdIter < m_frmMonitor.Length; mdIter++) { this.m_frmMonitor[mdIter].xScreen.OnResponse(ResObj); }
                    break;
                case REQ_TYPE.EXT_REQ_IVP_GET_RULE: return Res_IVRuleInfo(ResObj);
                case REQ_TYPE.REQ_PTZ_SETZOOM:
                    // Zoom settings, like PTZ actions, go to every xScreen.
                    for (int mdIter = 0; mdIter < m_frmMonitor.Length; mdIter++) { this.m_frmMonitor[mdIter].xScreen.OnResponse(ResObj); }
                    break;

                case REQ_TYPE.REQ_MSG_CLOSED_INNERVIEW:
                    // Closed-innerview notices are handed to every xScreen as well.
                    for (int mdIter = 0; mdIter < m_frmMonitor.Length; mdIter++) { this.m_frmMonitor[mdIter].xScreen.OnResponse(ResObj); }
                    break;
                case REQ_TYPE.INF_STATUS:
                case REQ_TYPE.INF_RECORD_STATUS:
                    // A recording-overtime result first raises the disk-full warning. The response
                    // is then routed to its screen like any other status.
                    if (ResObj.m_nResCode == RES_CODE.ERR_RECORDING_DEVICE_OVERTIME)
                    {
                        ShowRecordErrorMessage();
                    }
                    return Res_DeviceRecord(ResObj);
                case REQ_TYPE.INDIVIDUAL_MSG:
                case REQ_TYPE.BROADCAST_MSG:
                    // Individual and broadcast messages are handed unchanged to every xScreen.
                    for (int mdIter = 0; mdIter < m_frmMonitor.Length; mdIter++) { this.m_frmMonitor[mdIter].xScreen.OnResponse(ResObj); }
                    break;
            }
            return (int)RES_CODE.SUCCESS;
        }
        public void ShowRecordErrorMessage()
        {
            // This can be reached from the message thread, so it re-enters itself on the form's
            // thread through Invoke, which blocks until the box has been shown or raised.
            if (this.InvokeRequired)
            {
                delegateShowMessage ShowMessage = ShowRecordErrorMessage;
                this.Invoke(ShowMessage);
            }
            else
            {
                // Follows the same single-instance pattern as the AVI warning: create it once,
                // activate it while its handle is alive, and rebuild it after it has been closed.
                if (RecordingErrorMsgBox == null)
                {
                    RecordingErrorMsgBox = new OneBtnForm(CommonLanguage.GetText("IDS_CMS_WARNING"), MSG_IMAGE_TYPE.TYPE_ERR, Screen.FromControl(this));
                    RecordingErrorMsgBox.TopMost = true;
                    RecordingErrorMsgBox.MessageText = CommonLanguage.GetText("IDS_CMS_MSG_RECORD_DISKFULL");
                    RecordingErrorMsgBox.Show();
                }
                else 
                {
                    if (RecordingErrorMsgBox.IsHandleCreated)
                    {
                        RecordingErrorMsgBox.Activate();
                    }
                    else
                    {
                        RecordingErrorMsgBox.Dispose();
                        RecordingErrorMsgBox = null;

                        RecordingErrorMsgBox = new OneBtnForm(CommonLanguage.GetText("IDS_CMS_WARNING"), MSG_IMAGE_TYPE.TYPE_ERR, Screen.FromControl(this));
                        RecordingErrorMsgBox.TopMost = true;
                        RecordingErrorMsgBox.MessageText = CommonLanguage.GetText("IDS_CMS_MSG_RECORD_DISKFULL");
                        RecordingErrorMsgBox.Show();
                    }
                }
            }
        }
        /// <summary>
        /// Parameterless delegate used only to pass ShowRecordErrorMessage to Invoke.
        /// </summary>
        public delegate void delegateShowMessage();
        public int Res_DeviceRecord(RequestObj ResObj)
        {
            // Device and record status goes only to the screen named by m_nScreenID; an unknown ID
            // returns ERR_INTERNAL and the response is dropped.
            XScreen xScreen = GetXScreen(ResObj.m_nScreenID);
            if (xScreen == null)
            {
                return (int)RES_CODE.ERR_INTERNAL;
            }
            return xScreen.OnResponse(ResObj);
        }
        public int Res_IVRuleInfo(RequestObj ResObj)
        {
            // Rule information is delivered the same way, to the single matching screen, and that
            // screen's result is returned.
            XScreen xScreen = GetXScreen(ResObj.m_nScreenID);
            if (xScreen == null)
            {
                return (int)RES_CODE.ERR_INTERNAL;
            }
            return xScreen.OnResponse(ResObj);
        }
        /// <summary>
        /// 로그인 성공시의 처리
        /// </summary>
        /// <param name="ResObj"></param>
        /// <returns></returns>
        private int Res_Login(RequestObj ResObj)
        {
            // Scans every payload item; the exact-type test skips subclasses, and if several
            // groups are present the last one sets both the stored group and the permission.
            for (int dnIter = 0; dnIter < ResObj.m_lstData.Count; dnIter++)
            {
                if (ResObj.m_lstData[dnIter].GetType() == typeof(UserGroup))
                {
                    UserGroup userGroup = ResObj.m_lstData[dnIter] as UserGroup;
                    if (userGroup != null)
                    {
                        CurrentUserCap = userGroup.m_nPermission;
                        CurrentUserGroup = userGroup;
                    }
                }
            }
            return (int)RES_CODE.SUCCESS;
        }
        /// <summary>
        /// 마이크 데이타의 전달.
        /// </summary>
        public int Res_MediaTalk(RequestObj ResObj)
        {
            // Every window's menu receives the talk or property response first, whichever screen
            // it belongs to; then the one matching screen handles it and its result is returned.
            for (int dnIter = 0; dnIter < m_frmMonitor.Length; dnIter++)
            {
                this.m_frmMonitor[dnIter].MonitorMenu.OnResponse(ResObj);
            }

            XScreen xScreen = GetXScreen(ResObj.m_nScreenID);
            if (xScreen == null)
            {
                return (int)RES_CODE.ERR_INTERNAL;
            }
            return xScreen.OnResponse(ResObj);
        }
        /// <summary>
        /// 객체 업데이트 데이타의 전달.
        /// </summary>
        public int Res_GetObject(RequestObj ResObj)
        {
           
            // Only update-object responses reach the menus; any other sub-command returns SUCCESS
            // with no effect.
            if (ResObj.m_nSubCommand == SUB_REQ_TYPE.UPDATE_OBJECT)
            {
                for (int dnIter = 0; dnIter < m_frmMonitor.Length; dnIter++)
                {
                    this.m_frmMonitor[dnIter].MonitorMenu.OnResponse(ResObj);
                }
            }
            return (int)RES_CODE.SUCCESS;
        }
        /// <summary>
        /// Media Open에 대한 응답 처리
        /// </summary>
        /// <param name="ResObj"></param>
        private int Res_MediaOpen(RequestObj ResObj)
        {
            XScreen xScreen = GetXScreen(ResObj.m_nScreenID);
            if (xScreen == null)
            {
                return (int)RES_CODE.ERR_INTERNAL;
            }
            // The open result is echoed to the managers connected through AcceptInput only after
            // the screen has been found; the screen's own result becomes the return value.
            SendResponse(ResObj);
            return xScreen.OnResponse(ResObj);
        }
        /// <summary>
        /// Media Close에 대한 응답 처리
        /// </summary>
        /// <param name="ResObj"></param>
        public int Res_MediaClose(RequestObj ResObj)
        {
            // Close is echoed to connected managers and to every window before the target screen
            // is looked up, so they learn of it even when no screen matches.
            SendResponse(ResObj);
            for (int dnIter = 0; dnIter < m_frmMonitor.Length; dnIter++)
            {
                this.m_frmMonitor[dnIter].OnResponse(ResObj);
            }

            XScreen xScreen = GetXScreen(ResObj.m_nScreenID);
            if (xScreen == null)
            {
                return (int)RES_CODE.ERR_INTERNAL;
            }
            return xScreen.OnResponse(ResObj);
        }
        /// <summary>
        /// SendResponse
        /// </summary>
        /// <param name="ResObj"></param>
        private void SendResponse(RequestObj ResObj)
        {
            // AcceptInput으로 연결된 매니저들에게 응답을 돌려준다.
            foreach (IManInputSink InputSink in m_lstInputSink)
            {
                // Each sink stored by AcceptInput holds the input of a manager that connected to
                // this one; calling its OnResponse hands the result back to that manager.
                InputSink.m_Input.OnResponse(ResObj);
            }
        }
       
        /// <summary>
        /// ScreenID에 해당하는 xScreen 리턴
        /// </summary>
        /// <param name="nScreenID"></param>
        /// <returns></returns>
        private XScreen GetXScreen(UInt32 nScreenID)
        {
            //병행성 문제 해결
            //배열을 현재 스레드만이 접근할 수 있도록
            lock (m_frmMonitor)
            {
                // Linear search by screen ID; the first window with a matching ID wins, and null
                // means no window currently owns that ID.
                for (int dnIter = 0; dnIter < m_frmMonitor.Length; dnIter++)
                {
                    if (m_frmMonitor[dnIter].nScreenID == nScreenID)
                    {
                        return m_frmMonitor[dnIter].xScreen;
                    }
                }
            }
            return null;
        }
        #region 이벤트 처리부분
        /// <summary>
        /// 유저 그룹의 권한을 확인해서 다중 모니터의 기능별 권한을 설정한다.
        /// </summary>
        /// <param name="EvtObj"></param>
        /// <returns></returns>
        public int CheckPermission(EventObj EvtObj)
        {
            for (int dnIter = 0; dnIter < EvtObj.m_lstData.Count; dnIter++)
            {
                if (EvtObj.m_lstData[dnIter].GetType() == typeof(UserGroup))
                {
                    UserGroup userGroup = (UserGroup)EvtObj.m_lstData[dnIter];
                    // Only the permission is kept here, in m_UserCap, which new windows copy into
                    // xScreenUserCap when they are created; the last UserGroup item in the payload
                    // decides it.
                    m_UserCap = userGroup.m_nPermission;
                }
            }
            return (int)RES_CODE.SUCCESS;
        }
        /// <summary>
        /// EventObj에 대한 처리
        /// 구분은 EventObj의 m_nCommand가 한다.
        /// </summary>
        /// <param name="EvtObj"></param>
        /// <returns></returns>
        public override int OnEvent(EventObj EvtObj)
        {
            if (this.Disposing || this.IsDisposed)
            {
                // As in OnResponse, events that arrive during teardown are ignored.
                return (int)RES_CODE.SUCCESS;
            }

            // While paused after logout, every event except LOGIN is dropped before it reaches the
            // windows or the switch below.
            if (m_nStatus == SERVICE_STATUS.SS_PAUSE && EvtObj.m_nCommand != EVENT_TYPE.LOGIN)
            {
                return (int)RES_CODE.SUCCESS;//로그아웃 상태에서는 로그인 이벤트만 처리함.
            }
            if (m_frmMonitor != null)
            {
                // Each window sees the event before this manager acts on it, so a disconnect
                // reaches the windows before Evt_Logout closes them.
                for (int dnIter = 0; dnIter < m_frmMonitor.Length; dnIter++)
                {
                    this.m_frmMonitor[dnIter].OnEvent(EvtObj);
                }
            }
            switch (EvtObj.m_nCommand)
            {
                case EVENT_TYPE.DISCONNECT: Evt_Logout(EvtObj); break;
                case EVENT_TYPE.LOGIN: Evt_Login(EvtObj); break;
                case EVENT_TYPE.UPDATE_OBJECT: Evt_UpdateObject(EvtObj); break;
                case EVENT_TYPE.SHOW_VIEWER: Evt_ShowViewer(EvtObj); break;
                case EVENT_TYPE.LCD_ALLOFF:
                    // Win32 PlaySound with a null sound name stops any sound that is currently
                    // playing.
                    Win32API.PlaySound(null, IntPtr.Zero, Win32API.PlaySoundFlags.SND_SYNC); break;
                case EVENT_TYPE.MULTI_MONITOR:
                    Evt_MultiMonitor(EvtObj);
                    break;
                case EVENT_TYPE.SEQUENCE:
                    //sequence ctrl만 가능
                    if (EvtObj.m_nSubCommand == SUB_EVENT_TYPE.SEQ_STOP)
                    {
                        if (m_frmMonitor != null)
                        {
                            foreach (FormMultipleMonitor frmMonitor in m_frmMonitor)
                            {
                                if (frmMonitor != null)
                                {
                                    // On a sequence stop, each window stops its sequence and
                                    // closes its media, and then every tile of its screen is
                                    // closed.
                                    frmMonitor.StopSequence();
                                    frmMonitor.MediaAllClose();
                                    frmMonitor.xScreen.MediaClose_AllTiles(false);
                                }
                            }
                        }
                    }
                    break;
            }
            return (int)RES_CODE.SUCCESS;
        }
        /// <summary>
        /// 로그인 이벤트 처리
        /// </summary>
        /// <param name="EvtObj"></param>
        /// <returns></returns>
        private int Evt_Login(EventObj EvtObj)
        {
            // Collects the user group (group and permission) and the user (password); the password
            // is passed to every window built later.
            for (int dnIter = 0; dnIter < EvtObj.m_lstData.Count; dnIter++)
            {
                if (EvtObj.m_lstData[dnIter].GetType() == typeof(UserGroup))
                {
                    UserGroup userGroup = (EvtObj.m_lstData[dnIter] as UserGroup);
                    if (userGroup == null)
                    {
                        return (int)RES_CODE.SUCCESS;
                    }
                    CurrentUserCap = userGroup.m_nPermission;
                    CurrentUserGroup = userGroup;

                }
                else if (EvtObj.m_lstData[dnIter].GetType() == typeof(User))
                {
                    User user = (EvtObj.m_lstData[dnIter] as User);
                    if (user != null)
                    {
                        m_strPassword = user.m_strPassword;
                    }
                }
            }
            // Reads the permission again into m_UserCap, the copy handed to windows, which is kept
            // apart from CurrentUserCap.
            CheckPermission(EvtObj);

            //topolgoy 아직 완전히 도착하지 않았지만, 다음 명령을 보내줌. 보안측면에서 갯수 확인
            RequestObj reqObj = new RequestObj();
            // Asks LIVE_VIEWER for updated objects. The answer returns later through OnResponse as
            // REQ_GET_OBJECT with UPDATE_OBJECT and reaches every menu and screen.
            reqObj.m_nCommand = REQ_TYPE.REQ_GET_OBJECT;
            reqObj.m_nSubCommand = SUB_REQ_TYPE.UPDATE_OBJECT;
            Request(ref reqObj);

            //쿼리
            if (INI_VALUE.USE_CUSTOM_KEYWORD_LIST)
            {
                // The keyword template list is requested only when the INI setting enables custom
                // keywords.
                RequestObj keywordReqObj = new RequestObj();
                keywordReqObj.m_nCommand = REQ_TYPE.REQ_GET_OBJECT;
                keywordReqObj.m_nSubCommand = SUB_REQ_TYPE.QE_SEARCH_KEYWORD_TEMPLETE_LIST;
                Request(ref keywordReqObj);
            }

            // Leaving SS_PAUSE here is what lets OnEvent pass non-login events again.
            m_nStatus = SERVICE_STATUS.SS_RESTART;
            return (int)RES_CODE.SUCCESS;
        }
        /// <summary>
        /// 객체가 변경되었다는 이벤트의 처리
        /// </summary>
        /// <param name="EvtObj"></param>
        /// <returns></returns>
        private int Evt_UpdateObject(EventObj EvtObj)
        {
            // A configuration update only records the new language type from the first payload
            // item; nothing else in the system info is used here.
            if (EvtObj.m_nSubCommand == SUB_EVENT_TYPE.CONFIG)
            {
                if (EvtObj.m_lstData[0].GetType() == typeof(SystemInfo))
                {
                    SystemInfo sysInfo = EvtObj.m_lstData[0] as SystemInfo;
                    if (sysInfo != null && m_nCurLanguageType != sysInfo.m_nLanguage)
                    {
                        m_nCurLanguageType = sysInfo.m_nLanguage;
                    }
                }
            }
            else if(EvtObj.m_nSubCommand == SUB_EVENT_TYPE.UPDATE_USER)
            {
                UserGroup changedGroup = EvtObj.m_lstData[0] as UserGroup; // 변경된 유저

                // A user-group update matters only when it names the logged-in group, compared by
                // Uuid.
                if (changedGroup != null && CurrentUserGroup.Uuid == changedGroup.Uuid) // 로그인된 유저가 변경된 유저와 같을 때
                {
                    lock (CurrentUserGroup)
                    {
                        CurrentUserGroup = changedGroup;
                        CurrentUserCap = changedGroup.m_nPermission;
                    }
                }
            }
            // Runs after the branch above, so the viewers get the new group and the permission is read again.
            if (EvtObj.m_nSubCommand == SUB_EVENT_TYPE.UPDATE_USER)
            {
                UserGroup updateGroup = EvtObj.m_lstData[0] as UserGroup; // 업데이트된 유저

                if (updateGroup != null && CurrentUserGroup.Uuid == updateGroup.Uuid) // 로그인된 유저가 업데이트된 유저와 같을 때
                {
                    lock (CurrentUserGroup)
                    {
                        CurrentUserGroup = updateGroup;
                    }

                    if (m_frmMonitor != null)// 개별 모니터 객체
                    {
                        for (int dnIter = 0; dnIter < m_frmMonitor.Length; dnIter++)
                        {
                            // Each open window is given the new group through SetUserGroup.
                            m_frmMonitor[dnIter].SetUserGroup(CurrentUserGroup);
                        }
                    }
                    // Refreshes m_UserCap from the same payload; windows that are already open
                    // keep the xScreenUserCap they were given at creation.
                    CheckPermission(EvtObj);
                }
            }
            return (int)RES_CODE.SUCCESS;
        }
        /// <summary>
        /// 로그아웃에 관한 이벤트의 처리
        /// 
        /// </summary>
        /// <param name="EvtObj"></param>
        /// <returns></returns>
        private int Evt_Logout(EventObj EvtObj)
        {
            // Closes windows from the front. Each window's screen ID is freed, the window is
            // closed, and index 0 is dropped, until the array is empty.
            while (m_frmMonitor.Length > 0)
            {
                lock (m_dicXScreenID)
                {
                    m_dicXScreenID[m_frmMonitor[0].nScreenID] = false; // 0번은 메인.. 이후 Screen 값으로 false
                }
                m_frmMonitor[0].CloseByRequest();
                // idx가 0인 것(main viewer)만 재외하기
                m_frmMonitor = m_frmMonitor.Where((val, idx) => (idx != 0)).ToArray();
            }
            // Resetting the count to 0 makes the next arrangement event take the first-creation
            // path.
            m_PreSubMonitorNum = 0;
           // Pauses event handling until the next login.
           m_nStatus = SERVICE_STATUS.SS_PAUSE;
            return (int)RES_CODE.SUCCESS;
        }

        private int Evt_ShowViewer(EventObj EvtObj)
        {
            // Reads the show/hide flag and the sending manager type from the first payload item.
            ShowViewer sv = (ShowViewer)(EvtObj.m_lstData[0]);

            if (sv.m_bShow == true)
            {
                if (m_frmMonitor != null)
                {
                    // Showing the viewer asks LIVE_VIEWER to arrange the current windows, passing
                    // the array itself.
                    RequestObj reqObj = new RequestObj(REQ_TYPE.MULTI_MONITOR, SUB_REQ_TYPE.MULTI_MONITOR_ARRANGE);
                    MultiMonitorObj mmObj = new MultiMonitorObj();
                    mmObj.m_MultiMonitor = m_frmMonitor;
                    reqObj.m_lstData.Add(mmObj);
                    Request(ref reqObj);
                }
            }
            else
            {
                // When UI_MAN hides its viewer, some screen must keep the selection: if no window
                // is marked selected, the first window and its tile 1 are chosen.
                if (sv.m_nManType == MAN_TYPE.UI_MAN)
                {
                    bool bSelectedFlag = false;
                    if (m_frmMonitor != null)
                    {
                        foreach (FormMultipleMonitor frmMonitor in m_frmMonitor)
                        {
                            if (frmMonitor.xScreen.bSelectedScreen)
                            {
                                bSelectedFlag = true;
                            }
                        }
                        if (!bSelectedFlag && m_frmMonitor.Length > 0)
                        {
                            m_frmMonitor[0].xScreen.bSelectedScreen = true;
                            m_frmMonitor[0].xScreen.SelectTileWithTileID(1);
                        }
                    }
                }
            }
            return (int)RES_CODE.SUCCESS;
        }

        #endregion

        #region 다중 모니터 처리
        //Event Handler
        /// <summary>
        /// 다중 모니터 이벤트
        /// </summary>
        /// <param name="EvtObj"></param>
        /// <returns></returns>
        public int Evt_MultiMonitor(EventObj EvtObj)
        {
            // Only successful events are handled; any other result code returns SUCCESS and
            // changes nothing.
            if (EvtObj.m_nResCode == RES_CODE.SUCCESS)
            {
                if (EvtObj.m_nSubCommand == SUB_EVENT_TYPE.MULTI_MONITOR_ARRANGE || EvtObj.m_nSubCommand == SUB_EVENT_TYPE.MULTI_MONITOR_PATTERN) // 화면 배열
                {
                    // A count from 1 to 3 sets the number of windows. m_PreSubMonitorNum, the
                    // number built so far, chooses between first creation, shrinking and growing.
                    if (EvtObj.m_nParam >= 1 && EvtObj.m_nParam <= 3) // 모니터 범위 변경
                    {
                        //최초 화면 보여지는 부분.
                        if (m_PreSubMonitorNum == 0)
                        {
                            Trace.WriteLine("[CONSOLE]Evt_MultiMonitor = NOERR");
                            // Creation is refused when CommUtil.CheckMemory reports low memory;
                            // the user is warned, no window is built and -1 is returned.
                            if (!CommUtil.CheckMemory(false))  //시스템 마지 노티
                            {
                              
                                OneBtnForm errorMsgForm = new OneBtnForm(CommonLib.Language.GetInstance().GetText("IDS_CMS_WARNING"), MSG_IMAGE_TYPE.TYPE_ERR, System.Windows.Forms.Screen.FromControl(this));
                                // The resource text stores line breaks as a literal backslash-n,
                                // which is turned into real newlines here.
                                errorMsgForm.MessageText = CommonLib.Language.GetInstance().GetText("IDS_CMS_SYSTEM_MEMORY_FULL_WARNING").Replace("\\n", "\n");

                                SingletoneDialog.Instance.Show(ref errorMsgForm, LogCode.ERR_SYSTEM_MEMORY_FULL); 

                                return -1;
                            }
                            Trace.WriteLine("[CONSOLE]Evt_MultiMonitor = MEOMORY CHECK SUCCESS");

                            SystemInfo sysInfo = m_DataCenter.SysInfo;
                            // Without system info there are no tile or monitor settings, so
                            // creation stops with -1.
                            if (sysInfo == null)
                            {
                                return -1;
                            }
                            
                            // Replaces the empty array with one slot per requested window.
                            m_frmMonitor = new FormMultipleMonitor[EvtObj.m_nParam];
                            for (int nMonitorNum = 0; nMonitorNum < EvtObj.m_nParam; nMonitorNum++) // control할 화면 갯수 - add
                            {
                                int nModuleID = 1;
                                uint nScreenID = 0;

                                // Each window claims a free screen ID, which is marked used at
                                // once.
                                nScreenID = GetAvailableXScreenID(); // 사용 가능한 screenID 리턴

                                int nMaxTile = 1;
                                int nGetMonitorIndex = 0;
                                // Finds the nth configured entry among monitor entries 1 to 3,
                                // counting only entries with a positive tile count. With entries 1
                                // and 3 configured, window 0 stops at entry 1; window 1 passes
                                // entry 1 (counter becomes 1), logs entry 2 and stops at entry 3.
                                // With fewer configured entries than windows, the last configured
                                // entry's values are kept.
                                for (int index = 1; index < 4; index++)
                                {
                                    if (sysInfo.m_Monitor[index].m_nMaxTile > 0)
                                    {
                                        nMaxTile = sysInfo.m_Monitor[index].m_nMaxTile;
                                        // A configured monitor index beyond the number of attached
                                        // displays falls back to display 1.
                                        if (Screen.AllScreens.Length < sysInfo.m_Monitor[index].m_nMonitorIndex) // 모니터 설정값과 다를 경우
                                            nModuleID = 1;
                                        else
                                            nModuleID = sysInfo.m_Monitor[index].m_nMonitorIndex;
                                        if (nGetMonitorIndex == nMonitorNum)
                                            break;
                                        nGetMonitorIndex++;
                                    }
                                    else
                                    {
                                        LogLib.LogManager.OutputDebugString((uint)SERVICE_TYPE.LIVE_VIEWER, this, "[LIVE VIEWER] m_nMaxTile count is Zero");
                                    }
                                }
                                Trace.WriteLine("[CONSOLE]Evt_MultiMonitor = Monitor Create Prepare..");
                                // The window receives this manager's Request as its outgoing path,
                                // along with the password stored at login.
                                m_frmMonitor[nMonitorNum] = new FormMultipleMonitor(nScreenID, nModuleID, nMaxTile, Request, m_strPassword);
                                m_frmMonitor[nMonitorNum].xScreen.bSelectedScreen = false;  //only this Screen Monitor
                                m_frmMonitor[nMonitorNum].IsKeepLastSetting(sysInfo.m_bKeepLastEnvironment);
                                m_frmMonitor[nMonitorNum].SetUserGroup(CurrentUserGroup);

                                // Centres the window on display nModuleID, which is 1-based in
                                // AllScreens. On a display at X=1920 that is 1920 wide, a
                                // 1280-wide window gets X = 1920 + (1920 - 1280) / 2 = 2240.
                                m_frmMonitor[nMonitorNum].Location = new Point(
                                        Screen.AllScreens[nModuleID - 1].Bounds.X + (Screen.AllScreens[nModuleID - 1].Bounds.Width - m_frmMonitor[nMonitorNum].Width) / 2,
                                        Screen.AllScreens[nModuleID - 1].Bounds.Y + (Screen.AllScreens[nModuleID - 1].Bounds.Height - m_frmMonitor[nMonitorNum].Height) / 2);

                                // Copies the permission gathered by CheckPermission; later
                                // permission updates do not reach this copy.
                                m_frmMonitor[nMonitorNum].xScreenUserCap = m_UserCap;
                                Trace.WriteLine("[CONSOLE]Evt_MultiMonitor = Set Monitor Required Value");
                                m_frmMonitor[nMonitorNum].SetDataCenter(m_DataCenter);
                                m_frmMonitor[nMonitorNum].SetRequest(Request);
                                
                                m_frmMonitor[nMonitorNum].Show();
                                // The selection callback is attached after Show; every close path
                                // in this method detaches it again.
                                m_frmMonitor[nMonitorNum].xScreen.OnNotifySelectedTileStatus += OnSelectedTile;

                                Trace.WriteLine("[CONSOLE]Evt_MultiMonitor = Set Object In XScreen");
                                // Feeds the current system info to the new screen as an
                                // UPDATE_OBJECT event, so its settings apply without waiting for a
                                // config event.
                                EventObj event_obj = new EventObj();
                                event_obj.m_nCommand = EVENT_TYPE.UPDATE_OBJECT;
                                event_obj.m_lstData.Add(sysInfo);
                                m_frmMonitor[nMonitorNum].xScreen.OnEvent(event_obj);
                                // The count grows by one per built window and is the value the
                                // shrink and grow branches compare against.
                                m_PreSubMonitorNum++;
                                Trace.WriteLine("[CONSOLE]Evt_MultiMonitor = Multi Monitor Pop-up End");
                            }
                        }
                        // 모니터 감소
                        else if (m_PreSubMonitorNum > EvtObj.m_nParam)
                        {
                            // Removes windows from the end until the count matches the request.
                            // Going from 3 to 1 closes the windows at indexes 2 and then 1 and
                            // frees their IDs.
                            uint screenID = 0;  // 닫을 form의 screenID

                            while (m_PreSubMonitorNum > EvtObj.m_nParam)
                            {
                                if (m_frmMonitor.Length > 1) // 적어도 한개의 모니터는 유지(Main)
                                {
                                    // The ID is read first, because once the window is closed and
                                    // removed it can no longer be reached through the array.
                                    screenID = m_frmMonitor[m_frmMonitor.Length - 1].nScreenID;
                                    // 해당 모니터 창닫기
                                    m_frmMonitor[m_frmMonitor.Length - 1].CloseByRequest();
                                    m_frmMonitor[m_frmMonitor.Length - 1].xScreen.OnNotifySelectedTileStatus -= OnSelectedTile;

                                    // The lambda reads m_frmMonitor.Length while ToArray runs,
                                    // before the field is reassigned, so it still sees the old
                                    // length and drops only the last item.
                                    m_frmMonitor = m_frmMonitor.Where((val, idx) => (idx != m_frmMonitor.Length - 1)).ToArray();
                                    lock (m_dicXScreenID)
                                    {
                                        // The ContainsKey check leaves the table unchanged for an
                                        // ID it never issued.
                                        if (m_dicXScreenID.ContainsKey(screenID))
                                        {
                                            m_dicXScreenID[screenID] = false; // 해당 xScreenID 사용안함 체크
                                        }
                                    }
                                }
                                // The count drops even when only one window remains, so the loop
                                // always ends at the requested number.
                                m_PreSubMonitorNum--;
                            }
                        }
                        // 모니터 증가
                        else if (m_PreSubMonitorNum < EvtObj.m_nParam)
                        {
                            // Growing is refused under low memory in the same way as first
                            // creation.
                            if (!CommUtil.CheckMemory(false))  //시스템 마지 노티
                            {

                                OneBtnForm errorMsgForm = new OneBtnForm(CommonLib.Language.GetInstance().GetText("IDS_CMS_WARNING"), MSG_IMAGE_TYPE.TYPE_ERR, System.Windows.Forms.Screen.FromControl(this));
                                errorMsgForm.MessageText = CommonLib.Language.GetInstance().GetText("IDS_CMS_SYSTEM_MEMORY_FULL_WARNING").Replace("\\n", "\n");

                                SingletoneDialog.Instance.Show(ref errorMsgForm, LogCode.ERR_SYSTEM_MEMORY_FULL);
                                return -1;
                            }


                            // Appends empty slots for the extra windows; going from 1 to 3 adds
                            // two slots, which the loop fills at indexes 1 and 2.
                            FormMultipleMonitor[] frmMonitors = new FormMultipleMonitor[EvtObj.m_nParam - this.m_PreSubMonitorNum];
                            m_frmMonitor = m_frmMonitor.Concat(frmMonitors).ToArray();
                            //뷰어 지역 생성
                            SystemInfo sysInfo = m_DataCenter.SysInfo;
                            if (sysInfo == null)
                            {
                                return -1;
                            }
                            for (int nMonitorNum = m_PreSubMonitorNum; nMonitorNum < EvtObj.m_nParam; nMonitorNum++)
                            {
                                uint xScreenid = 0;

                                xScreenid = GetAvailableXScreenID();
                                
                                int nMaxTile = 1;
                                int nModuleID = 1;
                                //모니터 index 수정함.
                                if (sysInfo.m_Monitor[(xScreenid - 1)].m_nMaxTile > 0)
                                {
                                    nMaxTile = sysInfo.m_Monitor[(xScreenid - 1)].m_nMaxTile;
                                    if (Screen.AllScreens.Length < sysInfo.m_Monitor[(xScreenid - 1)].m_nMonitorIndex) // 모니터 설정값과 다를 경우
                                        nModuleID = 1;
                                    else
                                        nModuleID = sysInfo.m_Monitor[(xScreenid - 1)].m_nMonitorIndex;  
                                }
                                else
                                {
                                    LogLib.LogManager.OutputDebugString((uint)SERVICE_TYPE.LIVE_VIEWER, this, "[LIVE VIEWER] m_nMaxTile count is Zero");
                                }
                                m_frmMonitor[nMonitorNum] = new FormMultipleMonitor(xScreenid, nModuleID, nMaxTile, Request, m_strPassword);
                                m_frmMonitor[nMonitorNum].xScreen.bSelectedScreen = false;  //only this Screen Monitor


                                //라이브 사용하도록 설정 했을 때 라이브에서 index에 해당하는 모니터에 표시.
                                m_frmMonitor[nMonitorNum].Location = new Point(
                                       Screen.AllScreens[nModuleID - 1].Bounds.X + (Screen.AllScreens[nModuleID - 1].Bounds.Width - m_frmMonitor[nMonitorNum].Width) / 2,
                                       Screen.AllScreens[nModuleID - 1].Bounds.Y + (Screen.AllScreens[nModuleID - 1].Bounds.Height - m_frmMonitor[nMonitorNum].Height) / 2);

                                // The new window receives the same keep-last, permission, group
                                // and data-center settings as a window from first creation.
                                m_frmMonitor[nMonitorNum].IsKeepLastSetting(sysInfo.m_bKeepLastEnvironment);
                                m_frmMonitor[nMonitorNum].xScreenUserCap = m_UserCap;
                                m_frmMonitor[nMonitorNum].SetUserGroup(CurrentUserGroup);
                                m_frmMonitor[nMonitorNum].SetDataCenter(m_DataCenter);
                                m_frmMonitor[nMonitorNum].Show();
                                m_frmMonitor[nMonitorNum].xScreen.OnNotifySelectedTileStatus += OnSelectedTile;

                                Trace.WriteLine("[CONSOLE]Evt_MultiMonitor = Set Object In XScreen");
                                EventObj event_obj = new EventObj();
                                event_obj.m_nCommand = EVENT_TYPE.UPDATE_OBJECT;
                                event_obj.m_lstData.Add(sysInfo);
                                m_frmMonitor[nMonitorNum].xScreen.OnEvent(event_obj);
                                m_PreSubMonitorNum++;
                                Trace.WriteLine("[CONSOLE]Evt_MultiMonitor = Multi Monitor Pop-up End");
                            }
                        }
                    }
                    // 0보다 작은 값일 때
                    else if (EvtObj.m_nParam < 0)
                    {
                        // A negative count closes a single window, the one whose screen ID equals
                        // m_nParam2, and records whether it held the selection.
                        bool bSelected = false; //선택된 화면 체크

                        for (int nMonitorNum = 0; nMonitorNum < m_frmMonitor.Length; nMonitorNum++)
                        {
                            // screenID 체크
                            if (m_frmMonitor[nMonitorNum].nScreenID == EvtObj.m_nParam2) //생성될 화면이 닫히는 부분에서
                            {
                                lock (m_dicXScreenID)
                                {
                                    // Frees the closed window's screen ID for later reuse.
                                    m_dicXScreenID[(uint)EvtObj.m_nParam2] = false; // 해당 xScreenID 사용안함 체크
                                }
                                // Keeps the count from going below 0.
                                if(m_PreSubMonitorNum != 0)
                                    m_PreSubMonitorNum--;

                                if (m_frmMonitor[nMonitorNum].xScreen.bSelectedScreen) // 선택된 뷰어
                                {
                                    bSelected = true;
                                }
                                // Overwrites the event's count with the new window count, which is
                                // the value any later reader of this event sees.
                                EvtObj.m_nParam = m_PreSubMonitorNum;
                                // 해당 모니터 창닫기
                                m_frmMonitor[nMonitorNum].CloseByRequest();
                                m_frmMonitor[nMonitorNum].xScreen.OnNotifySelectedTileStatus -= OnSelectedTile;
                                // Drops the closed window; ToArray runs at once, so the captured
                                // index is the one just matched.
                                m_frmMonitor = m_frmMonitor.Where((val, idx) => (idx != nMonitorNum)).ToArray();
                            }
                        }
                        //선택된 객체 제한
                        if (m_frmMonitor.Length > 0 && bSelected)
                        {
                            // If the closed window held the selection, it moves to the first
                            // remaining window and its tile 1.
                            m_frmMonitor[0].xScreen.bSelectedScreen = true;
                            m_frmMonitor[0].xScreen.SelectTileWithTileID(1);
                        }
                    }
                    // 화면 닫기
                    else
                    {
                        // Any other count (0 or above 3) closes every window front to back,
                        // freeing each screen ID and detaching the selection callback.
                        while (m_frmMonitor.Length != 0)
                        {
                            lock (m_dicXScreenID)
                            {
                                m_dicXScreenID[m_frmMonitor[0].nScreenID] = false; // 0번은 메인.. 이후 Screen 값으로 false
                            }
                            m_frmMonitor[0].CloseByRequest();
                            m_frmMonitor[0].xScreen.OnNotifySelectedTileStatus -= OnSelectedTile;
                            // idx가 0인 것(main viewer)만 재외하기
                            m_frmMonitor = m_frmMonitor.Where((val, idx) => (idx != 0)).ToArray();
                        }
                        m_PreSubMonitorNum = 0;
                    }
                    // Unless a branch returned early, every arrange or pattern event is answered
                    // with the resulting window array; the sub-request type mirrors the event's
                    // sub-command.
                    SUB_REQ_TYPE reqType;
                    if (EvtObj.m_nSubCommand == SUB_EVENT_TYPE.MULTI_MONITOR_ARRANGE)
                        reqType = SUB_REQ_TYPE.MULTI_MONITOR_ARRANGE;
                    else
                        reqType = SUB_REQ_TYPE.MULTI_MONITOR_PATTERN;

                    // Response 보내기 위한 Data 만들기
                    RequestObj reqObj = new RequestObj(REQ_TYPE.MULTI_MONITOR, reqType);
                    MultiMonitorObj mmObj = new MultiMonitorObj();
                    mmObj.m_MultiMonitor = m_frmMonitor;
                    reqObj.m_lstData.Add(mmObj);
                    Request(ref reqObj);
                }

                // 모니터 창 모두 닫기
                else if (EvtObj.m_nSubCommand == SUB_EVENT_TYPE.MULTI_MONITOR_CLOSE_ALL)
                {
                    // Closing all works like the count-0 case, but it always replies with the
                    // arrange sub-request, carrying the now-empty array.
                    while (m_frmMonitor.Length != 0)
                    {
                        lock (m_dicXScreenID)
                        {
                            m_dicXScreenID[m_frmMonitor[0].nScreenID] = false; // 0번은 메인.. 이후 Screen 값으로 false
                        }
                        m_frmMonitor[0].CloseByRequest();
                        m_frmMonitor[0].xScreen.OnNotifySelectedTileStatus -= OnSelectedTile;
                        m_frmMonitor = m_frmMonitor.Where((val, idx) => (idx != 0)).ToArray();
                    }
                    m_PreSubMonitorNum = 0;
                    RequestObj reqObj = new RequestObj(REQ_TYPE.MULTI_MONITOR, SUB_REQ_TYPE.MULTI_MONITOR_ARRANGE);
                    MultiMonitorObj mmObj = new MultiMonitorObj();
                    mmObj.m_MultiMonitor = m_frmMonitor;
                    reqObj.m_lstData.Add(mmObj);
                    Request(ref reqObj);
                }
            }
            return (int)RES_CODE.SUCCESS;
        }

        // Dictionary에서 비어있는 screenID 리턴
        public uint GetAvailableXScreenID()
        {
            // Starts at 2, which is the value returned when the scan finds no free entry.
            uint screenid = 2; // 기본 화면 ID
            lock (m_dicXScreenID)
            {
                foreach (KeyValuePair<uint, bool> kvp in m_dicXScreenID)
                {
                    if (kvp.Value == false)
                    {
                        screenid = kvp.Key;
                        break;
                    }
                }
                // Marks the chosen ID used under the same lock, so two callers cannot be handed
                // the same free ID.
                m_dicXScreenID[screenid] = true;
            }
            return screenid;
        }
        #endregion
        #region 클래스 제어
        /// <summary>
        /// 서비스 시작
        /// </summary>
        /// <returns></returns>
        public override int StartService()
        {
            // Marks the service started and starts the message thread provided by the base class.
            m_nStatus = SERVICE_STATUS.SS_STARTED;
            StartMsgThread();
            return (int)RES_CODE.SUCCESS;
        }
        /// <summary>
        /// 서비스 종료
        /// </summary>
        /// <returns></returns>
        public override int StopService()
        {
            // Marks the service stopped and stops that message thread.
            m_nStatus = SERVICE_STATUS.SS_STOPPED;
            StopMsgThread();
            return (int)RES_CODE.SUCCESS;
        }
        #endregion
        #region 로그인 실패시 정리
        public void Release()
        {
            // After a failed login only the message thread is stopped; the status is left as it
            // was.
            StopMsgThread();
        }
        #endregion
        /// <summary>
        /// Input을 추가하고 Inputsink를 받아간다
        /// </summary>
        /// <param name="Input"></param>
        /// <returns></returns>
        public override int AcceptInput(IManInput Input)
        {
            // A connecting manager gets a sink whose Request leads back to this manager's Request;
            // SendResponse later walks m_lstInputSink to reply through each sink's input.
            IManInputSink InputSink = new IExternalInputSink(this);
            AddInputSink(InputSink);
            InputSink.AcceptInput(Input);
            return (int)RES_CODE.SUCCESS;
        }
        /// <summary>
        /// MultiMonitor에서는 UI_MAN에 보내지 않고
        /// MultiMonitor를 실제 가지고 있는 LIVE_VIEWER로 보낸다
        /// </summary>
        /// <param name="ReqObj"></param>
        /// <returns></returns>
        public override int Request(ref RequestObj ReqObj)
        {
            // Every request, including those from the windows, goes to LIVE_VIEWER; the caller
            // always sees SUCCESS, whatever RequestEx returns.
            RequestEx(ref ReqObj, MAN_TYPE.LIVE_VIEWER); //UI_MAN 대신 LIVE_VIEWER 로 보낸다
            return (int)RES_CODE.SUCCESS;
        }

        private int RequestEx(ref RequestObj ReqObj, MAN_TYPE nDestManType)
        {
            IManInput Input = null;
            // Looks up the input registered for the destination; for LIVE_VIEWER it is the one
            // added in the constructor.
            if ((Input = GetInput(nDestManType)) == null)
            {
                return -1;
            }
            // Pushes MULTI_MONITOR onto the request's requestor chain before sending, which marks
            // the request as coming from this manager.
            ReqObj.PushRequestor(m_nManType);
            return Input.Request(ref ReqObj);
        }
        #region 서브 클래스
        /// <summary>
        /// 상위 매니저의 Request가 호출됐을 때 해당 IBaseMan으로 다시 OnReq OnEvt Call
        /// </summary>
        public class IExternalInput : IManInput
        {
            public IExternalInput(IBaseMan IMan, MAN_TYPE nDestManType)
            {
                m_nManType = MAN_TYPE.MULTI_MONITOR;
                m_nDestManType = nDestManType;
                // Stores the manager that receives responses and events through this input, tagged
                // as MULTI_MONITOR facing the given destination.
                m_BaseMan = IMan;//받는놈
            }
            public override int OnResponse(RequestObj ResObj)
            {
                // A response arriving on a thread other than the form's is queued with PushMessage
                // and reported as SUCCESS at once; on the form's thread it is handled directly.
                if (((MultiMonitorMan)m_BaseMan).InvokeRequired)
                {
                    ((MultiMonitorMan)m_BaseMan).PushMessage(ResObj);
                    return (int)RES_CODE.SUCCESS;
                }

                return m_BaseMan.OnResponse(ResObj);
            }
            public override int OnEvent(EventObj EvtObj)
            {
                // Events follow the same rule: queued when off the form's thread, handled directly
                // otherwise.
                if (((MultiMonitorMan)m_BaseMan).InvokeRequired)
                {
                    ((MultiMonitorMan)m_BaseMan).PushMessage(EvtObj);
                    return (int)RES_CODE.SUCCESS;
                }
                return m_BaseMan.OnEvent(EvtObj);
            }
            public override int OnMedia(MediaObj MedObj)
            {
                // Media objects skip the thread check and go straight to the manager.
                return m_BaseMan.OnMedia(MedObj);
            }
        }
        /// <summary>
        /// 내부의 모듈이 외부에 연락을 보낼 때 사용하는 방법..(base.Request->this.Request->RequestEx)
        /// 사실 Request로 보내는 방법은 OnReq로 받는 방법과 다르다고 볼 수 있음
        /// </summary>
        public class IExternalInputSink : IManInputSink
        {
            //받는놈에 구현을 한다.
            public IExternalInputSink(IBaseMan baseMan)
            {
                m_nManType = MAN_TYPE.MULTI_MONITOR;
                // A sink always names LIVE_VIEWER as its destination.
                m_nDestManType = MAN_TYPE.LIVE_VIEWER;
                m_BaseMan = baseMan;
            }
            ~IExternalInputSink()
            {
            }
            //!!받아간 곳에서 Request를 하면 보내놓은 곳으로 감
            public override int Request(ref RequestObj ReqObj)
            {
                // Forwards to the owning manager's Request, which then sends to LIVE_VIEWER
                // through RequestEx.
                return m_BaseMan.Request(ref ReqObj);
            }
        }
        #endregion
    }
}
