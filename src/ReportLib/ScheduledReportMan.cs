namespace ReportLib
{
    /// <summary>
    /// 스케줄된 레포트 매니저 (다중 모니터 매니저는 생성만 한다)
    /// </summary>
    public class ScheduledReportMan
    {
    }
}
