/*
 * Lets the user edit the login user's nickname and then writes it back. The constructor fills the
 * sample combo box, and Load copies the current nickname into the text box. Picking a sample
 * rewrites the text from the user's name. Apply stores the text and returns OK; Cancel returns
 * without storing. Each activation turns on the input panel and hides the main form, and closing
 * turns the panel off and shows the main form again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ZaldeNex
{
	/// <summary>
	/// 대화명 변경 폼
	/// </summary>
	public class ChangeNickForm : System.Windows.Forms.Form
	{
        #region 멤버필드
        /// <summary>
        /// This form hides the main form on each activation and shows it again when closing.
        /// </summary>
        private MainForm main; // 메인폼
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        /// <summary>
        /// The designer does not create this; InitializeComponentManually does, so the Activated
        /// and Closing handlers must not run before the constructor ends.
        /// </summary>
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private System.Windows.Forms.TextBox nickTextBox;
        private System.Windows.Forms.MenuItem changeMenu;
        private System.Windows.Forms.MenuItem cancelMenu;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox sampleComboBox;
        #endregion


        #region init
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="main"></param>
        public ChangeNickForm(MainForm main)
		{
            this.main = main;
            InitializeComponent();
            // Creates inputPanel1 after the designer controls, before the form can be shown or
            // activated.
            InitializeComponentManually();
            // The order of these three items must match the index checks in
            // sampleComboBox_SelectedIndexChanged. Index 0, the empty entry, falls through that
            // handler and leaves the text as it is.
            this.sampleComboBox.Items.Add("");
            this.sampleComboBox.Items.Add("[이름]");
            this.sampleComboBox.Items.Add("[이름] PDA로 접속중");
        }

        /// <summary>
        /// 폼 로드
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeNickForm_Load(object sender, System.EventArgs e)
        {
            this.nickTextBox.Text = User.LoginUser.nick; // 닉네임 텍스트박스에 로그인 유저의 닉네임을 출력
        }

        /// <summary>
        /// 닉네임 변경
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void changeMenu_Click(object sender, System.EventArgs e)
        {
            // The nickname changes only here. Setting DialogResult closes a modal dialog, so
            // Cancel leaves User.LoginUser.nick untouched.
            User.LoginUser.nick = nickTextBox.Text; // 로그인 유저의 닉네임을 변경
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 닉네임 변경 취소
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelMenu_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion


        #region private function
        /// <summary>
        /// 폼이 닫히기 전에
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeNickForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Undoes what ChangeNickForm_Activated turned on, so the main form gets back its full
            // screen and no input panel.
            this.inputPanel1.Enabled = false;
            this.main.Show();
        }
        #endregion

        /// <summary>
        /// 대화명 예제
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sampleComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int index = this.sampleComboBox.SelectedIndex;
            if (index == 1)
            {
                // Uses the last two characters of the login user's name, so the name needs at
                // least two characters. For example, name "ABCD" gives "[CD]".
                this.nickTextBox.Text = "[" + User.LoginUser.name.Substring(User.LoginUser.name.Length - 2) + "]";
            }
            else if (index == 2)
            {
                // Same two-character rule as index 1, with a suffix added. For example, "ABCD"
                // gives "[CD] PDA로 접속중".
                this.nickTextBox.Text = "[" + User.LoginUser.name.Substring(User.LoginUser.name.Length - 2) + "] PDA로 접속중";
            }
        }

        #region Dispose
        /// <summary>
        /// 폼이 닫힘
        /// </summary>
        /// <param name="disposing"></param>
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
        #endregion

        #region 폼 디자이너
        /// <summary>
        /// 폼 필드 초기화
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.changeMenu = new System.Windows.Forms.MenuItem();
            this.cancelMenu = new System.Windows.Forms.MenuItem();
            this.nickTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.sampleComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.changeMenu);
            this.mainMenu1.MenuItems.Add(this.cancelMenu);
            // 
            // changeMenu
            // 
            this.changeMenu.Text = "적용";
            this.changeMenu.Click += new System.EventHandler(this.changeMenu_Click);
            // 
            // cancelMenu
            // 
            this.cancelMenu.Text = "취소";
            this.cancelMenu.Click += new System.EventHandler(this.cancelMenu_Click);
            // 
            // nickTextBox
            // 
            this.nickTextBox.Location = new System.Drawing.Point(33, 63);
            this.nickTextBox.Name = "nickTextBox";
            this.nickTextBox.Size = new System.Drawing.Size(186, 21);
            this.nickTextBox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(15, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 16);
            this.label1.Text = "대화명";
            // 
            // sampleComboBox
            // 
            this.sampleComboBox.Location = new System.Drawing.Point(34, 112);
            this.sampleComboBox.Name = "sampleComboBox";
            this.sampleComboBox.Size = new System.Drawing.Size(185, 22);
            this.sampleComboBox.TabIndex = 1;
            this.sampleComboBox.SelectedIndexChanged += new System.EventHandler(this.sampleComboBox_SelectedIndexChanged);
            // 
            // ChangeNickForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.sampleComboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nickTextBox);
            this.Menu = this.mainMenu1;
            this.Name = "ChangeNickForm";
            this.Text = "대화명 변경";
            this.Activated += new System.EventHandler(this.ChangeNickForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ChangeNickForm_Closing);
            this.Load += new System.EventHandler(this.ChangeNickForm_Load);
            this.ResumeLayout(false);

        }
		#endregion
        /// <summary>
        /// 폼 필드 초기화
        /// </summary>
        private void InitializeComponentManually()
        {
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
        }

        private void ChangeNickForm_Activated(object sender, EventArgs e)
        {
            // Activated can fire more than once while the dialog is open. Each time, the panel is
            // turned on and the main form hidden again.
            this.inputPanel1.Enabled = true;
            this.main.Hide();
        }
	}
}
