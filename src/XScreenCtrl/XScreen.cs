/*
 * Shows one screen's tiles as a near-square grid of labels with a message line underneath, keeps
 * track of which tile is selected, and turns incoming events and replies into per-tile state. Each
 * tile label owns a TileStatus. A reply addressed to this screen's ID and to a tile ID updates
 * that status, rewrites the label through UpdateTile, and raises OnNotifySelectedTileStatus when
 * the tile is the selected one. Clicks and SelectTileWithTileID move the selection, redraw every
 * tile so only the selected one is grey, and notify. Record-stop notices are raised for any tile,
 * selected or not.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;

namespace XScreenCtrl
{
    /// <summary>
    /// 스크린 하나의 타일 격자. 클릭으로 타일을 선택한다.
    /// 영상은 그리지 않고 (렌더러는 여기 없음) 타일 ID와 상태를 보여준다.
    /// </summary>
    public class XScreen : UserControl
    {
        /// <summary>
        /// 선택된 타일의 상태가 바뀌었거나 타일이 선택됨, 또는 녹화 멈춤 알림
        /// </summary>
        public event EventHandler<TileEventArgs> OnNotifySelectedTileStatus;

        /// <summary>
        /// 선택된 스크린인지
        /// </summary>
        public bool bSelectedScreen
        {
            get { return m_bSelectedScreen; }
            // Assigning repaints the control, so OnPaint adds or removes the yellow border
            // straight away.
            set { m_bSelectedScreen = value; Invalidate(); }
        }
        bool m_bSelectedScreen;

        /// <summary>
        /// OnResponse compares this ID with each reply's screen ID, and the ID is copied into every
        /// TileEventArgs raised.
        /// </summary>
        uint m_nScreenID;

        /// <summary>
        /// 선택된 타일 ID (0: 없음)
        /// </summary>
        uint m_nSelectedTileID;

        /// <summary>
        /// 마지막으로 받은 시스템 설정
        /// </summary>
        SystemInfo m_SysInfo;

        /// <summary>
        /// 메시지 표시줄 높이
        /// </summary>
        const int MESSAGE_HEIGHT = 20;

        public XScreen(uint nScreenID, int nMaxTile)
        {
            m_nScreenID = nScreenID;
            BackColor = Color.Black;
            ForeColor = Color.White;
            // Tile IDs run from 1 to nMaxTile, which leaves 0 free to mean no selection; with
            // nMaxTile 0 or less no tile is made and OnLayout returns early.
            for (uint nTileID = 1; nTileID <= nMaxTile; nTileID++)
            {
                XTile tile = new XTile();
                tile.Status.m_nTileID = nTileID;
                // The handler reads the ID from the clicked tile itself rather than from the loop
                // variable.
                tile.Click += (sender, args) => SelectTileWithTileID(((XTile)sender).Status.m_nTileID);
                Controls.Add(tile);
                // Runs before anything is selected, so every tile starts black and reads "NO
                // VIDEO".
                UpdateTile(tile);
            }
        }

        /// <summary>
        /// 타일들의 상태 (뷰어가 열린 타일을 닫을 때 쓴다)
        /// </summary>
        internal IEnumerable<TileStatus> TileStatuses
        {
            // Yields the same TileStatus objects the tiles hold, so changes made through them show
            // up in the tiles' state.
            get { return Tiles.Select(tile => tile.Status); }
        }

        public void SelectTileWithTileID(uint nTileID)
        {
            XTile tile = GetTile(nTileID);
            // An unknown ID, 0 included, leaves the selection as it was and raises nothing.
            if (tile == null)
            {
                return;
            }
            m_nSelectedTileID = nTileID;
            // Every tile is redrawn because the previously selected one must lose its grey
            // background.
            foreach (XTile other in Tiles)
            {
                UpdateTile(other);
            }
            // Raised even when the already selected tile is chosen again.
            Notify(tile.Status);
        }

        /// <summary>
        /// 모든 타일의 영상을 닫는다.
        /// </summary>
        /// <param name="bDisconnect">연결도 끊을지</param>
        public void MediaClose_AllTiles(bool bDisconnect)
        {
            foreach (XTile tile in Tiles)
            {
                TileStatus status = tile.Status;
                status.m_bMediaOpen = false;
                status.m_fDzRatio = 1.0f;
                // The connection survives only when not disconnecting: connected with bDisconnect
                // false stays true, while bDisconnect true always clears it.
                status.m_bConnect = status.m_bConnect && !bDisconnect;
                UpdateTile(tile);
            }
            // One notification after all tiles have changed, and none when no tile is selected.
            NotifySelectedTile();
        }

        public int OnEvent(EventObj EvtObj)
        {
            // Only an UPDATE_OBJECT whose first data item is a SystemInfo is kept; every other
            // event except DISCONNECT is accepted and ignored.
            if (EvtObj.m_nCommand == EVENT_TYPE.UPDATE_OBJECT && EvtObj.m_lstData.Count > 0 && EvtObj.m_lstData[0] is SystemInfo)
            {
                m_SysInfo = (SystemInfo)EvtObj.m_lstData[0];
            }
            else if (EvtObj.m_nCommand == EVENT_TYPE.DISCONNECT)
            {
                // A disconnect closes the media and drops the connection on every tile.
                MediaClose_AllTiles(true);
            }
            return (int)RES_CODE.SUCCESS;
        }

        /// <summary>
        /// 응답으로 이 스크린의 해당 타일(m_nTileID) 상태를 바꾼다.
        /// </summary>
        public int OnResponse(RequestObj ResObj)
        {
            switch (ResObj.m_nCommand)
            {
                // PTZ and message replies concern the whole screen, so they are handled before the
                // lookup by screen and tile ID.
                case REQ_TYPE.REQ_PTZ_ACTION:
                    // 마지막 액션의 타일만 표시: 다른 스크린의 타일이면 이 스크린의 표시는 지운다.
                    foreach (XTile other in Tiles)
                    {
                        // Only the matching tile on the matching screen keeps the PTZ mark; a
                        // reply for another screen clears the mark on every tile here.
                        other.m_bPtzAction = ResObj.m_nScreenID == m_nScreenID && other.Status.m_nTileID == ResObj.m_nTileID;
                        UpdateTile(other);
                    }
                    return (int)RES_CODE.SUCCESS;
                case REQ_TYPE.INDIVIDUAL_MSG:
                case REQ_TYPE.BROADCAST_MSG:
                    // Takes the first string in the data, or null when there is none; OnPaint
                    // draws Text in the message line, whatever screen ID the reply carries.
                    Text = ResObj.m_lstData.OfType<string>().FirstOrDefault();
                    Invalidate();
                    return (int)RES_CODE.SUCCESS;
            }

            // Replies for another screen or for an unknown tile are accepted with SUCCESS and
            // change nothing.
            XTile tile = ResObj.m_nScreenID == m_nScreenID ? GetTile(ResObj.m_nTileID) : null;
            if (tile == null)
            {
                return (int)RES_CODE.SUCCESS;
            }
            TileStatus status = tile.Status;
            // A failed open therefore clears both the connection and media-open flags.
            bool bSuccess = ResObj.m_nResCode == RES_CODE.SUCCESS;
            switch (ResObj.m_nCommand)
            {
                case REQ_TYPE.REQ_MEDIA_OPEN:
                case REQ_TYPE.REQ_PLAYBACK_OPEN:
                    status.m_bConnect = bSuccess;
                    status.m_bMediaOpen = bSuccess;
                    if (bSuccess)
                    {
                        // The image size is only taken from a successful open.
                        SetImageSize(status, ResObj);
                    }
                    break;
                case REQ_TYPE.REQ_MEDIA_CLOSE:
                    status.m_bMediaOpen = false;
                    // Closing resets the digital zoom to 1.0 but keeps the connection flag and the
                    // last image size.
                    status.m_fDzRatio = 1.0f;
                    break;
                case REQ_TYPE.REQ_MEDIA_PROPERTY_CHANGE:
                    SetImageSize(status, ResObj);
                    break;
                case REQ_TYPE.REQ_PTZ_SETZOOM:
                    // When several floats are present the last one wins; with none the ratio is
                    // left unchanged.
                    foreach (float fRatio in ResObj.m_lstData.OfType<float>())
                    {
                        status.m_fDzRatio = fRatio;
                    }
                    break;
                case REQ_TYPE.INF_STATUS:
                    // Only the connection flag changes, so an error reply on an open tile leaves
                    // m_bMediaOpen true while m_bConnect becomes false.
                    status.m_bConnect = bSuccess;
                    break;
                case REQ_TYPE.INF_RECORD_STATUS:
                    // 녹화가 멈췄으면 (false) 선택 여부와 상관없이 알린다.
                    if (ResObj.m_lstData.Contains(false))
                    {
                        // Only this path sets the flag.
                        status.m_bRecordStopNotify = true;
                        Notify(status);
                    }
                    // Returns before UpdateTile and the selected-tile notification, so a stop
                    // notice is raised once, and a status carrying only true changes nothing.
                    return (int)RES_CODE.SUCCESS;
                default:
                    // Any other command leaves the tile untouched.
                    return (int)RES_CODE.SUCCESS;
            }
            UpdateTile(tile);
            // State changes are reported only for the selected tile.
            if (status.m_nTileID == m_nSelectedTileID)
            {
                Notify(status);
            }
            return (int)RES_CODE.SUCCESS;
        }

        private static void SetImageSize(TileStatus status, RequestObj ResObj)
        {
            // With several Size items the last one wins; with none the old size stays.
            foreach (Size size in ResObj.m_lstData.OfType<Size>())
            {
                status.m_nImgWidth = size.Width;
                status.m_nImgHeight = size.Height;
            }
        }

        private IEnumerable<XTile> Tiles
        {
            get { return Controls.OfType<XTile>(); }
        }

        private XTile GetTile(uint nTileID)
        {
            // Linear search that yields null when no tile has the ID, which is always the case for
            // 0.
            return Tiles.FirstOrDefault(tile => tile.Status.m_nTileID == nTileID);
        }

        private void NotifySelectedTile()
        {
            XTile tile = GetTile(m_nSelectedTileID);
            if (tile != null)
            {
                Notify(tile.Status);
            }
        }

        private void Notify(TileStatus status)
        {
            if (OnNotifySelectedTileStatus != null)
            {
                OnNotifySelectedTileStatus(this, new TileEventArgs { nScreenID = m_nScreenID, Status = status });
            }
        }

        /// <summary>
        /// 타일에 ID와 상태를 쓴다.
        /// </summary>
        private void UpdateTile(XTile tile)
        {
            TileStatus status = tile.Status;
            // For example, open media of 1920x1080 at ratio 2.5 reads "1920x1080  x2.5"; otherwise
            // the tile shows "CONNECTED" or "NO VIDEO".
            string strState = status.m_bMediaOpen ? string.Format("{0}x{1}  x{2:0.0}", status.m_nImgWidth, status.m_nImgHeight, status.m_fDzRatio)
                : status.m_bConnect ? "CONNECTED" : "NO VIDEO";
            // The tile ID goes on the first line and the state on the second, with "  PTZ"
            // appended for the last PTZ target.
            tile.Text = string.Format("{0}\n{1}{2}", status.m_nTileID, strState, tile.m_bPtzAction ? "  PTZ" : "");
            tile.BackColor = status.m_nTileID == m_nSelectedTileID ? Color.DimGray : Color.Black;
        }

        /// <summary>
        /// 타일을 정사각형에 가까운 격자로 놓고, 아래에 메시지 줄을 둔다.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int nCount = Controls.Count;
            if (nCount == 0)
            {
                return;
            }
            // Columns are the rounded-up square root and rows just enough to hold every control: 9
            // tiles give 3x3, and 10 give 4 columns and (10+3)/4 = 3 rows.
            int nCols = (int)Math.Ceiling(Math.Sqrt(nCount));
            int nRows = (nCount + nCols - 1) / nCols;
            int nWidth = ClientSize.Width / nCols;
            // The message strip is reserved at the bottom; Math.Max stops the height going
            // negative when the control is shorter than MESSAGE_HEIGHT, and integer division can
            // leave a thin unused edge.
            int nHeight = Math.Max(0, ClientSize.Height - MESSAGE_HEIGHT) / nRows;
            for (int nIndex = 0; nIndex < nCount; nIndex++)
            {
                // Fills row by row; with 4 columns, index 5 goes to column 1 of row 1.
                Controls[nIndex].SetBounds((nIndex % nCols) * nWidth, (nIndex / nCols) * nHeight, nWidth, nHeight);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rcMessage = new Rectangle(0, ClientSize.Height - MESSAGE_HEIGHT, ClientSize.Width, MESSAGE_HEIGHT);
            TextRenderer.DrawText(e.Graphics, Text, Font, rcMessage, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            if (bSelectedScreen)
            {
                // The rectangle is inset by one pixel so its right and bottom edges fall inside
                // the client area.
                e.Graphics.DrawRectangle(Pens.Yellow, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
        }

        /// <summary>
        /// 타일 하나
        /// </summary>
        private class XTile : Label
        {
            /// <summary>
            /// Notifications pass this very instance, so handlers that keep it see later changes.
            /// </summary>
            public TileStatus Status = new TileStatus();
            /// <summary>
            /// 마지막 PTZ 액션의 타일인지
            /// </summary>
            public bool m_bPtzAction;

            public XTile()
            {
                ForeColor = Color.White;
                BorderStyle = BorderStyle.FixedSingle;
                TextAlign = ContentAlignment.MiddleCenter;
            }
        }
    }
}
