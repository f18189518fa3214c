/*
 * Checks how the manager opens, closes and arranges FormMultipleMonitor viewers and how replies
 * reach their XScreen controls. Viewers take screen IDs from 2 upward and tile counts from the
 * monitor entries of the settings; a new count adds viewers or closes them from the end, and each
 * change is answered with a MULTI_MONITOR request carrying the viewer array. Selection, the zoom
 * menu's state and tooltips, sequence stop, per-screen replies and the error code for an unknown
 * screen are covered too.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonLib;
using CommonMultiMonitor;
using XScreenCtrl;
using Xunit;

namespace DllMultiMonitorMan.Tests
{
    public class ViewerTests : ManagerTest
    {
        static int[] ScreenIDs(FormMultipleMonitor[] viewers)
        {
            return viewers.Select(viewer => (int)viewer.nScreenID).ToArray();
        }

        static int[] TileCounts(FormMultipleMonitor[] viewers)
        {
            // Each tile is one child control of the XScreen.
            return viewers.Select(viewer => viewer.xScreen.Controls.Count).ToArray();
        }

        void AssertTile1OfTheFirstViewerSelected(FormMultipleMonitor firstViewer)
        {
            Assert.True(firstViewer.xScreen.bSelectedScreen);
            // The first viewer is screen 2, and its tile 1 is selected.
            Assert.Equal(2u, m_Man.m_nSelectedScreenID);
            Assert.Equal(1u, m_Man.m_nSelectedTileID);
        }

        [Fact]
        public void OpensCentredViewersOnScreens2To4AndRepliesWithThem()
        {
            var viewers = Arrange(3);
            Assert.Equal(SUB_REQ_TYPE.MULTI_MONITOR_ARRANGE, Requests(REQ_TYPE.MULTI_MONITOR).Single().m_nSubCommand);
            Assert.Equal(new[] { 2, 3, 4 }, ScreenIDs(viewers));
            Assert.Equal(new[] { 16, 9, 4 }, TileCounts(viewers));
            Rectangle rcDisplay = Ui(() => Screen.AllScreens[0].Bounds);
            // Each viewer is centred on the first display.
            Assert.All(viewers, viewer => Assert.Equal(new Point(rcDisplay.X + (rcDisplay.Width - viewer.Width) / 2, rcDisplay.Y + (rcDisplay.Height - viewer.Height) / 2), viewer.Location));
            Assert.All(viewers, viewer => Assert.True(viewer.Visible));

            Event(EVENT_TYPE.MULTI_MONITOR, SUB_EVENT_TYPE.MULTI_MONITOR_CLOSE_ALL);
            // With no settings, the pattern event still sends its request but opens no viewer.
            DataCenter.GetInstance().SysInfo = null;
            Event(EVENT_TYPE.MULTI_MONITOR, SUB_EVENT_TYPE.MULTI_MONITOR_PATTERN, 2);
            Assert.Equal(2, Requests(REQ_TYPE.MULTI_MONITOR).Length);
            Assert.Empty(Ui(() => Application.OpenForms.OfType<FormMultipleMonitor>().ToArray()));
        }

        [Fact]
        public void ALargerCountAddsViewersAndASmallerOneClosesFromTheEnd()
        {
            Arrange(1);
            // Going from one viewer to three keeps the first and adds two.
            var viewers = Arrange(3);
            Assert.Equal(new[] { 2, 3, 4 }, ScreenIDs(viewers));
            Assert.Equal(new[] { 16, 9, 4 }, TileCounts(viewers));

            // Pattern 1 keeps only the first viewer and closes the other two.
            Event(EVENT_TYPE.MULTI_MONITOR, SUB_EVENT_TYPE.MULTI_MONITOR_PATTERN, 1);
            Assert.Equal(SUB_REQ_TYPE.MULTI_MONITOR_PATTERN, Requests(REQ_TYPE.MULTI_MONITOR).Last().m_nSubCommand);
            Assert.Equal(new[] { 2 }, ScreenIDs(Viewers()));
            Assert.True(viewers[1].IsDisposed && viewers[2].IsDisposed);
        }

        [Fact]
        public void ClosingOneViewerMovesTheSelectionToTheFirstLeft()
        {
            var viewers = Arrange(3);
            // Selecting a tile on the second viewer makes screen 3 the manager's selected screen.
            Ui(() => { viewers[1].xScreen.SelectTileWithTileID(2); return 0; });
            Assert.Equal(3u, m_Man.m_nSelectedScreenID);

            // Count -1 with screen 3 as the second parameter closes just that viewer.
            Event(EVENT_TYPE.MULTI_MONITOR, SUB_EVENT_TYPE.MULTI_MONITOR_ARRANGE, -1, 3);
            Assert.Equal(new[] { 2, 4 }, ScreenIDs(Viewers()));
            Assert.True(viewers[1].IsDisposed);
            AssertTile1OfTheFirstViewerSelected(viewers[0]);
        }

        [Fact]
        public void CloseAllRepliesWithTheEmptyArray()
        {
            var viewers = Arrange(2);
            // A count of 0 closes every viewer and answers with an empty array.
            Assert.Empty(Arrange(0));
            Assert.All(viewers, viewer => Assert.True(viewer.IsDisposed));

            Arrange(2);
            Event(EVENT_TYPE.MULTI_MONITOR, SUB_EVENT_TYPE.MULTI_MONITOR_CLOSE_ALL);
            // Close-all answers with the ARRANGE sub-command.
            Assert.Equal(SUB_REQ_TYPE.MULTI_MONITOR_ARRANGE, Requests(REQ_TYPE.MULTI_MONITOR).Last().m_nSubCommand);
            Assert.Empty(Viewers());
            // After closing all, screen IDs start again at 2.
            Assert.Equal(new[] { 2 }, ScreenIDs(Arrange(1)));
        }

        [Fact]
        public void ShowSendsTheArrayAgainAndHideByUiManSelectsTheFirstTile()
        {
            var viewers = Arrange(2);
            Event(EVENT_TYPE.SHOW_VIEWER, data: new ShowViewer { m_bShow = true });
            Assert.Equal(2, Requests(REQ_TYPE.MULTI_MONITOR).Length);
            // Show sends the same viewers again in the same order.
            Assert.Equal(viewers, Viewers());

            // Hiding on behalf of UI_MAN selects tile 1 of the first viewer.
            Event(EVENT_TYPE.SHOW_VIEWER, data: new ShowViewer { m_bShow = false, m_nManType = MAN_TYPE.UI_MAN });
            AssertTile1OfTheFirstViewerSelected(viewers[0]);
        }

        [Fact]
        public void SequenceStopClosesTheMediaOfEveryViewer()
        {
            var viewers = Arrange(2);
            Reply(REQ_TYPE.REQ_MEDIA_OPEN, RES_CODE.SUCCESS, 2, 1, new Size(640, 480));
            Reply(REQ_TYPE.REQ_MEDIA_OPEN, RES_CODE.SUCCESS, 3, 2, new Size(640, 480));
            Ui(() => { viewers[0].xScreen.SelectTileWithTileID(1); return 0; });
            Assert.True(viewers[0].MonitorMenu.ExpansionBt.Enabled);

            Event(EVENT_TYPE.SEQUENCE, SUB_EVENT_TYPE.SEQ_STOP);
            var closes = Requests(REQ_TYPE.REQ_MEDIA_CLOSE);
            // Only the two tiles with open media get a close request, in screen order.
            Assert.Equal(new[] { "2/1", "3/2" }, closes.Select(reqObj => reqObj.m_nScreenID + "/" + reqObj.m_nTileID).ToArray());
            Assert.All(closes, reqObj => Assert.Equal(MAN_TYPE.MULTI_MONITOR, reqObj.m_stkRequestor.Peek()));
            Assert.False(viewers[0].MonitorMenu.ExpansionBt.Enabled);
        }

        [Fact]
        public void TileSelectionEnablesOnlyTheSelectedViewersMenuByItsState()
        {
            var viewers = Arrange(2);
            Ui(() => { viewers[0].xScreen.SelectTileWithTileID(1); return 0; });
            // A selected tile with no media keeps zoom disabled.
            Assert.False(viewers[0].MonitorMenu.ExpansionBt.Enabled);
            Reply(REQ_TYPE.INF_STATUS, RES_CODE.SUCCESS, 2, 1);
            // Being connected alone doesn't enable it.
            Assert.False(viewers[0].MonitorMenu.ExpansionBt.Enabled);
            Reply(REQ_TYPE.REQ_MEDIA_OPEN, RES_CODE.SUCCESS, 2, 1, new Size(1920, 1080));
            Assert.True(viewers[0].MonitorMenu.ExpansionBt.Enabled && viewers[0].MonitorMenu.ReductionBt.Enabled);
            Assert.False(viewers[1].MonitorMenu.ExpansionBt.Enabled);

            // The zoom reply's ratio shows in both tooltips.
            Reply(REQ_TYPE.REQ_PTZ_SETZOOM, RES_CODE.SUCCESS, 2, 1, 2.5f);
            Assert.Equal("[Zoom In]  Ratio  2.5", viewers[0].MonitorMenu.ExpansionBt.ToolTipText);
            Assert.Equal("[Zoom Out]  Ratio  2.5", viewers[0].MonitorMenu.ReductionBt.ToolTipText);

            Ui(() => { viewers[0].MonitorMenu.ExpansionBt.PerformClick(); return 0; });
            var zoom = Requests(REQ_TYPE.REQ_PTZ_SETZOOM).Single();
            // Zooming in from 2.5 asks for 3.0 on the selected screen.
            Assert.Equal(new object[] { 3.0f }, zoom.m_lstData);
            Assert.Equal(2u, zoom.m_nScreenID);

            Ui(() => { viewers[1].xScreen.SelectTileWithTileID(1); return 0; });
            // Selecting on the other viewer disables the first viewer's menu.
            Assert.False(viewers[0].MonitorMenu.ExpansionBt.Enabled);
        }

        [Fact]
        public void RepliesLandOnTheirScreens()
        {
            var viewers = Arrange(2);
            var status = new Dictionary<uint, TileStatus>();
            foreach (var viewer in viewers)
            {
                // Keeps the latest selected-tile status per screen.
                viewer.xScreen.OnNotifySelectedTileStatus += (sender, args) => status[args.nScreenID] = args.Status;
                Ui(() => { viewer.xScreen.SelectTileWithTileID(1); return 0; });
            }

            Reply(REQ_TYPE.REQ_MEDIA_OPEN, RES_CODE.SUCCESS, 2, 1, new Size(1920, 1080));
            Reply(REQ_TYPE.REQ_PLAYBACK_OPEN, RES_CODE.SUCCESS, 3, 1, new Size(640, 480));
            Reply(REQ_TYPE.REQ_MEDIA_PROPERTY_CHANGE, RES_CODE.SUCCESS, 2, 1, new Size(1280, 720));
            Reply(REQ_TYPE.REQ_PTZ_SETZOOM, RES_CODE.SUCCESS, 3, 1, 2.0f);
            // The property change replaced the size from the open.
            Assert.Equal(new[] { 1280, 720 }, new[] { status[2].m_nImgWidth, status[2].m_nImgHeight });
            Assert.Equal(new[] { 640f, 2.0f }, new[] { status[3].m_nImgWidth, status[3].m_fDzRatio });
            // The zoom reply for screen 3 left screen 2 at 1.0.
            Assert.Equal(1.0f, status[2].m_fDzRatio);

            Reply(REQ_TYPE.REQ_MEDIA_CLOSE, RES_CODE.SUCCESS, 3, 1);
            Reply(REQ_TYPE.INF_STATUS, RES_CODE.ERR_INTERNAL, 2, 1);
            Assert.False(status[3].m_bMediaOpen);
            Assert.Equal(1.0f, status[3].m_fDzRatio);
            // An error status drops the connection but keeps media open.
            Assert.True(status[2].m_bMediaOpen && !status[2].m_bConnect);

            Reply(REQ_TYPE.REQ_MEDIA_OPEN, RES_CODE.ERR_INTERNAL, 3, 1);
            // A failed open clears both flags.
            Assert.False(status[3].m_bConnect || status[3].m_bMediaOpen);

            Reply(REQ_TYPE.BROADCAST_MSG, RES_CODE.SUCCESS, 0, 0, "hello");
            // A broadcast reaches every screen whatever the IDs.
            Assert.All(viewers, viewer => Assert.Equal("hello", viewer.xScreen.Text));

            Reply(REQ_TYPE.REQ_LOGIN, RES_CODE.SUCCESS, 0, 0, new UserGroup { Uuid = "night" });
            // A login reply replaces the current group.
            Assert.Equal("night", Field<UserGroup>("CurrentUserGroup").Uuid);
        }

        [Fact]
        public void MonitorEntriesWithoutTilesAreSkippedAndTheLastOneCarriesOver()
        {
            DataCenter.GetInstance().SysInfo = MakeSystemInfo(0, 9, 4);
            // The entry with no tiles is skipped, and the third viewer repeats the last entry's 4.
            Assert.Equal(new[] { 9, 4, 4 }, TileCounts(Arrange(3)));
        }

        [Fact]
        public void ADisplayBeyondTheAttachedOnesFallsBackToDisplay1()
        {
            SystemInfo sysInfo = MakeSystemInfo(16, 9, 4);
            // Display indexes past the attached displays.
            sysInfo.m_Monitor[1].m_nMonitorIndex = sysInfo.m_Monitor[2].m_nMonitorIndex = Ui(() => Screen.AllScreens.Length) + 1;
            DataCenter.GetInstance().SysInfo = sysInfo;
            Arrange(1);
            var viewers = Arrange(2);
            Rectangle rcDisplay = Ui(() => Screen.AllScreens[0].Bounds);
            // These viewers are centred horizontally on the first display.
            Assert.All(viewers, viewer => Assert.Equal(rcDisplay.X + (rcDisplay.Width - viewer.Width) / 2, viewer.Location.X));
        }

        [Fact]
        public void RepliesToAnUnknownScreenAreErrInternal()
        {
            Arrange(1);
            foreach (REQ_TYPE nCommand in new[] { REQ_TYPE.REQ_MEDIA_OPEN, REQ_TYPE.REQ_MEDIA_CLOSE, REQ_TYPE.EXT_REQ_IVP_GET_RULE, REQ_TYPE.INF_STATUS })
            {
                // Screen 9 has no viewer, so the reply gets ERR_INTERNAL, while screen 2 gets
                // SUCCESS.
                Assert.Equal((int)RES_CODE.ERR_INTERNAL, Reply(nCommand, RES_CODE.SUCCESS, 9, 1));
                Assert.Equal((int)RES_CODE.SUCCESS, Reply(nCommand, RES_CODE.SUCCESS, 2, 1));
            }
        }
    }
}
