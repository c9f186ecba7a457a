/*
 * Loads four status bitmaps and a group icon from an image folder beside the executable's first
 * module. Status characters are mapped either to one of those bitmaps or to the matching index in
 * an ImageList used for the friend tree. Indexes 0 to 3 in the ImageList are the status images, in
 * the same order as StatusImage, and index 4 is the group icon.
 */
namespace ZaldeNex
{
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	public class ImageUtil
	{
		private const string IMAGE_PATH = "image";
		private MainForm main;
		public Bitmap[] StatusImage;
		public ImageList FriendTreeImageList;
		public ImageUtil(MainForm main)
		{
			this.main = main;
			this.StatusImage = new Bitmap[4];
			this.StatusImage[0] = this.GetImage("bi.png");
			this.StatusImage[1] = this.GetImage("bi2.png");
			this.StatusImage[2] = this.GetImage("bi3.png");
			this.StatusImage[3] = this.GetImage("bi4.png");
			this.FriendTreeImageList = new ImageList();
			this.FriendTreeImageList.Images.Add(this.StatusImage[0]);
			this.FriendTreeImageList.Images.Add(this.StatusImage[1]);
			this.FriendTreeImageList.Images.Add(this.StatusImage[2]);
			this.FriendTreeImageList.Images.Add(this.StatusImage[3]);
			this.FriendTreeImageList.Images.Add(this.GetImage("buddyview_group_btn.png"));
		}

		/// <summary>
		/// 'O' maps to 0, 'A' or 'M' to 2, 'X' to 3, and any other character to 1.
		/// GetStatusImageIndex must keep the same mapping so the tree icons and the bitmaps agree.
		/// </summary>
		public Bitmap GetStatusImage(char c)
		{
			if (c == 'O')
			{
				return this.StatusImage[0];
			}
			if (c == 'A' || c == 'M')
			{
				return this.StatusImage[2];
			}
			if (c == 'X')
			{
				return this.StatusImage[3];
			}
			return this.StatusImage[1];
		}

		public int GetStatusImageIndex(char c)
		{
			if (c == 'O')
			{
				return 0;
			}
			if (c == 'A' || c == 'M')
			{
				return 2;
			}
			if (c == 'X')
			{
				return 3;
			}
			return 1;
		}

		public Bitmap GetImage(string str)
		{
			// FileMode.Open throws if the file is missing, so a missing image stops the
			// constructor.
			string fileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\image\\" + str;
			FileStream fileStream = new FileStream(fileName, FileMode.Open);
			byte[] data = new byte[fileStream.Length];
			int read = 0;
			// Read may return fewer bytes than asked for, so the loop repeats until the whole file
			// length is in the buffer.
			do
			{
				read += fileStream.Read(data, read, data.Length - read);
			}
			while (data.Length > read);
			fileStream.Close();
			MemoryStream stream = new MemoryStream(data);
			Bitmap result = null;
			// Data that cannot be decoded gives null instead of throwing, so StatusImage entries
			// and ImageList images may be null.
			try
			{
				result = new Bitmap(stream);
			}
			catch
			{
			}
			return result;
		}
	}
}
