/*
 * Holds the data behind one menu entry: a numeric id, a display name, a pair of image paths for
 * the normal and hover states, and an enabled flag. Every property writes through the inherited
 * SetValue, passing notify as true and its own name.
 */
using System.Windows;
using Microsoft.VisualBasic;
using ToolLibrary;

namespace CaldeLor
{
	public class MenuItemData : NotificationBase
	{
		private int _id;

		private string _name;

		private string _imgNormal;

		private string _imgHover;

		/// <summary>
		/// Items start enabled unless a constructor is passed false.
		/// </summary>
		private bool _isEnabled = true;

		public string ImgNormal
		{
			get
			{
				return _imgNormal;
			}
			set
			{
				SetValue(ref _imgNormal, value, notify: true, "ImgNormal");
			}
		}

		public string ImgHover
		{
			get
			{
				return _imgHover;
			}
			set
			{
				SetValue(ref _imgHover, value, notify: true, "ImgHover");
			}
		}

		public int ID
		{
			get
			{
				return _id;
			}
			set
			{
				SetValue(ref _id, value, notify: true, "ID");
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				SetValue(ref _name, value, notify: true, "Name");
			}
		}

		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				SetValue(ref _isEnabled, value, notify: true, "IsEnabled");
			}
		}

		/// <summary>
		/// Leaves both image paths null; SetImage can supply them later.
		/// </summary>
		public MenuItemData(int id, string name, bool isEnabled = true)
		{
			ID = id;
			Name = name;
			IsEnabled = isEnabled;
		}

		public MenuItemData(int id, string name, string imgNormal, string imgHover, bool isEnabled = true)
		{
			ID = id;
			Name = name;
			ImgNormal = imgNormal;
			ImgHover = imgHover;
			IsEnabled = isEnabled;
		}

		/// <summary>
		/// Assigns the normal image before the hover image, each through its own property setter.
		/// </summary>
		public void SetImage(string imgNormal, string imgHover)
		{
			ImgNormal = imgNormal;
			ImgHover = imgHover;
		}
	}
}
