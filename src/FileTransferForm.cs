/*
 * Lists main.fileTransferManager.fileList as one ListView row per transfer, showing file name,
 * friend, status text and percent done. Row order equals list order, so SelectedFile maps the
 * selected row straight back into fileList; RefreshList must run after the list changes to keep
 * the two aligned. Accept and reject act only on a ReceiveFile awaiting the user's choice, and
 * cancel only on an active send or receive; each changes the status, notifies the peer, then
 * refreshes without showing the window. Closing hides the window instead of disposing it.
 */
using System;
using System.Windows.Forms;

namespace ZaldeNex
{
	/// <summary>
	/// 파일 전송창
	/// </summary>
	public class FileTransferForm : System.Windows.Forms.Form
	{
		#region 멤버필드
		private MainForm main; // 메인폼
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuMenu;
		private System.Windows.Forms.MenuItem acceptMenu;
		private System.Windows.Forms.MenuItem rejectMenu;
		private System.Windows.Forms.MenuItem cancelMenu;
		private System.Windows.Forms.MenuItem closeMenu;
		private System.Windows.Forms.ListView fileListView;
		#endregion

		#region init
		public FileTransferForm(MainForm main)
		{
			this.main = main;
			InitializeComponent();
		}

		/// <summary>
		/// 상태 문자열, one for every FileStatus value.
		/// </summary>
		public static string GetStatusString(FileStatus status)
		{
			// The default branch covers RECEIVE_FAIL and any other value.
			switch (status)
			{
				case FileStatus.SEND_FRIEND_NOT_SELECT: return "상대방이 아직 선택하지 않았습니다";
				case FileStatus.SEND_FRIEND_REJECT: return "상대방이 거절하였습니다";
				case FileStatus.SEND_SENDING: return "보내는 중";
				case FileStatus.SEND_FRIEND_CANCEL: return "상대방이 취소하였습니다";
				case FileStatus.SEND_USER_REJECT: return "보내기를 거절하였습니다";
				case FileStatus.SEND_USER_CANCEL: return "보내기를 취소하였습니다";
				case FileStatus.SEND_SUCCESS: return "보내기 완료";
				case FileStatus.SEND_FAIL: return "보내기 실패";
				case FileStatus.RECEIVE_USER_NOT_SELECT: return "받기 / 거절을 선택하세요";
				case FileStatus.RECEIVE_USER_REJECT: return "받기를 거절하였습니다";
				case FileStatus.RECEIVE_RECEIVING: return "받는 중";
				case FileStatus.RECEIVE_USER_CANCEL: return "받기를 취소하였습니다";
				case FileStatus.RECEIVE_FRIEND_REJECT: return "상대방이 거절하였습니다";
				case FileStatus.RECEIVE_FRIEND_CANCEL: return "상대방이 취소하였습니다";
				case FileStatus.RECEIVE_SUCCESS: return "받기 완료";
				default: return "받기 실패";
			}
		}

		/// <summary>
		/// Rebuilds the list from the transfers; show brings the window up.
		/// </summary>
		public void RefreshList(bool show)
		{
			// The index is saved first because Clear drops the selection.
			int selected = (fileListView.SelectedIndices.Count > 0) ? fileListView.SelectedIndices[0] : -1;
			fileListView.BeginUpdate();
			fileListView.Items.Clear();
			foreach (TransferFile file in main.fileTransferManager.fileList)
			{
				// A zero-byte file shows 0% instead of dividing by zero; 512 of 2048 bytes gives
				// 512*100/2048 = 25%.
				long percent = (file.GetFileSize() == 0) ? 0 : file.GetProgressSize() * 100 / file.GetFileSize();
				// Finished transfers show 100% even when the progress count stops short of the
				// size.
				if (file.status == FileStatus.SEND_SUCCESS || file.status == FileStatus.RECEIVE_SUCCESS)
					percent = 100;
				ListViewItem item = new ListViewItem(System.IO.Path.GetFileName(file.GetFilename()));
				item.SubItems.Add(file.friend.GetShowName());
				item.SubItems.Add(GetStatusString(file.status));
				item.SubItems.Add(percent + "%");
				fileListView.Items.Add(item);
			}
			// With nothing selected before, the last row is selected.
			if (selected == -1 && fileListView.Items.Count > 0)
				selected = fileListView.Items.Count - 1;
			// Skips an old index that no longer fits a shorter list.
			if (selected != -1 && selected < fileListView.Items.Count)
				fileListView.Items[selected].Selected = true;
			fileListView.EndUpdate();
			if (show)
			{
				this.Show();
				this.Activate();
			}
		}

		private TransferFile SelectedFile()
		{
			if (fileListView.SelectedIndices.Count == 0)
				return null;
			// Valid only while rows match fileList one-to-one, which RefreshList keeps.
			return main.fileTransferManager.fileList[fileListView.SelectedIndices[0]];
		}
		#endregion

		#region 메뉴
		private void acceptMenu_Click(object sender, System.EventArgs e)
		{
			ReceiveFile file = SelectedFile() as ReceiveFile;
			if (file == null || file.status != FileStatus.RECEIVE_USER_NOT_SELECT)
				return;
			file.SetStatus(FileStatus.RECEIVE_RECEIVING);
			ReceiveFile.CURRENT_FILE = file;
			main.network.SendReceiveFileCommand(file);
			RefreshList(false);
		}

		private void rejectMenu_Click(object sender, System.EventArgs e)
		{
			ReceiveFile file = SelectedFile() as ReceiveFile;
			if (file == null || file.status != FileStatus.RECEIVE_USER_NOT_SELECT)
				return;
			file.SetStatus(FileStatus.RECEIVE_USER_REJECT);
			// Goes through the friend's chat window connection, so friend.chatForm and its network
			// must exist; the message carries the file name in protocol form, the size and the
			// cookie, joined by "|".
			file.friend.chatForm.network.Send("WHSP 0 " + file.friend.id + " FILE NACK%091%09" + main.GetProtocolString(System.IO.Path.GetFileName(file.GetFilename())) + "|" + file.GetFileSize() + "|" + file.GetSSCookie() + "\r\n");
			RefreshList(false);
		}

		private void cancelMenu_Click(object sender, System.EventArgs e)
		{
			TransferFile file = SelectedFile();
			if (file == null || (file.status != FileStatus.SEND_SENDING && file.status != FileStatus.RECEIVE_RECEIVING))
				return;
			// The cancel status depends on direction: SendFile gets the send status, everything
			// else the receive one.
			file.SetStatus((file is SendFile) ? FileStatus.SEND_USER_CANCEL : FileStatus.RECEIVE_USER_CANCEL);
			main.network.SendFileTransferCancel(file);
			// The peer is told about the cancel before the transfer is disposed.
			file.Dispose();
			RefreshList(false);
		}

		private void closeMenu_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		/// <summary>
		/// The window is kept for the next transfer, so closing only hides it.
		/// </summary>
		private void FileTransferForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the close keeps the form and its list alive for later transfers.
			e.Cancel = true;
			this.Hide();
		}
		#endregion

		#region 폼 디자이너
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuMenu = new System.Windows.Forms.MenuItem();
			this.acceptMenu = new System.Windows.Forms.MenuItem();
			this.rejectMenu = new System.Windows.Forms.MenuItem();
			this.cancelMenu = new System.Windows.Forms.MenuItem();
			this.closeMenu = new System.Windows.Forms.MenuItem();
			this.fileListView = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuMenu);
			this.mainMenu1.MenuItems.Add(this.closeMenu);
			// 
			// menuMenu
			// 
			this.menuMenu.MenuItems.Add(this.acceptMenu);
			this.menuMenu.MenuItems.Add(this.rejectMenu);
			this.menuMenu.MenuItems.Add(this.cancelMenu);
			this.menuMenu.Text = "메뉴";
			// 
			// acceptMenu
			// 
			this.acceptMenu.Text = "받기";
			this.acceptMenu.Click += new System.EventHandler(this.acceptMenu_Click);
			// 
			// rejectMenu
			// 
			this.rejectMenu.Text = "거절";
			this.rejectMenu.Click += new System.EventHandler(this.rejectMenu_Click);
			// 
			// cancelMenu
			// 
			this.cancelMenu.Text = "취소";
			this.cancelMenu.Click += new System.EventHandler(this.cancelMenu_Click);
			// 
			// closeMenu
			// 
			this.closeMenu.Text = "닫기";
			this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
			// 
			// fileListView
			// 
			this.fileListView.Columns.Add("파일", 80, HorizontalAlignment.Left);
			this.fileListView.Columns.Add("친구", 50, HorizontalAlignment.Left);
			this.fileListView.Columns.Add("상태", 150, HorizontalAlignment.Left);
			this.fileListView.Columns.Add("%", 40, HorizontalAlignment.Right);
			this.fileListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fileListView.FullRowSelect = true;
			this.fileListView.HideSelection = false;
			this.fileListView.MultiSelect = false;
			this.fileListView.Name = "fileListView";
			this.fileListView.View = System.Windows.Forms.View.Details;
			// 
			// FileTransferForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(320, 200);
			this.Controls.Add(this.fileListView);
			this.Menu = this.mainMenu1;
			this.Name = "FileTransferForm";
			this.Text = "파일 전송";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FileTransferForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
