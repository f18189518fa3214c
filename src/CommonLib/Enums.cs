using System;

namespace CommonLib
{
    /// <summary>
    /// 매니저 종류
    /// </summary>
    public enum MAN_TYPE { UI_MAN, LIVE_VIEWER, MULTI_MONITOR }

    /// <summary>
    /// 서비스 상태
    /// </summary>
    public enum SERVICE_STATUS { SS_STOPPED, SS_STARTED, SS_PAUSE, SS_RESTART }

    /// <summary>
    /// 로그를 남기는 서비스 종류
    /// </summary>
    public enum SERVICE_TYPE { LIVE_VIEWER }

    /// <summary>
    /// 결과 코드
    /// </summary>
    public enum RES_CODE { SUCCESS = 0, ERR_INTERNAL, ERR_RECORDING_DEVICE_OVERTIME }

    /// <summary>
    /// 요청(과 그 응답)의 종류
    /// </summary>
    public enum REQ_TYPE
    {
        REQ_LOGIN, REQ_GET_OBJECT, REQ_GET_TOPOLOGY, REQ_GET_RECORD_TOPOLOGY,
        REQ_MEDIA_OPEN, REQ_PLAYBACK_OPEN, REQ_MEDIA_CLOSE, REQ_MEDIA_PROPERTY_CHANGE, REQ_TALK,
        REQ_PTZ_ACTION, REQ_PTZ_SETZOOM, REQ_MSG_CLOSED_INNERVIEW, EXT_REQ_IVP_GET_RULE,
        INF_STATUS, INF_RECORD_STATUS, INDIVIDUAL_MSG, BROADCAST_MSG, MULTI_MONITOR
    }

    /// <summary>
    /// 요청의 세부 종류 (NONE: 세부 종류 없음)
    /// </summary>
    public enum SUB_REQ_TYPE { NONE, UPDATE_OBJECT, QE_SEARCH_KEYWORD_TEMPLETE_LIST, MULTI_MONITOR_ARRANGE, MULTI_MONITOR_PATTERN }

    /// <summary>
    /// 이벤트 종류
    /// </summary>
    public enum EVENT_TYPE { LOGIN, DISCONNECT, UPDATE_OBJECT, SHOW_VIEWER, LCD_ALLOFF, MULTI_MONITOR, SEQUENCE }

    /// <summary>
    /// 이벤트의 세부 종류 (NONE: 세부 종류 없음)
    /// </summary>
    public enum SUB_EVENT_TYPE { NONE, CONFIG, UPDATE_USER, SEQ_STOP, MULTI_MONITOR_ARRANGE, MULTI_MONITOR_PATTERN, MULTI_MONITOR_CLOSE_ALL }

    /// <summary>
    /// 녹화 파일 형식
    /// </summary>
    public enum RECORD_FILE_TYPE { RECORD_DEFAULT, RECORD_AVI }

    /// <summary>
    /// 언어셋
    /// </summary>
    public enum LANGUAGE_TYPE { ENGLISH, KOREAN }

    /// <summary>
    /// 유저 권한 (플래그)
    /// </summary>
    [Flags]
    public enum USER_CAP { NONE = 0, LIVE = 1, PLAYBACK = 2, PTZ = 4 }
}
