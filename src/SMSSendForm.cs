/*
 * Composes and sends a short text message through an HTTP web service, keeping the user's
 * free-message quota in remainCount. The free-count button must succeed first: GetCookie logs in
 * with the current user's ticket, keeps the session cookies and reads the quota; sendMenu refuses
 * to send while remainCount is -1 or 0. SendSMS then submits the message with those cookies,
 * follows the returned link, and compares the server's count with the locally decremented one to
 * report how far the send got. While typing, the content is held to 80 bytes in the system default
 * encoding, and a preview wraps it at 16 bytes per line.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Net;

namespace ZaldeNex
{
    public class SMSSendForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
		private InputPanel inputPanel1;
		private System.Windows.Forms.Button freeCntButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox contentTextBox;
        private System.Windows.Forms.MenuItem sendMenu;
        private System.Windows.Forms.MenuItem closeMenu;
        private System.Windows.Forms.TextBox previewTextBox;
        private System.Windows.Forms.CheckBox previewCheckBox;
        private System.Windows.Forms.Label remainLabel;
        private System.Windows.Forms.Label byteLabel;
        private System.Windows.Forms.TextBox fromTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox toTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel progressPanel;
        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.ProgressBar progressBar;

		MainForm main;
		Friend friend;

        /// <summary>
        /// Built by GetCookie from the first two Set-Cookie values and sent as the Cookie header on
        /// every later request. remainCount only leaves -1 after this has been set, so sendMenu's
        /// guard ensures a send always carries it.
        /// </summary>
        private string cookieString;
        /// <summary>
        /// Holds the raw body of the first send response, shown to the user when SendSMS stops at
        /// phase 0.
        /// </summary>
        private string error;

		/// <summary>
		/// Setting Checked raises CheckStateChanged, so the preview is filled from the designer's
		/// sample text right away.
		/// </summary>
		public SMSSendForm(MainForm main)
		{
            this.main = main;

            InitializeComponent();
			InitializeComponentManually();

            previewCheckBox.Checked = true;
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.sendMenu = new System.Windows.Forms.MenuItem();
            this.closeMenu = new System.Windows.Forms.MenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.fromTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.toTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.byteLabel = new System.Windows.Forms.Label();
            this.previewCheckBox = new System.Windows.Forms.CheckBox();
            this.remainLabel = new System.Windows.Forms.Label();
            this.previewTextBox = new System.Windows.Forms.TextBox();
            this.contentTextBox = new System.Windows.Forms.TextBox();
            this.progressPanel = new System.Windows.Forms.Panel();
            this.progressLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.panel1.SuspendLayout();
            this.progressPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.sendMenu);
            this.mainMenu1.MenuItems.Add(this.closeMenu);
            // 
            // sendMenu
            // 
            this.sendMenu.Text = "보내기";
            this.sendMenu.Click += new System.EventHandler(this.sendMenu_Click);
            // 
            // closeMenu
            // 
            this.closeMenu.Text = "닫기";
            this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.progressPanel);
            this.panel1.Controls.Add(this.fromTextBox);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.toTextBox);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.byteLabel);
            this.panel1.Controls.Add(this.previewCheckBox);
            this.panel1.Controls.Add(this.remainLabel);
            this.panel1.Controls.Add(this.previewTextBox);
            this.panel1.Controls.Add(this.contentTextBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 268);
            // 
            // fromTextBox
            // 
            this.fromTextBox.Location = new System.Drawing.Point(152, 16);
            this.fromTextBox.Name = "fromTextBox";
            this.fromTextBox.Size = new System.Drawing.Size(80, 21);
            this.fromTextBox.TabIndex = 2;
            this.fromTextBox.Text = "textBox3";
            this.fromTextBox.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
            this.fromTextBox.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(122, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 17);
            this.label2.Text = "발신";
            // 
            // toTextBox
            // 
            this.toTextBox.Location = new System.Drawing.Point(36, 16);
            this.toTextBox.Name = "toTextBox";
            this.toTextBox.Size = new System.Drawing.Size(80, 21);
            this.toTextBox.TabIndex = 1;
            this.toTextBox.Text = "01012345678";
            this.toTextBox.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
            this.toTextBox.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 17);
            this.label1.Text = "수신";
            // 
            // byteLabel
            // 
            this.byteLabel.Location = new System.Drawing.Point(148, 110);
            this.byteLabel.Name = "byteLabel";
            this.byteLabel.Size = new System.Drawing.Size(74, 15);
            this.byteLabel.Text = "( 0 / 80 )";
            this.byteLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // previewCheckBox
            // 
            this.previewCheckBox.Location = new System.Drawing.Point(148, 131);
            this.previewCheckBox.Name = "previewCheckBox";
            this.previewCheckBox.Size = new System.Drawing.Size(86, 21);
            this.previewCheckBox.TabIndex = 3;
            this.previewCheckBox.Text = "미리보기";
            this.previewCheckBox.CheckStateChanged += new System.EventHandler(this.previewCheckBox_CheckStateChanged);
            // 
            // remainLabel
            // 
            this.remainLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.remainLabel.Location = new System.Drawing.Point(148, 225);
            this.remainLabel.Name = "remainLabel";
            this.remainLabel.Size = new System.Drawing.Size(79, 19);
            this.remainLabel.Text = "50건";
            this.remainLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // previewTextBox
            // 
            this.previewTextBox.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.previewTextBox.Location = new System.Drawing.Point(13, 131);
            this.previewTextBox.Multiline = true;
            this.previewTextBox.Name = "previewTextBox";
            this.previewTextBox.ReadOnly = true;
            this.previewTextBox.Size = new System.Drawing.Size(120, 115);
            this.previewTextBox.TabIndex = 6;
            this.previewTextBox.Text = "가나다라마바사아자차카파하1234567890ABCDEFGHIJKLMNOPQRSTUVWXTZ!@#$%^&*()12345678";
            // 
            // contentTextBox
            // 
            this.contentTextBox.Location = new System.Drawing.Point(13, 55);
            this.contentTextBox.MaxLength = 80;
            this.contentTextBox.Multiline = true;
            this.contentTextBox.Name = "contentTextBox";
            this.contentTextBox.Size = new System.Drawing.Size(219, 50);
            this.contentTextBox.TabIndex = 0;
            this.contentTextBox.Text = "가나다라마바사아자차카파하1234567890ABCDEFGHIJKLMNOPQRSTUVWXTZ!@#$%^&*()12345678";
            this.contentTextBox.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
            this.contentTextBox.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
            this.contentTextBox.TextChanged += new System.EventHandler(this.contentTextBox_TextChanged);
            // 
            // progressPanel
            // 
            this.progressPanel.Controls.Add(this.progressLabel);
            this.progressPanel.Controls.Add(this.progressBar);
            this.progressPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressPanel.Location = new System.Drawing.Point(0, 233);
            this.progressPanel.Name = "progressPanel";
            this.progressPanel.Size = new System.Drawing.Size(240, 35);
            this.progressPanel.Visible = false;
            // 
            // progressLabel
            // 
            this.progressLabel.BackColor = System.Drawing.Color.Transparent;
            this.progressLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.progressLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.progressLabel.Location = new System.Drawing.Point(0, 0);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(240, 16);
            this.progressLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 19);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(240, 16);
            // 
            // SMSSendForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.panel1);
            this.Menu = this.mainMenu1;
            this.Name = "SMSSendForm";
            this.Text = "ZaldeNex";
            this.Activated += new System.EventHandler(this.SMSSendForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SMSSendForm_Closing);
            this.panel1.ResumeLayout(false);
            this.progressPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		/// <summary>
		/// Adds the free-count button and input panel in code, after the designer layout, and wires
		/// the panel tap that hides the keyboard.
		/// </summary>
		private void InitializeComponentManually()
		{
            this.freeCntButton = new System.Windows.Forms.Button();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            // 
            // freeCntButton
            // 
            this.panel1.Controls.Add(this.freeCntButton);
            this.freeCntButton.Location = new System.Drawing.Point(152, 187);
            this.freeCntButton.Name = "freeCntButton";
            this.freeCntButton.Size = new System.Drawing.Size(75, 26);
            this.freeCntButton.TabIndex = 8;
            this.freeCntButton.Text = "무료문자";
            this.freeCntButton.Click += new System.EventHandler(this.freeCntButton_Click);
            this.panel1.MouseDown += new MouseEventHandler(panel1_MouseDown);
		}

        #endregion

        /// <summary>
        /// -1 means the quota has not been checked yet; GetCookie sets it to the server's count or
        /// 0, and each send attempt that reaches phase 1 takes one off it.
        /// </summary>
        private int remainCount = -1;

		/// <summary>
		/// A null friend leaves the recipient empty; the sender number always comes from the
		/// logged-in user, and the content and preview are cleared for a new message.
		/// </summary>
		public void SetFriend(Friend friend)
		{
			this.friend = friend;

			if (friend == null)
				toTextBox.Text = "";
			else
				toTextBox.Text = friend.phone;

			fromTextBox.Text = User.LoginUser.phone;

			contentTextBox.Text = "";
			previewTextBox.Text = "";

            if (remainCount == -1)
                remainLabel.Text = "미확인";
            else
                remainLabel.Text = remainCount + " 건";
		}

        /// <summary>
        /// Every byte is percent-escaped, ASCII included, so "A" becomes "%41". Encoding.Default is
        /// the device's code page, so a character that needs two bytes yields two escapes.
        /// </summary>
        public string URLEncodeString(String msg)
        {
            Encoder encoder = Encoding.Default.GetEncoder();

            string ret = "";
            char[] charArray = msg.ToCharArray();
            int count = encoder.GetByteCount(charArray, 0, charArray.Length, false);
            byte[] byteArray = new byte[count];
            encoder.GetBytes(charArray, 0, charArray.Length, byteArray, 0, true);

            foreach (byte b in byteArray)
            {

                ret += "%";
                ret += b.ToString("X2");
            }
            return ret;
        }
    
		/// <summary>
		/// Returns the phase reached: 0 when no follow-up link was found or an exception came
		/// first, 1 when the message was submitted but not confirmed, 2 when the server's remaining
		/// count equals the local count after it was decremented.
		/// </summary>
		private int SendSMS(string to, string from, string msg)
		{
            string url = "";
            HttpWebRequest req = null;
            HttpWebResponse resp = null;
            Stream stream = null;
            MemoryStream memoryStream = null;
            byte[] buf = new byte[4096];
            WebHeaderCollection headers;
            int ret = 0;
            int len = 0;
            StringBuilder builder = null;

            int sendPhase = 0;

            try
            {
                sendPhase = 0;

                builder = new StringBuilder();
                // Only the message is escaped; the recipient and sender numbers are appended as
                // typed, and the current quota goes in as freeAmount.
                builder.Append("http://sms.nate.com/servlets/NateonSparrow?");
                builder.Append("receivenum=" + to);
                builder.Append("&receivename=%20");
                builder.Append("&v_message=" + URLEncodeString(msg));
                builder.Append("&sendnum=" + from);
                builder.Append("&rsvdate=000000000000&display=MMS");
                builder.Append("&freeAmount=" + remainCount);
                builder.Append("&notFree=false");

                url = builder.ToString();

                builder = new StringBuilder();
                builder.Append("mgs=&isFirst=first");

                byte[] reqData = Encoding.UTF8.GetBytes(builder.ToString());
                
                req = (HttpWebRequest)HttpWebRequest.Create(url);
                req.Method = "POST";
                req.Accept = "*/*";
                req.Referer = "http://sms.nate.com/nateon2007/sms.jsp";
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = reqData.Length;
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; InfoPath.2; .NET CLR 2.0.50727)";
                headers = req.Headers;
                headers.Add("Accept-Language: ko,en;q=0.5");
                headers.Add("Accept-Encoding: gzip, deflate");
                req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                headers.Add("Cache-Control: no-cache");
                // The cookies from GetCookie make this request part of the logged-in session.
                headers.Add("Cookie: " + cookieString);

                Stream postData = req.GetRequestStream();
                postData.Write(reqData, 0, reqData.Length);
                postData.Close();

                resp = (HttpWebResponse)req.GetResponse();
                stream = resp.GetResponseStream();

                ret = 0;
                len = 0;
                memoryStream = new MemoryStream();

                while ((ret = stream.Read(buf, 0, buf.Length)) != 0)
                {
                    memoryStream.Write(buf, 0, ret);
                    len += ret;
                }

                buf = memoryStream.ToArray();

                string dataStr = Encoding.UTF8.GetString(buf, 0, buf.Length);
                // The body is stored before it is parsed so that a phase 0 failure can show
                // exactly what the server returned.
                error = dataStr;

                string processId = null;

                // The text between the first two single quotes after "window.open(" is taken as a
                // path on the same host, and the second request is sent to it.
                int processIndex = dataStr.IndexOf("window.open(");
                if (processIndex == -1)
                    return sendPhase;

                int idIndex = dataStr.IndexOf("'", processIndex);
                int eidIndex = dataStr.IndexOf("'", idIndex + 1);
                processId = dataStr.Substring(idIndex + 1, eidIndex - idIndex - 1);

                memoryStream.Close();
                resp.Close();

                // Reaching this point means the server accepted the submission, so the result is
                // at least 1 from here on, even if the check below fails.
                sendPhase++;

                remainCount--;  // 전송을 시도했으므로, 항상 1을 무조건 차감한다.

                // processId is appended directly after the host, so it is expected to begin with
                // "/".
                url = "http://sms.nate.com" + processId;
                req = (HttpWebRequest)HttpWebRequest.Create(url);
                req.Method = "GET";
                req.Accept = "*/*";
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; InfoPath.2; .NET CLR 2.0.50727)";
                headers = req.Headers;
                headers.Add("Accept-Language: ko,en;q=0.5");
                headers.Add("Accept-Encoding: gzip, deflate");
                req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                headers.Add("Cookie: " + cookieString);
                
                resp = (HttpWebResponse)req.GetResponse();
                stream = resp.GetResponseStream();

                ret = 0;
                len = 0;
                memoryStream = new MemoryStream();

                while ((ret = stream.Read(buf, 0, buf.Length)) != 0)
                {
                    memoryStream.Write(buf, 0, ret);
                    len += ret;
                }

                buf = memoryStream.ToArray();
                dataStr = Encoding.UTF8.GetString(buf, 0, buf.Length);

                int tempRemainCount = 0;

                // The server's remaining count is read as the text between the span's closing ">"
                // and the next "<", so `<span class="PopOrn" ...>7<` gives 7. Text that is not a
                // number makes int.Parse throw, and the catch returns 1.
                idIndex = dataStr.IndexOf("<span class=\"PopOrn\"");
                if(idIndex == -1)
                    return sendPhase;

                eidIndex = dataStr.IndexOf(">", idIndex);
                int eidIndex2 = dataStr.IndexOf("<", eidIndex + 1);

                string temp = dataStr.Substring(eidIndex + 1, eidIndex2 - eidIndex - 1);

                tempRemainCount = int.Parse(temp);
                
                // If the count was 8 before sending, it is now 7 locally; a page showing 7
                // confirms the send and gives phase 2, and any other value leaves it at 1.
                if (remainCount == tempRemainCount)
                    sendPhase++;
                else
                    return sendPhase;                

                return sendPhase;
			}
  			catch(Exception ex)
			{
                MessageBox.Show(ex.Message);
                return sendPhase;
			}
			finally
			{
				if(resp != null)
					resp.Close();
				if(stream != null)
					stream.Close();
				if(memoryStream != null)
					memoryStream.Close();
                if (resp != null)
                    resp.Close();
		    }
		}
        /// <summary>
        /// Makes two requests: a GET with the login ticket that yields the session cookies, then a
        /// POST to the send page that reports the free quota. Returns true only when both finish;
        /// remainCount is changed only on that path.
        /// </summary>
        private bool GetCookie()
        {
            string url = "";
            HttpWebRequest req = null;
            HttpWebResponse resp = null;
            Stream stream = null;
            MemoryStream memoryStream = null;
            byte[] buf = new byte[4096];
            WebHeaderCollection headers, headers2;
            int ret = 0;
            int len = 0;
            StringBuilder builder = null;

            try
            {
                url = "http://sms.nate.com/nateon30/nateonsms.jsp" +
                  "?TICKET=" + User.LoginUser.ticket +
                  "&ID=" + User.LoginUser.id +
                  "&mobile=" + "";
                
                req = (HttpWebRequest)HttpWebRequest.Create(url);

                req.Method = "GET";
                req.Accept = "*/*";
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; InfoPath.2; .NET CLR 2.0.50727)";
                headers = req.Headers;
                headers.Add("Accept-Language: ko,en;q=0.5");
                headers.Add("Accept-Encoding: gzip, deflate");
                req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                resp = (HttpWebResponse)req.GetResponse();                

                headers2 = resp.Headers;

                // Without any Set-Cookie header the method returns false and leaves cookieString
                // and remainCount as they were.
                string[] setStr = headers2.GetValues("Set-Cookie");

                if (setStr == null)
                    return false;

                builder = new StringBuilder();
                // Keeps each cookie's name=value up to and including its first ';', so "A=1;
                // path=/" and "B=2; path=/" become "A=1;  B=2;". Fewer than two values makes the
                // index throw, and the catch returns false.
                builder.Append(setStr[0].Substring(0, setStr[0].IndexOf(';') + 1));
                builder.Append("  ");
                builder.Append(setStr[1].Substring(0, setStr[1].IndexOf(';') + 1));

                cookieString = builder.ToString();

                stream = resp.GetResponseStream();

                ret = 0;
                len = 0;
                memoryStream = new MemoryStream();

                while ((ret = stream.Read(buf, 0, buf.Length)) != 0)
                {
                    memoryStream.Write(buf, 0, ret);
                    len += ret;
                }

                buf = memoryStream.ToArray();

                string dataStr = Encoding.UTF8.GetString(buf, 0, buf.Length);                

                memoryStream.Close();
                resp.Close();

                url = "http://sms.nate.com/nateon2007/sms.jsp";

                builder = new StringBuilder();
                builder.Append("mobile=");                
                builder.Append("&ticket=" + User.LoginUser.ticket);

                byte[] reqData = Encoding.UTF8.GetBytes(builder.ToString());

                req = (HttpWebRequest)HttpWebRequest.Create(url);
                req.Method = "POST";
                req.Accept = "*/*";
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; InfoPath.2; .NET CLR 2.0.50727)";
                req.Referer = "http://sms.nate.com/nateon2007/index.jsp";
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = reqData.Length;
                headers = req.Headers;
                headers.Add("Accept-Language: ko,en;q=0.5");
                headers.Add("Accept-Encoding: gzip, deflate");
                req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                headers.Add("Cache-Control: no-cache");
                headers.Add("Cookie: " + cookieString);

                Stream postData = req.GetRequestStream();
                postData.Write(reqData, 0, reqData.Length);
                postData.Close();
                
                resp = (HttpWebResponse)req.GetResponse();
                stream = resp.GetResponseStream();

                ret = 0;
                len = 0;
                memoryStream = new MemoryStream();

                while ((ret = stream.Read(buf, 0, buf.Length)) != 0)
                {
                    memoryStream.Write(buf, 0, ret);
                    len += ret;
                }

                buf = memoryStream.ToArray();

                dataStr = Encoding.UTF8.GetString(buf, 0, buf.Length);

                // Reads the text between the first two double quotes after "var freeAmount", so
                // `var freeAmount = "12"` gives 12. If the marker is missing, the quota is set to
                // 0, which sendMenu treats as having no free messages.
                int idIndex = dataStr.IndexOf("var freeAmount");
                if (idIndex == -1)
                {
                    remainCount = 0;
                }
                else
                {
                    int eidIndex = dataStr.IndexOf("\"", idIndex);
                    int eidIndex2 = dataStr.IndexOf("\"", eidIndex + 1);

                    string temp = dataStr.Substring(eidIndex + 1, eidIndex2 - eidIndex - 1);
                    remainCount = int.Parse(temp);
                }
                
                memoryStream.Close();
                resp.Close();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            finally
            {
                if (resp != null)
                    resp.Close();
                if (stream != null)
                    stream.Close();
                if (memoryStream != null)
                    memoryStream.Close();
                if (resp != null)
                    resp.Close();
            }
        }

		#region Preview
		/// <summary>
		/// Rebuilds the preview with a forced line break whenever the next character would take the
		/// current line past 16 bytes. If each character counts as 2 bytes, eight fit on a line and
		/// the ninth starts a new one. Existing CR or LF characters are copied and reset the count.
		/// </summary>
		private void Preview()
		{
            string str = contentTextBox.Text.Trim();
            if (str == "")
            {
                previewTextBox.Text = "";
                return;
            }

			StringBuilder sb = new StringBuilder();

			int byteCount = 0;

			for(int i=0; i<str.Length; i++)
			{
                char ch = str[i];
                int curByteCount = Encoding.Default.GetByteCount(new char[] { ch });

                if (ch == '\r' || ch == '\n')
                {
                    sb.Append(ch);
                    byteCount = 0;
                }
                else
                {
                    if (curByteCount + byteCount > 16)
                    {
                        sb.Append("\r\n");
                        byteCount = 0;
                    }
                    sb.Append(ch);
                    byteCount += curByteCount;
                }
			}

			previewTextBox.Text = sb.ToString();
		}
		#endregion

		/// <summary>
		/// Trims the text and counts its bytes in the default encoding. Past 80 bytes, the box is
		/// set to the longest prefix that fits and the handler returns; setting Text raises
		/// TextChanged again, and that second pass updates the byte label and preview.
		/// </summary>
		private void contentTextBox_TextChanged(object sender, System.EventArgs e)
        {
            string str = contentTextBox.Text.Trim();

            byte[] byteStr = Encoding.Default.GetBytes(str);

            if (byteStr.Length > 80)
            {
                char[] chArr = str.ToCharArray();

                // Searches down from the full length. With 41 two-byte characters (82 bytes), i =
                // 40 is the first prefix that reaches 80 and is kept.
                for (int i = chArr.Length; i > 0; i--)
                {
                    int len = Encoding.Default.GetByteCount(chArr, 0, i);
                    if (len <= 80)
                    {
                        contentTextBox.Text = new string(chArr, 0, i);
                        return;
                    }
                }
            }

            byteLabel.Text = "( " + byteStr.Length + " / 80 )";

			if(previewCheckBox.Checked)
				Preview();
		}

		/// <summary>
		/// The checks run in order: the quota must be known and non-zero, the recipient must be at
		/// least 10 characters after trimming, and the content must not be empty.
		/// </summary>
		private void sendMenu_Click(object sender, System.EventArgs e)
		{		
            if (remainCount == -1)
            {
                MessageBox.Show("먼저 무료문자를 확인하세요.");
                return;
            }
            if (remainCount == 0)
            {
                MessageBox.Show("무료문자가 없습니다.");
                return;
            }

			string to = toTextBox.Text.Trim();
            if (to.Length < 10)
            {
                MessageBox.Show("수신번호가 잘못되었습니다.");
                return;
            }

            string from = fromTextBox.Text.Trim();

			string content = contentTextBox.Text.Trim();

            if (content == "")
            {
                MessageBox.Show("내용이 없습니다.");
                return;
            }

            // Text over 80 bytes is cut to its first 80 bytes and decoded again before sending.
            byte[] byteArr = Encoding.Default.GetBytes(content);
            if (byteArr.Length > 80)
                content = Encoding.Default.GetString(byteArr, 0, 80);

			// SendSMS blocks the UI thread, so the bar is pushed to 99 beforehand and stays there
			// until the call returns.
			UpdateProgress("데이터 전송중", 0);

			UpdateProgress("데이터 전송중", 99);

            int ret = SendSMS(to, from, content);

			UpdateProgress("데이터 전송중", 100);

            string msg = "";
            // Each case matches a phase from SendSMS; only phase 0 adds the server response stored
            // in error.
            switch (ret)
            {
                case 0:
                    msg = "SMS를 전송에 실패하였습니다.\r\n" + error;
                    break;
                case 1:
                    msg = "SMS를 전송을 하였으나, 확인은 하지 못하였습니다.";
                    break;
                case 2:
                    msg = "SMS를 전송하였습니다.";
                    break;
            }

            // The label is refreshed whatever the result, because SendSMS has already decremented
            // remainCount once it reached phase 1.
            remainLabel.Text = remainCount + " 건";
            MessageBox.Show(msg);
        }

		private void closeMenu_Click(object sender, System.EventArgs e)
		{
            this.Close();
		}

        /// <summary>
        /// The main form is hidden each time this form is activated and shown again in Closing, so
        /// only one of the two is visible at a time.
        /// </summary>
        private void SMSSendForm_Activated(object sender, System.EventArgs e)
        {
            contentTextBox.Focus();

            main.Hide();
        }

        private void SMSSendForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            main.Show();
        }

		/// <summary>
		/// A zero quota shows a message but leaves the label as it was; a positive count is shown
		/// in the label, and a failure shows an error message.
		/// </summary>
		private void freeCntButton_Click(object sender, System.EventArgs e)
		{
			UpdateProgress("데이터 전송중", 0);

			UpdateProgress("데이터 전송중", 99);

            if (GetCookie())
            {
                if (remainCount == 0)
                    MessageBox.Show("무료 문자가 없습니다.");
                else
			        remainLabel.Text = remainCount + " 건";
            }
            else
                MessageBox.Show("정보를 얻는 데 실패했습니다.");

			// Passing null keeps the label text, and 100 hides the progress panel.
			UpdateProgress(null, 100);
		}

		/// <summary>
		/// The keyboard is shown while any text box has focus; exceptions from the input panel are
		/// ignored.
		/// </summary>
		private void TextBox_GotFocus(object sender, EventArgs e)
		{
			try
			{
				this.inputPanel1.Enabled = true;
			}
			catch
			{}
		}

		private void TextBox_LostFocus(object sender, EventArgs e)
		{
			try
			{
				this.inputPanel1.Enabled = false;
			}
			catch
			{}
		}

		private void previewCheckBox_CheckStateChanged(object sender, EventArgs e)
		{
			if(previewCheckBox.Checked)
				Preview();
		}

        #region UpdateProgress
        /// <summary>
        /// A value of 0 shows the panel, 100 hides it, and -1 leaves the bar as it is; a null
        /// string keeps the label. The explicit Refresh calls repaint the controls because the
        /// callers block the UI thread right after.
        /// </summary>
        public void UpdateProgress(string str, int value)
        {
            if (value == 0)
            {
                progressPanel.Visible = true;
            }
            else
                if (value == 100)
                {
                    progressPanel.Visible = false;
                }
            if (str != null)
            {
                progressLabel.Text = str;
            }
            if (value != -1)
            {
                progressBar.Value = value;
            }

            progressBar.Refresh();
            progressLabel.Refresh();
        }
        #endregion

        /// <summary>
        /// Tapping an empty part of the panel hides the keyboard even when no text box lost focus.
        /// </summary>
        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                this.inputPanel1.Enabled = false;
            }
            catch
            { }
        }
	}
}
