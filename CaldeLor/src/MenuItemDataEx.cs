/*
 * Describes one row of an extended menu list: index text, name, id, button id, tooltip text and
 * visibility flags. Two setters drive other properties. IsCustom makes the custom icon Visible or
 * Hidden, and ShowItem sets the row height to 36 or 0. The constructor and Copy assign IsCustom
 * and ShowItem through their setters, so those derived values are recomputed.
 */
using System.Windows;
using Microsoft.VisualBasic;
using ToolLibrary;

namespace CaldeLor
{
	public class MenuItemDataEx : NotificationBase
	{
		private bool _isEnabled;

		private string _index;

		private string _name;

		private int _id;

		private int _buttonId;

		private bool _isCustom;

		private Visibility _showCustomIcon;

		private int _itemHight;

		private bool _showItem;

		private string _tips;

		private Visibility _toolTipsShow;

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

		public string Index
		{
			get
			{
				return _index;
			}
			set
			{
				SetValue(ref _index, value, notify: true, "Index");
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

		public int ButtonId
		{
			get
			{
				return _buttonId;
			}
			set
			{
				SetValue(ref _buttonId, value, notify: true, "ButtonId");
			}
		}

		public bool IsCustom
		{
			get
			{
				return _isCustom;
			}
			set
			{
				SetValue(ref _isCustom, value, notify: true, "IsCustom");
				// Hidden keeps the icon's layout space in WPF, unlike Collapsed; for example,
				// IsCustom false gives Hidden.
				ShowCustomIcon = ((!value) ? Visibility.Hidden : Visibility.Visible);
			}
		}

		public Visibility ShowCustomIcon
		{
			get
			{
				return _showCustomIcon;
			}
			set
			{
				SetValue(ref _showCustomIcon, value, notify: true, "ShowCustomIcon");
			}
		}

		public int ItemHight
		{
			get
			{
				return _itemHight;
			}
			set
			{
				SetValue(ref _itemHight, value, notify: true, "ItemHight");
			}
		}

		public bool ShowItem
		{
			get
			{
				return _showItem;
			}
			set
			{
				SetValue(ref _showItem, value, notify: true, "ShowItem");
				// A hidden row gets height 0, so it takes no vertical space. Showing it restores
				// 36 and overwrites any height set before.
				ItemHight = (value ? 36 : 0);
			}
		}

		public string Tips
		{
			get
			{
				return _tips;
			}
			set
			{
				SetValue(ref _tips, value, notify: true, "Tips");
			}
		}

		public Visibility ToolTipsShow
		{
			get
			{
				return _toolTipsShow;
			}
			set
			{
				SetValue(ref _toolTipsShow, value, notify: true, "ToolTipsShow");
			}
		}

		public MenuItemDataEx(string index, string name, int id, bool isCustom = false, bool isEnabled = true, bool toolTipsShow = false)
		{
			Index = index;
			Name = name;
			ID = id;
			IsCustom = isCustom;
			// ShowItem on the next line sets 36 again, so the height ends at 36 either way.
			ItemHight = 36;
			ShowItem = true;
			IsEnabled = isEnabled;
			// Tooltips use Collapsed when off, while the custom icon uses Hidden.
			ToolTipsShow = (toolTipsShow ? Visibility.Visible : Visibility.Collapsed);
		}

		public void Copy(MenuItemDataEx data)
		{
			Index = data.Index;
			Name = data.Name;
			ID = data.ID;
			IsCustom = data.IsCustom;
			// The next line overwrites this height from data._showItem, so the result is always 36
			// or 0. IsEnabled, ButtonId, Tips and ToolTipsShow are not copied.
			ItemHight = data._itemHight;
			ShowItem = data._showItem;
		}
	}
}
