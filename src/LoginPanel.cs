/*
 * A login screen panel prefilled from MainForm's id1, id2 and pw. The getters return the trimmed
 * ID parts, the untrimmed password and the offline choice. UpdateProgress shows, fills and hides a
 * progress strip while login runs.
 */
using System;
using System.Windows.Forms;

namespace ZaldeNex
{
	/// <summary>
	/// 로그인 화면
	/// </summary>
	public class LoginPanel : System.Windows.Forms.Panel
	{
		#region 멤버필드
		private MainForm main;
		private System.Windows.Forms.Label idLabel;
		private System.Windows.Forms.TextBox idTextBox;
		private System.Windows.Forms.Label atLabel;
		private System.Windows.Forms.TextBox domainTextBox;
		private System.Windows.Forms.Label pwLabel;
		private System.Windows.Forms.TextBox pwTextBox;
		private System.Windows.Forms.CheckBox offlineCheckBox;
		private System.Windows.Forms.Panel progressPanel;
		private System.Windows.Forms.Label progressLabel;
		private System.Windows.Forms.ProgressBar progressBar;
		#endregion

		#region init
		public LoginPanel(MainForm main)
		{
			this.main = main;
			InitializeComponent();
			idTextBox.Text = main.id1;
			domainTextBox.Text = main.id2;
			pwTextBox.Text = main.pw;
		}

		private void InitializeComponent()
		{
			this.idLabel = new System.Windows.Forms.Label();
			this.idTextBox = new System.Windows.Forms.TextBox();
			this.atLabel = new System.Windows.Forms.Label();
			this.domainTextBox = new System.Windows.Forms.TextBox();
			this.pwLabel = new System.Windows.Forms.Label();
			this.pwTextBox = new System.Windows.Forms.TextBox();
			this.offlineCheckBox = new System.Windows.Forms.CheckBox();
			this.progressPanel = new System.Windows.Forms.Panel();
			this.progressLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.progressPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// idLabel
			// 
			this.idLabel.Location = new System.Drawing.Point(5, 12);
			this.idLabel.Size = new System.Drawing.Size(60, 20);
			this.idLabel.Text = "아이디";
			// 
			// idTextBox
			// 
			this.idTextBox.Location = new System.Drawing.Point(65, 10);
			this.idTextBox.Name = "idTextBox";
			this.idTextBox.Size = new System.Drawing.Size(75, 21);
			this.idTextBox.TabIndex = 0;
			// 
			// atLabel
			// 
			this.atLabel.Location = new System.Drawing.Point(141, 12);
			this.atLabel.Size = new System.Drawing.Size(14, 20);
			this.atLabel.Text = "@";
			// 
			// domainTextBox
			// 
			this.domainTextBox.Location = new System.Drawing.Point(155, 10);
			this.domainTextBox.Name = "domainTextBox";
			this.domainTextBox.Size = new System.Drawing.Size(75, 21);
			this.domainTextBox.TabIndex = 1;
			// 
			// pwLabel
			// 
			this.pwLabel.Location = new System.Drawing.Point(5, 42);
			this.pwLabel.Size = new System.Drawing.Size(60, 20);
			this.pwLabel.Text = "비밀번호";
			// 
			// pwTextBox
			// 
			this.pwTextBox.Location = new System.Drawing.Point(65, 40);
			this.pwTextBox.Name = "pwTextBox";
			this.pwTextBox.PasswordChar = '*';
			this.pwTextBox.Size = new System.Drawing.Size(165, 21);
			this.pwTextBox.TabIndex = 2;
			// 
			// offlineCheckBox
			// 
			this.offlineCheckBox.Location = new System.Drawing.Point(65, 68);
			this.offlineCheckBox.Name = "offlineCheckBox";
			this.offlineCheckBox.Size = new System.Drawing.Size(165, 21);
			this.offlineCheckBox.TabIndex = 3;
			this.offlineCheckBox.Text = "오프라인 표시로 로그인";
			// 
			// progressPanel
			// 
			this.progressPanel.Controls.Add(this.progressLabel);
			this.progressPanel.Controls.Add(this.progressBar);
			this.progressPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressPanel.Size = new System.Drawing.Size(234, 40);
			this.progressPanel.Visible = false;
			// 
			// progressLabel
			// 
			this.progressLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.progressLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.progressLabel.Size = new System.Drawing.Size(234, 16);
			this.progressLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// progressBar
			// 
			this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar.Size = new System.Drawing.Size(234, 16);
			// 
			// LoginPanel
			// 
			this.Controls.Add(this.progressPanel);
			this.Controls.Add(this.offlineCheckBox);
			this.Controls.Add(this.pwTextBox);
			this.Controls.Add(this.pwLabel);
			this.Controls.Add(this.domainTextBox);
			this.Controls.Add(this.atLabel);
			this.Controls.Add(this.idTextBox);
			this.Controls.Add(this.idLabel);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Name = "LoginPanel";
			this.progressPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region 입력값
		public string GetID1()
		{
			return idTextBox.Text.Trim();
		}

		public string GetID2()
		{
			return domainTextBox.Text.Trim();
		}

		public string GetID()
		{
			// "user" and "host" give "user@host"; two empty boxes give "@".
			return GetID1() + "@" + GetID2();
		}

		public string GetPW()
		{
			// Not trimmed, so spaces in the password are kept.
			return pwTextBox.Text;
		}

		public bool GetOfflineLogin()
		{
			return offlineCheckBox.Checked;
		}
		#endregion

		#region UpdateProgress
		public void UpdateProgress(string str, int value)
		{
			// 0 shows the strip and 100 hides it; other values leave visibility unchanged, and a
			// null str keeps the previous label.
			if (value == 0)
				progressPanel.Visible = true;
			else if (value == 100)
				progressPanel.Visible = false;
			if (str != null)
				progressLabel.Text = str;
			progressBar.Value = value;
			// Refresh repaints the bar and label at once rather than waiting for the next paint
			// message.
			progressBar.Refresh();
			progressLabel.Refresh();
		}
		#endregion
	}
}
