using CommonLib.Channels;

namespace CommonLib.IManager
{
    /// <summary>
    /// 매니저가 받는 것과 보내는 것
    /// </summary>
    public interface IBaseMan
    {
        int OnResponse(RequestObj ResObj);
        int OnEvent(EventObj EvtObj);
        int OnMedia(MediaObj MedObj);
        int Request(ref RequestObj ReqObj);
    }

    /// <summary>
    /// 매니저의 입구: 다른 매니저가 이것으로 응답/이벤트/미디어를 m_BaseMan에 넣고,
    /// m_BaseMan은 이것의 Request로 받아간 쪽(sink)에 요청을 보낸다.
    /// </summary>
    public class IManInput
    {
        public MAN_TYPE m_nManType;
        public MAN_TYPE m_nDestManType;
        public IBaseMan m_BaseMan;
        /// <summary>
        /// 이 입구를 받아간 sink (AcceptInput으로 연결됨)
        /// </summary>
        public IManInputSink m_InputSink;

        public virtual int OnResponse(RequestObj ResObj)
        {
            return m_BaseMan.OnResponse(ResObj);
        }
        public virtual int OnEvent(EventObj EvtObj)
        {
            return m_BaseMan.OnEvent(EvtObj);
        }
        public virtual int OnMedia(MediaObj MedObj)
        {
            return m_BaseMan.OnMedia(MedObj);
        }
        public int Request(ref RequestObj ReqObj)
        {
            if (m_InputSink == null)
            {
                return (int)RES_CODE.ERR_INTERNAL;
            }
            return m_InputSink.Request(ref ReqObj);
        }
    }

    /// <summary>
    /// 다른 매니저의 입구를 받아가는 쪽: 그 입구로 온 요청이 이것의 Request로 들어온다.
    /// </summary>
    public class IManInputSink
    {
        public MAN_TYPE m_nManType;
        public MAN_TYPE m_nDestManType;
        public IBaseMan m_BaseMan;
        /// <summary>
        /// 받아간 입구 (응답을 되돌려 보낼 곳)
        /// </summary>
        public IManInput m_Input;

        /// <summary>
        /// 입구와 이 sink를 서로 연결한다.
        /// </summary>
        public int AcceptInput(IManInput Input)
        {
            m_Input = Input;
            Input.m_InputSink = this;
            return (int)RES_CODE.SUCCESS;
        }
        public virtual int Request(ref RequestObj ReqObj)
        {
            return m_BaseMan.Request(ref ReqObj);
        }
    }
}
