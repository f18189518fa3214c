using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;
using XScreenCtrl;

namespace CommonMultiMonitor
{
    /// <summary>
    /// 뷰어의 메뉴: 선택된 타일의 확대/축소
    /// </summary>
    public class MultiMonitorMenu : ToolStrip
    {
        public ToolStripButton ExpansionBt = new ToolStripButton("+");
        public ToolStripButton ReductionBt = new ToolStripButton("-");

        /// <summary>
        /// 확대/축소 한 번의 배율 변화
        /// </summary>
        const float ZOOM_STEP = 0.5f;

        FormMultipleMonitor m_Viewer;

        /// <summary>
        /// 버튼이 제어할 타일
        /// </summary>
        TileEventArgs m_TileArgs = new TileEventArgs();

        /// <summary>
        /// 객체 업데이트로 받은 객체 목록
        /// </summary>
        List<object> m_lstObject = new List<object>();

        public MultiMonitorMenu(FormMultipleMonitor viewer)
        {
            m_Viewer = viewer;
            Items.Add(ExpansionBt);
            Items.Add(ReductionBt);
            ExpansionBt.Click += (sender, args) => RequestZoom(ZOOM_STEP);
            ReductionBt.Click += (sender, args) => RequestZoom(-ZOOM_STEP);
            ActivateButtonControlState(false, m_TileArgs);
        }

        /// <summary>
        /// 버튼 활성화와 제어할 타일 설정
        /// </summary>
        public void ActivateButtonControlState(bool bActivate, TileEventArgs args)
        {
            ExpansionBt.Enabled = bActivate;
            ReductionBt.Enabled = bActivate;
            m_TileArgs = args;
        }

        /// <summary>
        /// 메뉴가 쓰는 응답: 객체 업데이트의 객체 목록을 보관한다.
        /// </summary>
        public int OnResponse(RequestObj ResObj)
        {
            if (ResObj.m_nCommand == REQ_TYPE.REQ_GET_OBJECT && ResObj.m_nSubCommand == SUB_REQ_TYPE.UPDATE_OBJECT)
            {
                m_lstObject = ResObj.m_lstData;
            }
            return (int)RES_CODE.SUCCESS;
        }

        /// <summary>
        /// 선택된 타일의 배율 변경을 뷰어의 요청으로 보낸다 (1배 미만으로는 줄이지 않음).
        /// </summary>
        private void RequestZoom(float fStep)
        {
            RequestObj reqObj = new RequestObj(REQ_TYPE.REQ_PTZ_SETZOOM, SUB_REQ_TYPE.NONE);
            reqObj.m_nScreenID = m_TileArgs.nScreenID;
            reqObj.m_nTileID = m_TileArgs.Status.m_nTileID;
            reqObj.m_lstData.Add(Math.Max(1.0f, m_TileArgs.Status.m_fDzRatio + fStep));
            m_Viewer.Request(ref reqObj);
        }
    }
}
