namespace ZaldeNex{
public partial class MemoSendForm
{
	private System.ComponentModel.IContainer components = null;
	private System.Windows.Forms.MainMenu mainMenu1;

	/// <summary>
	/// 사용중인 모든 리소스를 정리합니다.
	/// </summary>
	/// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// 디자이너 지원에 필요한 메서드입니다. 
	/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
	/// </summary>
	private void InitializeComponent()
	{
		this.mainMenu1 = new System.Windows.Forms.MainMenu();
		this.sendMenu = new System.Windows.Forms.MenuItem();
		this.cancelMenu = new System.Windows.Forms.MenuItem();
		this.panel1 = new System.Windows.Forms.Panel();
		this.friendLabel = new System.Windows.Forms.Label();
		this.sendTextBox = new System.Windows.Forms.TextBox();
		this.panel1.SuspendLayout();
		this.SuspendLayout();
		// 
		// mainMenu1
		// 
		this.mainMenu1.MenuItems.Add(this.sendMenu);
		this.mainMenu1.MenuItems.Add(this.cancelMenu);
		// 
		// sendMenu
		// 
		this.sendMenu.Text = "보내기";
		this.sendMenu.Click += new System.EventHandler(this.sendMenu_Click);
		// 
		// cancelMenu
		// 
		this.cancelMenu.Text = "취소";
		this.cancelMenu.Click += new System.EventHandler(this.cancelMenu_Click);
		// 
		// panel1
		// 
		this.panel1.Controls.Add(this.sendTextBox);
		this.panel1.Controls.Add(this.friendLabel);
		this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panel1.Location = new System.Drawing.Point(0, 0);
		this.panel1.Name = "panel1";
		this.panel1.Size = new System.Drawing.Size(240, 268);
		// 
		// friendLabel
		// 
		this.friendLabel.Dock = System.Windows.Forms.DockStyle.Top;
		this.friendLabel.Location = new System.Drawing.Point(0, 0);
		this.friendLabel.Name = "friendLabel";
		this.friendLabel.Size = new System.Drawing.Size(240, 20);
		// 
		// sendTextBox
		// 
		this.sendTextBox.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.sendTextBox.Location = new System.Drawing.Point(0, 23);
		this.sendTextBox.Multiline = true;
		this.sendTextBox.Name = "sendTextBox";
		this.sendTextBox.Size = new System.Drawing.Size(240, 245);
		this.sendTextBox.TabIndex = 2;
		// 
		// MemoSendForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.ClientSize = new System.Drawing.Size(240, 268);
		this.Controls.Add(this.panel1);
		this.Menu = this.mainMenu1;
		this.Name = "MemoSendForm";
		this.Text = "MemoSendForm";
		this.Activated += new System.EventHandler(this.MemoSendForm_Activated);
		this.Closing += new System.ComponentModel.CancelEventHandler(this.MemoSendForm_Closing);
		this.panel1.ResumeLayout(false);
		this.ResumeLayout(false);

	}
	/// <summary>
	/// 수동으로 수정되어진 함수
	/// </summary>
	private void InitializeComponentManually()
	{
		this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
		inputPanel1.EnabledChanged += new System.EventHandler(inputPanel1_EnabledChanged);
		sendTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
	}
	#endregion

	private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
	private System.Windows.Forms.MenuItem sendMenu;
	private System.Windows.Forms.MenuItem cancelMenu;
	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.TextBox sendTextBox;
	private System.Windows.Forms.Label friendLabel;
}
}
