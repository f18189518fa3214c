using System.Collections.Generic;
using CommonLib;
using LogLib;

namespace CommonMessageForms
{
    /// <summary>
    /// 로그 코드 하나에 메시지 창 하나만 띄운다.
    /// </summary>
    public class SingletoneDialog
    {
        static readonly SingletoneDialog m_Instance = new SingletoneDialog();

        /// <summary>
        /// 로그 코드별로 떠 있는 창
        /// </summary>
        Dictionary<LogCode, OneBtnForm> m_dicDialog = new Dictionary<LogCode, OneBtnForm>();

        public static SingletoneDialog Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// 같은 코드의 창이 떠 있으면 새 창은 버리고 (form이 떠 있는 창을 가리킴) 떠 있는 창을 앞으로 가져온다.
        /// </summary>
        public void Show(ref OneBtnForm form, LogCode nLogCode)
        {
            LogManager.OutputDebugString((uint)SERVICE_TYPE.LIVE_VIEWER, this, "[DIALOG] " + nLogCode);
            OneBtnForm openForm;
            if (m_dicDialog.TryGetValue(nLogCode, out openForm) && !openForm.IsDisposed && openForm.Visible)
            {
                form.Dispose();
                form = openForm;
                openForm.Activate();
                return;
            }
            m_dicDialog[nLogCode] = form;
            form.Show();
        }
    }
}
