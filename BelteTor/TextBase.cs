using System;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// One text of DeviceBase.ObscTexts. A key types it when its function is 210 and its first
    /// data byte is ID; Binding counts those keys.
    /// </summary>
    [Serializable]
    public class TextBase : NotificationBase
    {
        private string _name;
        private string _text = string.Empty;
        private int _length;
        private int _binding;
        private string _bindingKey;
        private string _lengthKey;

        /// <summary> Constructor </summary>
        public TextBase(int id, string name)
        {
            ID = id;
            _name = name;
        }

        public int ID { get; set; }

        /// <summary> Send flag written to the key's Data[1] </summary>
        public bool SendText { get; set; }

        public string Name
        {
            get { return _name; }
            set { SetValue(ref _name, value); }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                SetValue(ref _text, value ?? string.Empty);
                Length = _text.Length;
            }
        }

        /// <summary> Number of characters </summary>
        public int Length
        {
            get { return _length; }
            set { SetValue(ref _length, value); }
        }

        /// <summary> Number of assigned keys </summary>
        public int Binding
        {
            get { return _binding; }
            set { SetValue(ref _binding, value); }
        }

        public string BindingKey
        {
            get { return _bindingKey; }
            set { SetValue(ref _bindingKey, value); }
        }

        public string LengthKey
        {
            get { return _lengthKey; }
            set { SetValue(ref _lengthKey, value); }
        }
    }
}
