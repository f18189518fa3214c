/*
 * A fixed-size message dialog with an optional error icon, a message label and an OK button that
 * closes it. It opens centred on the primary screen unless a screen is passed in. In that case the
 * ParentScreeen setter switches to manual placement and centres it on that screen's working area.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonMessageForms
{
    /// <summary>
    /// 메시지 창의 그림
    /// </summary>
    public enum MSG_IMAGE_TYPE { TYPE_ERR }

    /// <summary>
    /// 버튼 하나(확인)의 메시지 창
    /// </summary>
    public class OneBtnForm : Form
    {
        PictureBox m_picImage = new PictureBox { Location = new Point(16, 16), Size = new Size(32, 32) };
        Label m_lblMessage = new Label { Location = new Point(64, 16), Size = new Size(280, 72) };
        Button m_btnOK = new Button { Text = "OK", Location = new Point(142, 100), Size = new Size(76, 26) };
        Screen m_ParentScreen;

        public OneBtnForm(string strCaption, MSG_IMAGE_TYPE nImageType)
        {
            Text = strCaption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 140);
            if (nImageType == MSG_IMAGE_TYPE.TYPE_ERR)
            {
                m_picImage.Image = SystemIcons.Error.ToBitmap();
            }
            m_btnOK.Click += (sender, args) => Close();
            // AcceptButton lets Enter close the dialog.
            AcceptButton = m_btnOK;
            Controls.Add(m_picImage);
            Controls.Add(m_lblMessage);
            Controls.Add(m_btnOK);
        }
        public OneBtnForm(string strCaption, MSG_IMAGE_TYPE nImageType, Screen parentScreen) : this(strCaption, nImageType)
        {
            // This runs after the chained constructor has set ClientSize, so the Width and Height
            // used for centring are final.
            ParentScreeen = parentScreen;
        }

        public string MessageText
        {
            get { return m_lblMessage.Text; }
            set { m_lblMessage.Text = value; }
        }

        /// <summary>
        /// 이 화면의 가운데에 띄운다.
        /// </summary>
        public Screen ParentScreeen
        {
            get { return m_ParentScreen; }
            set
            {
                m_ParentScreen = value;
                Rectangle rcArea = value.WorkingArea;
                StartPosition = FormStartPosition.Manual;
                // Integer centring inside the working area: an area at X 1920 and 1920 wide with a
                // 376-wide form gives X = 1920 + 772 = 2692. The value must not be null, because
                // WorkingArea is read from it.
                Location = new Point(rcArea.X + (rcArea.Width - Width) / 2, rcArea.Y + (rcArea.Height - Height) / 2);
            }
        }
    }
}
