/*
 * Base fixture for the manager tests. A single STA background thread runs a message loop for the
 * whole run and hosts a control whose Invoke moves work onto it; each test builds a
 * MultiMonitorMan there, joins LiveViewer to its LIVE_VIEWER input and starts the service. Dispose
 * stops the service, closes every open form and resets the static settings tests change. Helpers
 * build and send events and replies on the UI thread, read the recorded requests and poll for
 * conditions. Parallel runs are off because every test shares this thread and static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;
using CommonLib.IManager;
using CommonMultiMonitor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DllMultiMonitorMan.Tests
{
    /// <summary>
    /// The LIVE_VIEWER as the example joins it: keeps every request and the thread it came on.
    /// </summary>
    public class LiveViewer : IManInputSink
    {
        /// <summary>
        /// Locked because requests may arrive on any thread while a test reads them through
        /// Requests.
        /// </summary>
        public List<RequestObj> m_lstRequest = new List<RequestObj>();
        public List<int> m_lstThreadID = new List<int>();

        public override int Request(ref RequestObj ReqObj)
        {
            lock (m_lstRequest)
            {
                m_lstRequest.Add(ReqObj);
                m_lstThreadID.Add(Thread.CurrentThread.ManagedThreadId);
            }
            return (int)RES_CODE.SUCCESS;
        }
    }

    /// <summary>
    /// Each test gets a new MultiMonitorMan on the one UI thread of the test run, joined to a
    /// LIVE_VIEWER and started, as the example does.
    /// </summary>
    public abstract class ManagerTest : IDisposable
    {
        /// <summary>
        /// Captured before any test alters the value, so Dispose can put it back.
        /// </summary>
        static readonly ulong s_nMinFreeMemory = CommUtil.m_nMinFreeMemory;
        static Thread s_UiThread;
        /// <summary>
        /// Static initializers run in textual order, so StartUiThread sets s_UiThread before the
        /// next line reads its ID.
        /// </summary>
        static readonly Control s_Ui = StartUiThread();
        protected static readonly int s_nUiThreadID = s_UiThread.ManagedThreadId;

        protected MultiMonitorMan m_Man;
        protected LiveViewer m_LiveViewer = new LiveViewer();

        protected ManagerTest()
        {
            // Every test starts with 16, 9 and 4 tiles for monitor entries 1 to 3.
            DataCenter.GetInstance().SysInfo = MakeSystemInfo(16, 9, 4);
            // Built on the UI thread with its handle forced, so the manager has a window on that
            // thread for work coming from other threads.
            Ui(() => { m_Man = new MultiMonitorMan(); m_Man.CreateControl(); return m_Man.Handle; });
            // The viewer joins before StartService, as the example does.
            m_LiveViewer.AcceptInput(m_Man.GetInput(MAN_TYPE.LIVE_VIEWER));
            m_Man.StartService();
        }

        public void Dispose()
        {
            m_Man.StopService();
            Ui(() =>
            {
                // Copied to an array first because closing a form removes it from OpenForms during
                // the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    form.Close();
                m_Man.Dispose();
                return 0;
            });
            CommUtil.m_nMinFreeMemory = s_nMinFreeMemory;
            INI_VALUE.USE_CUSTOM_KEYWORD_LIST = false;
        }

        static Control StartUiThread()
        {
            Control ui = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                ui = new Control();
                // The handle is created before signalling, since Invoke needs a control with a
                // handle on this thread.
                ui.CreateControl();
                IntPtr handle = ui.Handle;
                ready.Set();
                // With no form, Application.Run keeps the message loop running; IsBackground lets
                // the test run end without stopping it.
                Application.Run();
            }) { IsBackground = true };
            // Windows Forms needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            s_UiThread = thread;
            thread.Start();
            // Blocks until the control and its handle exist.
            ready.WaitOne();
            return ui;
        }

        protected static T Ui<T>(Func<T> func)
        {
            // Invoke runs the function on the UI thread and waits for its result.
            return (T)s_Ui.Invoke(func);
        }

        protected static SystemInfo MakeSystemInfo(int nTile1, int nTile2, int nTile3)
        {
            SystemInfo sysInfo = new SystemInfo();
            sysInfo.m_Monitor[1].m_nMaxTile = nTile1;
            sysInfo.m_Monitor[2].m_nMaxTile = nTile2;
            sysInfo.m_Monitor[3].m_nMaxTile = nTile3;
            return sysInfo;
        }

        protected static EventObj MakeEvent(EVENT_TYPE nCommand, SUB_EVENT_TYPE nSubCommand, int nParam, int nParam2, object[] data)
        {
            EventObj evtObj = new EventObj { m_nCommand = nCommand, m_nSubCommand = nSubCommand, m_nParam = nParam, m_nParam2 = nParam2 };
            evtObj.m_lstData.AddRange(data);
            return evtObj;
        }

        /// <summary>
        /// Sends an event through the LIVE_VIEWER's input on the form's thread.
        /// </summary>
        protected int Event(EVENT_TYPE nCommand, SUB_EVENT_TYPE nSubCommand = SUB_EVENT_TYPE.NONE, int nParam = 0, int nParam2 = 0, params object[] data)
        {
            EventObj evtObj = MakeEvent(nCommand, nSubCommand, nParam, nParam2, data);
            // The event is built on the test thread and handled on the UI thread, and the
            // handler's result code is returned.
            return Ui(() => m_LiveViewer.m_Input.OnEvent(evtObj));
        }

        protected static RequestObj MakeReply(REQ_TYPE nCommand, RES_CODE nResCode, uint nScreenID, uint nTileID, object[] data)
        {
            RequestObj resObj = new RequestObj(nCommand, SUB_REQ_TYPE.NONE) { m_nResCode = nResCode, m_nScreenID = nScreenID, m_nTileID = nTileID };
            resObj.m_lstData.AddRange(data);
            return resObj;
        }

        /// <summary>
        /// Sends a reply through the LIVE_VIEWER's input on the form's thread.
        /// </summary>
        protected int Reply(REQ_TYPE nCommand, RES_CODE nResCode, uint nScreenID, uint nTileID, params object[] data)
        {
            RequestObj resObj = MakeReply(nCommand, nResCode, nScreenID, nTileID, data);
            return Ui(() => m_LiveViewer.m_Input.OnResponse(resObj));
        }

        protected void Login(string strGroup = "admin", USER_CAP nPermission = USER_CAP.LIVE, string strPassword = "1234")
        {
            // The group comes first in the data, then the user carrying the password.
            Event(EVENT_TYPE.LOGIN, data: new object[] { new UserGroup { Uuid = strGroup, m_nPermission = nPermission }, new User { m_strPassword = strPassword } });
        }

        protected RequestObj[] Requests(REQ_TYPE nCommand)
        {
            // A snapshot is taken under the lock so later requests don't change the array.
            lock (m_LiveViewer.m_lstRequest)
                return m_LiveViewer.m_lstRequest.Where(reqObj => reqObj.m_nCommand == nCommand).ToArray();
        }

        /// <summary>
        /// The viewer array of the last MULTI_MONITOR request.
        /// </summary>
        protected FormMultipleMonitor[] Viewers()
        {
            // Throws when no MULTI_MONITOR request was made yet or its data lacks exactly one
            // MultiMonitorObj.
            return Requests(REQ_TYPE.MULTI_MONITOR).Last().m_lstData.OfType<MultiMonitorObj>().Single().m_MultiMonitor;
        }

        protected FormMultipleMonitor[] Arrange(int nCount)
        {
            // The viewer count travels as the event's first parameter.
            Event(EVENT_TYPE.MULTI_MONITOR, SUB_EVENT_TYPE.MULTI_MONITOR_ARRANGE, nCount);
            return Viewers();
        }

        /// <summary>
        /// A private field of the manager, or of another object given as owner.
        /// </summary>
        protected T Field<T>(string strName, object owner = null)
        {
            owner = owner ?? m_Man;
            // Only non-public instance fields are searched; a wrong name gives a null field and
            // throws.
            return (T)owner.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        protected static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 50 ms, about five seconds, then reports the final check.
            for (int nTry = 0; nTry < 100 && !condition(); nTry++)
                Thread.Sleep(50);
            return condition();
        }
    }
}
