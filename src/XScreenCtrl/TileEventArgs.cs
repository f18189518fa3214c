using System;

namespace XScreenCtrl
{
    /// <summary>
    /// 타일의 상태
    /// </summary>
    public class TileStatus
    {
        public uint m_nTileID;
        public bool m_bConnect;
        public bool m_bMediaOpen;
        public int m_nImgWidth;
        public int m_nImgHeight;
        /// <summary>
        /// 디지털 줌 배율
        /// </summary>
        public float m_fDzRatio = 1.0f;
        /// <summary>
        /// 녹화가 멈췄다는 알림
        /// </summary>
        public bool m_bRecordStopNotify;
    }

    /// <summary>
    /// 선택된 타일의 상태 알림
    /// </summary>
    public class TileEventArgs : EventArgs
    {
        public uint nScreenID;
        public TileStatus Status = new TileStatus();
    }
}
