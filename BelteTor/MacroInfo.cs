using System;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// List entry of one macro in DeviceBase.ObscMacroInfo. A key runs the macro when its
    /// function is 12 to 15 and its first data byte is TheId; Binding counts those keys.
    /// </summary>
    [Serializable]
    public class MacroInfo : NotificationBase
    {
        private string _index;
        private string _name;
        private int _itemCount;
        private int _binding;
        private string _bindingKey;
        private string _itemKey;

        /// <summary> Constructor (index: display number, from 1; id: position in the list, from 0; theId: macro ID) </summary>
        public MacroInfo(string index, string name, int id, int theId)
        {
            _index = index;
            _name = name;
            ID = id;
            TheId = (byte)theId;
        }

        /// <summary> Display number </summary>
        public string Index
        {
            get { return _index; }
            set { SetValue(ref _index, value); }
        }

        public int ID { get; set; }
        public byte TheId { get; set; }
        public int PlayTime { get; set; }

        public string Name
        {
            get { return _name; }
            set { SetValue(ref _name, value); }
        }

        /// <summary> Number of actions </summary>
        public int ItemCount
        {
            get { return _itemCount; }
            set { SetValue(ref _itemCount, value); }
        }

        /// <summary> Number of assigned keys </summary>
        public int Binding
        {
            get { return _binding; }
            set { SetValue(ref _binding, value); }
        }

        /// <summary> Heading of the assignment count (language) </summary>
        public string BindingKey
        {
            get { return _bindingKey; }
            set { SetValue(ref _bindingKey, value); }
        }

        /// <summary> Heading of the action count (language) </summary>
        public string ItemKey
        {
            get { return _itemKey; }
            set { SetValue(ref _itemKey, value); }
        }
    }
}
