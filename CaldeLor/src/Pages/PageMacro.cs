/*
 * Abstract base for the macro editing page, holding the state its subclasses share: the observable
 * list of macro entries, a backup copy, the selected entries, a raw recording byte buffer, the
 * last timestamp and mouse button state, and two integer lookup tables. Subclasses must supply the
 * list view and both record button handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using UiLibrary;

namespace CaldeLor.Pages
{
	public abstract class PageMacro : NavigationPage
	{
		public override PageIndex PageId => PageIndex.Macro;

		protected ObservableCollection<BelteTor.MacroData> _obscMacroDataRecord
			= new ObservableCollection<BelteTor.MacroData>();

		protected List<BelteTor.MacroData> _macroDatasBackup
			= new List<BelteTor.MacroData>();
		protected ListViewDragDropManager<BelteTor.MacroData> _dragMgr;

		protected BelteTor.MacroStack _macroOperate
			= new BelteTor.MacroStack();

		protected List<byte> _recodingData
			= new List<byte>();

		protected long _timePre;
		protected int _mouseButtonState = 1;
		protected bool _isFirstLoadPage = true;
		protected MacroDelayMode _delayMode = new MacroDelayMode();
		protected bool _isIgnoreLostFucus;
		protected ObservableCollection<BelteTor.MacroData> _selectedDatas
			= new ObservableCollection<BelteTor.MacroData>();

		protected Dictionary<int, int> _dictLink
			= new Dictionary<int, int>();

		protected Dictionary<int, int> _dictKeycode
			= new Dictionary<int, int>();

		/// <summary>
		/// enum macro key
		/// </summary>
		protected enum MacroButtonIndex
		{
			Left = 0,
			Right,
			Middle,
			Backward,
			Forward,
			Wheel,
			HorizontalWheel,
			VerticalWheel,
		}

		protected List<BelteTor.MacroData> _macroInsert
			= new List<BelteTor.MacroData>();

		protected InsertEventType _insertEvent = new InsertEventType();
		private protected bool _linkKey;
		protected int _hotKeyId;

		protected class MacroDataCheck
		{
			public int Pos;
			public byte Evt;
			public bool Integrity;
			public int StateCode;
			public byte[] Data;
			/// <summary>
			/// Copies size bytes starting at id into Data, taking the first byte as the event code.
			/// Listed codes mark the record incomplete and read the next one or two bytes
			/// big-endian into StateCode, so bytes 05 01 2C give 0x012C = 300; any other size
			/// leaves it 0. The caller must keep id + size within data, or indexing or the copy
			/// throws.
			/// </summary>
			public MacroDataCheck(int id,int size, byte[] data)
			{
				Pos = id;
				Evt = data[id];
				Data = new byte[size];
				Buffer.BlockCopy(data, id, Data, 0, size);
				if (
					Evt == 1 ||
					Evt == 4 ||
					Evt == 5 ||
					Evt == 8 ||
					Evt == 9 ||
					Evt == 6 ||
					Evt == 7 ||
					Evt == 15 ||
					Evt == 16)
				{
					Integrity = false;
					if (size == 2)
					{
						StateCode = Data[1];
					}
					else if (size == 3)
					{
						StateCode = Data[1] << 8 | Data[2];
					}
				}
				else
				{
					Integrity = true;
				}
			}

		}

		protected int _predragIndex;
		protected int _preMouseButtonState;
		/// <summary>
		/// Both limits are virtual so a derived page can raise or lower them.
		/// </summary>
		protected virtual int MAX_MACRO_ITEM => 500;
		protected virtual int MAX_DELAY_TIME => 99999;
		/// <summary>
		/// Null when _mainWnd is not a MainWindow, because of the as cast.
		/// </summary>
		protected MainWindow _mainWindow => _mainWnd as MainWindow;

		private int _macroDataSelectedId = -1;
		protected virtual System.Windows.Forms.ListView ListViewMacroData { get; }

		public int MacroDataSelectedId
		{
			get { return this._macroDataSelectedId; }
			set
			{
				// Assigning the current value does nothing; any value of -1 or below disables the
				// buttons, and ButtonEnable is updated before the change is announced.
				if (value != _macroDataSelectedId)
				{
					ButtonEnable = value > -1 ? true : false;
					_macroDataSelectedId = value;
					NotifyPropertyChanged("MacroDataSelectedId");
				}
			}
		}

		private bool _buttonEnable;
		public bool ButtonEnable { get => _buttonEnable; set => SetValue(ref _buttonEnable
			, value); }

		private bool _isTrace;
		public bool IsTrace { get => _isTrace; set => SetValue(ref _isTrace, value); }

		/// <summary>
		/// Derived pages handle the press and release separately.
		/// </summary>
		public abstract void btnRecord_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e);
		public abstract void btnRecord_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e);
	}
}
