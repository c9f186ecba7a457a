namespace ZaldeNex{
public partial class ProfileViewForm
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
		this.profileTextBox = new System.Windows.Forms.TextBox();
		this.menuItem1 = new System.Windows.Forms.MenuItem();
		this.closeMenu = new System.Windows.Forms.MenuItem();
		this.SuspendLayout();
		// 
		// mainMenu1
		// 
		this.mainMenu1.MenuItems.Add(this.menuItem1);
		this.mainMenu1.MenuItems.Add(this.closeMenu);
		// 
		// profileTextBox
		// 
		this.profileTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
		this.profileTextBox.Location = new System.Drawing.Point(0, 0);
		this.profileTextBox.Multiline = true;
		this.profileTextBox.Name = "profileTextBox";
		this.profileTextBox.Size = new System.Drawing.Size(240, 268);
		this.profileTextBox.TabIndex = 0;
		// 
		// menuItem1
		// 
		this.menuItem1.Text = " ";
		// 
		// closeMenu
		// 
		this.closeMenu.Text = "닫기";
		this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
		// 
		// ProfileViewForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.ClientSize = new System.Drawing.Size(240, 268);
		this.Controls.Add(this.profileTextBox);
		this.Menu = this.mainMenu1;
		this.Name = "ProfileViewForm";
		this.Text = "ZaldeNex";
		this.Activated += new System.EventHandler(this.ProfileViewForm_Activated);
		this.Closing += new System.ComponentModel.CancelEventHandler(this.ProfileViewForm_Closing);
		this.ResumeLayout(false);
	}
	#endregion

	private System.Windows.Forms.TextBox profileTextBox;
	private System.Windows.Forms.MenuItem menuItem1;
	private System.Windows.Forms.MenuItem closeMenu;
}
}
