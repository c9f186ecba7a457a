/*
 * An options dialog for five MainForm settings. The constructor fills both combo boxes, and every
 * time the form becomes visible the controls are reloaded from main. Apply writes all five values
 * back and sets DialogResult to OK; cancel sets Cancel and writes nothing, so edits are dropped.
 */
using System;
using System.Windows.Forms;

namespace ZaldeNex
{
	/// <summary>
	/// 설정 폼
	/// </summary>
	public class OptionForm : System.Windows.Forms.Form
	{
		#region 멤버필드
		private MainForm main; // 메인폼
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem applyMenu;
		private System.Windows.Forms.MenuItem cancelMenu;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.ComboBox nameComboBox;
		private System.Windows.Forms.Label groupLabel;
		private System.Windows.Forms.ComboBox groupComboBox;
		private System.Windows.Forms.CheckBox soundCheckBox;
		private System.Windows.Forms.CheckBox connectCheckBox;
		private System.Windows.Forms.TextBox urlTextBox;
		#endregion

		#region init
		public OptionForm(MainForm main)
		{
			this.main = main;
			InitializeComponent();
			// Indexes follow Friend.GetShowName and MakeFriendTree's grouping modes.
			this.nameComboBox.Items.Add("이름");
			this.nameComboBox.Items.Add("대화명");
			this.nameComboBox.Items.Add("이름+ID");
			this.nameComboBox.Items.Add("이름+대화명");
			this.groupComboBox.Items.Add("그룹 (온라인/전체)");
			this.groupComboBox.Items.Add("그룹 (온라인만)");
			this.groupComboBox.Items.Add("온라인/휴대폰/오프라인");
		}

		/// <summary>
		/// Each showing refills the controls from MainForm, so a cancelled edit is not kept.
		/// </summary>
		private void OptionForm_VisibleChanged(object sender, System.EventArgs e)
		{
			if (!this.Visible)
				return;
			// SelectedIndex must be within the items added in the constructor, 0 to 3 here and 0
			// to 2 below; other values throw ArgumentOutOfRangeException.
			this.nameComboBox.SelectedIndex = main.howToFriendNameShow;
			this.groupComboBox.SelectedIndex = main.howToGrouping;
			this.soundCheckBox.Checked = main.soundPlay;
			this.connectCheckBox.Checked = main.useDefaultConnect;
			this.urlTextBox.Text = main.defaultURL;
		}

		private void applyMenu_Click(object sender, System.EventArgs e)
		{
			main.howToFriendNameShow = this.nameComboBox.SelectedIndex;
			main.howToGrouping = this.groupComboBox.SelectedIndex;
			main.soundPlay = this.soundCheckBox.Checked;
			main.useDefaultConnect = this.connectCheckBox.Checked;
			// The URL is stored trimmed, so stray spaces never reach main.defaultURL.
			main.defaultURL = this.urlTextBox.Text.Trim();
			// Setting DialogResult closes a form shown with ShowDialog and returns OK to the
			// caller.
			this.DialogResult = DialogResult.OK;
		}

		private void cancelMenu_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region 폼 디자이너
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.applyMenu = new System.Windows.Forms.MenuItem();
			this.cancelMenu = new System.Windows.Forms.MenuItem();
			this.nameLabel = new System.Windows.Forms.Label();
			this.nameComboBox = new System.Windows.Forms.ComboBox();
			this.groupLabel = new System.Windows.Forms.Label();
			this.groupComboBox = new System.Windows.Forms.ComboBox();
			this.soundCheckBox = new System.Windows.Forms.CheckBox();
			this.connectCheckBox = new System.Windows.Forms.CheckBox();
			this.urlTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.applyMenu);
			this.mainMenu1.MenuItems.Add(this.cancelMenu);
			// 
			// applyMenu
			// 
			this.applyMenu.Text = "적용";
			this.applyMenu.Click += new System.EventHandler(this.applyMenu_Click);
			// 
			// cancelMenu
			// 
			this.cancelMenu.Text = "취소";
			this.cancelMenu.Click += new System.EventHandler(this.cancelMenu_Click);
			// 
			// nameLabel
			// 
			this.nameLabel.Location = new System.Drawing.Point(15, 12);
			this.nameLabel.Size = new System.Drawing.Size(200, 16);
			this.nameLabel.Text = "친구 이름 표시";
			// 
			// nameComboBox
			// 
			this.nameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.nameComboBox.Location = new System.Drawing.Point(34, 32);
			this.nameComboBox.Name = "nameComboBox";
			this.nameComboBox.Size = new System.Drawing.Size(185, 22);
			this.nameComboBox.TabIndex = 0;
			// 
			// groupLabel
			// 
			this.groupLabel.Location = new System.Drawing.Point(15, 62);
			this.groupLabel.Size = new System.Drawing.Size(200, 16);
			this.groupLabel.Text = "친구 목록 보기";
			// 
			// groupComboBox
			// 
			this.groupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.groupComboBox.Location = new System.Drawing.Point(34, 82);
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.Size = new System.Drawing.Size(185, 22);
			this.groupComboBox.TabIndex = 1;
			// 
			// soundCheckBox
			// 
			this.soundCheckBox.Location = new System.Drawing.Point(15, 115);
			this.soundCheckBox.Name = "soundCheckBox";
			this.soundCheckBox.Size = new System.Drawing.Size(200, 21);
			this.soundCheckBox.TabIndex = 2;
			this.soundCheckBox.Text = "소리 재생";
			// 
			// connectCheckBox
			// 
			this.connectCheckBox.Location = new System.Drawing.Point(15, 145);
			this.connectCheckBox.Name = "connectCheckBox";
			this.connectCheckBox.Size = new System.Drawing.Size(200, 21);
			this.connectCheckBox.TabIndex = 3;
			this.connectCheckBox.Text = "로그인 전 먼저 접속";
			// 
			// urlTextBox
			// 
			this.urlTextBox.Location = new System.Drawing.Point(34, 170);
			this.urlTextBox.Name = "urlTextBox";
			this.urlTextBox.Size = new System.Drawing.Size(185, 21);
			this.urlTextBox.TabIndex = 4;
			// 
			// OptionForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.urlTextBox);
			this.Controls.Add(this.connectCheckBox);
			this.Controls.Add(this.soundCheckBox);
			this.Controls.Add(this.groupComboBox);
			this.Controls.Add(this.groupLabel);
			this.Controls.Add(this.nameComboBox);
			this.Controls.Add(this.nameLabel);
			this.Menu = this.mainMenu1;
			this.Name = "OptionForm";
			this.Text = "설정";
			this.VisibleChanged += new System.EventHandler(this.OptionForm_VisibleChanged);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
