/*
 * Exercises the plumbing of MultiMonitorMan: events and replies sent from a test thread must be
 * handled on the UI thread, an event sent while the service is stopped takes effect only once it
 * is started again, and login, logout and object updates change the manager's user state. It also
 * checks that a request from another joined manager reaches the live viewer with this manager
 * pushed on the requestor stack.
 */
using System.Linq;
using System.Threading;
using System.Drawing;
using CommonLib;
using CommonLib.Channels;
using CommonLib.IManager;
using CommonMultiMonitor;
using Xunit;

namespace DllMultiMonitorMan.Tests
{
    /// <summary>
    /// Another manager joined to MultiMonitorMan with AcceptInput: keeps the replies it gets back.
    /// </summary>
    class JoinedMan : IBaseMan
    {
        /// <summary>
        /// Set on whichever thread delivers the reply, so the test can compare it with the UI
        /// thread's ID.
        /// </summary>
        public RequestObj m_LastResponse;
        public int m_nResponseThreadID;

        public int OnResponse(RequestObj ResObj)
        {
            // Recorded before the reply is kept, so once the test sees a non-null reply the thread
            // ID is already in place.
            m_nResponseThreadID = Thread.CurrentThread.ManagedThreadId;
            m_LastResponse = ResObj;
            return (int)RES_CODE.SUCCESS;
        }
        public int OnEvent(EventObj EvtObj) { return (int)RES_CODE.SUCCESS; }
        public int OnMedia(MediaObj MedObj) { return (int)RES_CODE.SUCCESS; }
        public int Request(ref RequestObj ReqObj) { return (int)RES_CODE.SUCCESS; }
    }

    public class FrameworkTests : ManagerTest
    {
        EventObj LoginEvent()
        {
            return MakeEvent(EVENT_TYPE.LOGIN, SUB_EVENT_TYPE.NONE, 0, 0, new object[] { new UserGroup { Uuid = "admin" } });
        }

        [Fact]
        public void MessagesFromAnotherThreadAreHandledOnTheFormThreadWhileTheServiceRuns()
        {
            // Sent straight from the test thread rather than through Ui, so the manager itself has
            // to move the handling onto the UI thread.
            m_LiveViewer.m_Input.OnEvent(LoginEvent());
            Assert.True(WaitFor(() => Requests(REQ_TYPE.REQ_GET_OBJECT).Length == 1));
            Assert.Equal(s_nUiThreadID, m_LiveViewer.m_lstThreadID[0]);

            m_Man.StopService();
            Assert.Equal(SERVICE_STATUS.SS_STOPPED, m_Man.m_nStatus);
            m_LiveViewer.m_Input.OnEvent(LoginEvent());
            // A fixed wait, because the check is that nothing arrives while the service is
            // stopped.
            Thread.Sleep(300);
            Assert.Single(Requests(REQ_TYPE.REQ_GET_OBJECT));

            m_Man.StartService();
            // The login sent while stopped is handled after the restart and makes the second
            // object request.
            Assert.True(WaitFor(() => Requests(REQ_TYPE.REQ_GET_OBJECT).Length == 2));
        }

        [Fact]
        public void ReplyFromAnotherThreadIsHandledOnTheFormThread()
        {
            JoinedMan joined = new JoinedMan();
            // Joins a second manager that should receive replies passed back by MULTI_MONITOR.
            m_Man.AcceptInput(new IManInput { m_nManType = MAN_TYPE.UI_MAN, m_nDestManType = MAN_TYPE.MULTI_MONITOR, m_BaseMan = joined });
            // Creates the viewer for screen 2 that the reply addresses.
            Arrange(1);

            m_LiveViewer.m_Input.OnResponse(MakeReply(REQ_TYPE.REQ_MEDIA_OPEN, RES_CODE.SUCCESS, 2, 1, new object[] { new Size(1920, 1080) }));
            Assert.True(WaitFor(() => joined.m_LastResponse != null));
            Assert.Equal(s_nUiThreadID, joined.m_nResponseThreadID);
        }

        [Fact]
        public void LoginKeepsTheUserAsksForObjectsAndLiftsThePause()
        {
            // A disconnect pauses the manager first, so this login must also lift the pause.
            Event(EVENT_TYPE.DISCONNECT);
            Login("operators", USER_CAP.PTZ, "secret");
            Assert.Equal(SUB_REQ_TYPE.UPDATE_OBJECT, Requests(REQ_TYPE.REQ_GET_OBJECT).Single().m_nSubCommand);
            // The manager pushes itself as requestor, so the answer comes back to it.
            Assert.Equal(MAN_TYPE.MULTI_MONITOR, Requests(REQ_TYPE.REQ_GET_OBJECT).Single().m_stkRequestor.Peek());
            Assert.Equal("operators", Field<UserGroup>("CurrentUserGroup").Uuid);
            Assert.Equal("secret", Field<string>("m_strPassword"));
            // A viewer opened after login takes its user capability from the logged-in group.
            Assert.Equal(USER_CAP.PTZ, Arrange(1)[0].xScreenUserCap);

            // With the custom keyword list turned on, a login asks for one more list; Dispose
            // turns it back off.
            INI_VALUE.USE_CUSTOM_KEYWORD_LIST = true;
            Login();
            // The first two requests come from the two logins and the third from the keyword
            // option.
            Assert.Equal(new[] { SUB_REQ_TYPE.UPDATE_OBJECT, SUB_REQ_TYPE.UPDATE_OBJECT, SUB_REQ_TYPE.QE_SEARCH_KEYWORD_TEMPLETE_LIST },
                Requests(REQ_TYPE.REQ_GET_OBJECT).Select(reqObj => reqObj.m_nSubCommand).ToArray());
        }

        [Fact]
        public void LogoutClosesTheViewersFreesTheirScreensAndIgnoresAllButLogin()
        {
            Login();
            var viewers = Arrange(2);
            Event(EVENT_TYPE.DISCONNECT);
            // Logging out disposes every viewer it had opened.
            Assert.All(viewers, viewer => Assert.True(viewer.IsDisposed));
            Assert.Equal(SERVICE_STATUS.SS_PAUSE, m_Man.m_nStatus);

            Event(EVENT_TYPE.MULTI_MONITOR, SUB_EVENT_TYPE.MULTI_MONITOR_ARRANGE, 1);
            Event(EVENT_TYPE.SHOW_VIEWER, data: new ShowViewer { m_bShow = true });
            // While paused, arrange and show events make no new request, so only the one made
            // before the logout remains.
            Assert.Single(Requests(REQ_TYPE.MULTI_MONITOR));

            Login();
            // After logging in again the first viewer gets screen ID 2, so the screens freed by
            // logout are reused.
            Assert.Equal(2u, Arrange(1)[0].nScreenID);
        }

        [Fact]
        public void UpdateObjectKeepsTheLanguageAndReplacesOnlyTheLoggedInGroup()
        {
            SystemInfo sysInfo = MakeSystemInfo(16, 9, 4);
            sysInfo.m_nLanguage = LANGUAGE_TYPE.KOREAN;
            Event(EVENT_TYPE.UPDATE_OBJECT, SUB_EVENT_TYPE.CONFIG, data: sysInfo);
            Assert.Equal(LANGUAGE_TYPE.KOREAN, Field<LANGUAGE_TYPE>("m_nCurLanguageType"));

            Login("admin");
            FormMultipleMonitor viewer = Arrange(1)[0];
            UserGroup other = new UserGroup { Uuid = "guest" };
            // An update for a group other than the logged-in one leaves the current group as it
            // was.
            Event(EVENT_TYPE.UPDATE_OBJECT, SUB_EVENT_TYPE.UPDATE_USER, data: other);
            Assert.Equal("admin", Field<UserGroup>("CurrentUserGroup").Uuid);

            UserGroup changed = new UserGroup { Uuid = "admin", m_nPermission = USER_CAP.PLAYBACK };
            Event(EVENT_TYPE.UPDATE_OBJECT, SUB_EVENT_TYPE.UPDATE_USER, data: changed);
            // The manager and the viewer both keep the very object from the update and its
            // permission.
            Assert.Same(changed, Field<UserGroup>("CurrentUserGroup"));
            Assert.Equal(USER_CAP.PLAYBACK, Field<USER_CAP>("m_UserCap"));
            Assert.Same(changed, Field<UserGroup>("m_UserGroup", viewer));
        }

        [Fact]
        public void LcdAllOffStopsTheSound()
        {
            // Starts a sound so the test can see the all-off event stop it.
            Win32API.PlaySound("alarm.wav", System.IntPtr.Zero, Win32API.PlaySoundFlags.SND_SYNC);
            Event(EVENT_TYPE.LCD_ALLOFF);
            // PlaySound keeps the last name asked for, so null shows a stop was requested.
            Assert.Null(Win32API.m_strPlayingSound);
        }

        [Fact]
        public void RequestsOfJoinedManagersGoToLiveViewerThroughThisManager()
        {
            IManInput joinedInput = new IManInput { m_nManType = MAN_TYPE.UI_MAN, m_nDestManType = MAN_TYPE.MULTI_MONITOR, m_BaseMan = new JoinedMan() };
            m_Man.AcceptInput(joinedInput);
            RequestObj reqObj = new RequestObj(REQ_TYPE.REQ_TALK, SUB_REQ_TYPE.NONE);
            reqObj.PushRequestor(MAN_TYPE.UI_MAN);
            joinedInput.Request(ref reqObj);

            // A stack lists its top first: MULTI_MONITOR sits on top of the UI_MAN the joined
            // manager pushed.
            Assert.Equal(new[] { MAN_TYPE.MULTI_MONITOR, MAN_TYPE.UI_MAN }, Requests(REQ_TYPE.REQ_TALK).Single().m_stkRequestor.ToArray());
        }
    }
}
