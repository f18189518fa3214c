using System.Collections.Generic;

namespace CommonLib.Channels
{
    /// <summary>
    /// 매니저 사이의 요청과 그 응답
    /// </summary>
    public class RequestObj
    {
        public REQ_TYPE m_nCommand;
        public SUB_REQ_TYPE m_nSubCommand;
        public uint m_nScreenID;
        /// <summary>
        /// 요청이 가리키는 타일
        /// </summary>
        public uint m_nTileID;
        public RES_CODE m_nResCode;
        public List<object> m_lstData = new List<object>();
        /// <summary>
        /// 요청이 거쳐간 매니저들 (응답이 되돌아갈 길), 마지막에 거친 매니저가 맨 위
        /// </summary>
        public Stack<MAN_TYPE> m_stkRequestor = new Stack<MAN_TYPE>();

        public RequestObj()
        {
        }
        public RequestObj(REQ_TYPE nCommand, SUB_REQ_TYPE nSubCommand)
        {
            m_nCommand = nCommand;
            m_nSubCommand = nSubCommand;
        }
        public void PushRequestor(MAN_TYPE nManType)
        {
            m_stkRequestor.Push(nManType);
        }
    }

    /// <summary>
    /// 매니저에 전달되는 이벤트
    /// </summary>
    public class EventObj
    {
        public EVENT_TYPE m_nCommand;
        public SUB_EVENT_TYPE m_nSubCommand;
        public RES_CODE m_nResCode;
        public int m_nParam;
        public int m_nParam2;
        public List<object> m_lstData = new List<object>();
    }

    /// <summary>
    /// 미디어 데이타 (OnMedia로 그대로 전달만 된다)
    /// </summary>
    public class MediaObj
    {
    }

    /// <summary>
    /// 요청을 보내는 함수 (MultiMonitorMan.Request 등)
    /// </summary>
    public delegate int delegateRequest(ref RequestObj ReqObj);
}
