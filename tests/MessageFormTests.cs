/*
 * Checks the warning dialogs the manager opens: the AVI warning after a record stop on a large
 * tile, reuse of a warning that is still open, the disk-full warning on recording overtime, and
 * the low-memory warning that blocks viewer creation. Warnings are found among the open OneBtnForm
 * windows, read on the UI thread.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonLib;
using CommonMessageForms;
using CommonMultiMonitor;
using Xunit;

namespace DllMultiMonitorMan.Tests
{
    public class MessageFormTests : ManagerTest
    {
        OneBtnForm[] Warnings()
        {
            return Ui(() => Application.OpenForms.OfType<OneBtnForm>().ToArray());
        }

        /// <summary>
        /// AVI recording, one viewer, and media of this size open on tile 1 of screen 2.
        /// </summary>
        void OpenAviTile(int nWidth, int nHeight)
        {
            DataCenter.GetInstance().SysInfo.m_nRecFileType = RECORD_FILE_TYPE.RECORD_AVI;
            // One viewer gives screen 2, which the replies address.
            Arrange(1);
            Reply(REQ_TYPE.REQ_MEDIA_OPEN, RES_CODE.SUCCESS, 2, 1, new Size(nWidth, nHeight));
        }

        void RecordStop()
        {
            Reply(REQ_TYPE.INF_RECORD_STATUS, RES_CODE.SUCCESS, 2, 1, false);
        }

        [Fact]
        public void RecordStopOnALargeTileWhileRecordingAviShowsOneWarning()
        {
            OpenAviTile(1920, 1080);
            // A record stop at 1920x1080 must not warn.
            RecordStop();
            Assert.Empty(Warnings());

            // The property change replaces the size that the next record stop looks at: 1600x1200
            // warns even though 1920x1080 did not.
            Reply(REQ_TYPE.REQ_MEDIA_PROPERTY_CHANGE, RES_CODE.SUCCESS, 2, 1, new Size(1600, 1200));
            RecordStop();
            Assert.Equal(Language.GetInstance().GetText("IDS_CMS_OVER_THREE_MEGA_PIXEL_FOR_AVI_BACKUP"), Warnings().Single().MessageText);
        }

        [Fact]
        public void ASecondAviNotifyBringsTheSameWindowForward()
        {
            OpenAviTile(2048, 1536);
            RecordStop();
            OneBtnForm warning = Warnings().Single();
            RecordStop();
            // The same window is brought forward instead of a second one opening.
            Assert.Same(warning, Warnings().Single());
        }

        [Fact]
        public void AnAviNotifyAfterTheWarningWasClosedShowsANewOne()
        {
            OpenAviTile(2048, 1536);
            RecordStop();
            OneBtnForm warning = Warnings().Single();
            // Closed on the UI thread, so the next notice must create a new window.
            Ui(() => { warning.Close(); return 0; });
            RecordStop();
            Assert.NotSame(warning, Warnings().Single());
        }

        [Fact]
        public void RecordingOvertimeShowsTheDiskFullWarning()
        {
            // Both the status reply and the record-status reply carry the overtime code.
            Reply(REQ_TYPE.INF_STATUS, RES_CODE.ERR_RECORDING_DEVICE_OVERTIME, 2, 1);
            Reply(REQ_TYPE.INF_RECORD_STATUS, RES_CODE.ERR_RECORDING_DEVICE_OVERTIME, 2, 1);
            Assert.Equal(Language.GetInstance().GetText("IDS_CMS_MSG_RECORD_DISKFULL"), Warnings().Single().MessageText);
        }

        [Fact]
        public void LowMemoryShowsOneWarningAndCreatesNothing()
        {
            // The largest value puts any free-memory figure below the limit.
            CommUtil.m_nMinFreeMemory = ulong.MaxValue;
            Event(EVENT_TYPE.MULTI_MONITOR, SUB_EVENT_TYPE.MULTI_MONITOR_ARRANGE, 2);
            // A second attempt must not open a second warning.
            Event(EVENT_TYPE.MULTI_MONITOR, SUB_EVENT_TYPE.MULTI_MONITOR_ARRANGE, 2);
            Assert.Empty(Requests(REQ_TYPE.MULTI_MONITOR));
            Assert.Empty(Ui(() => Application.OpenForms.OfType<FormMultipleMonitor>().ToArray()));
            Assert.Equal("System memory is low.\nClose other programs and try again.", Warnings().Single().MessageText);
        }
    }
}
