using System.Collections.Generic;
using System.Collections.ObjectModel;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// Undo and redo of the macro pages. MacroRecord keeps a copy of the rows before each change;
    /// Undo and Redo give back the rows to show and keep the shown ones the other way, and Reload
    /// gives back the rows as they were at the first change since Clear.
    /// </summary>
    public class MacroStack
    {
        private readonly Stack<ObservableCollection<MacroData>> _undo = new Stack<ObservableCollection<MacroData>>();
        private readonly Stack<ObservableCollection<MacroData>> _redo = new Stack<ObservableCollection<MacroData>>();
        private ObservableCollection<MacroData> _origin;

        /// <summary> Records the rows before a change </summary>
        public void MacroRecord(ObservableCollection<MacroData> datas)
        {
            if (datas == null)
                return;
            ObservableCollection<MacroData> copy = ObjectOperator.Clone(datas);
            if (_origin == null)
                _origin = copy;
            _undo.Push(copy);
            _redo.Clear();
        }

        public ObservableCollection<MacroData> Undo(ObservableCollection<MacroData> current)
        {
            if (_undo.Count == 0)
                return current;
            _redo.Push(ObjectOperator.Clone(current));
            return _undo.Pop();
        }

        public ObservableCollection<MacroData> Redo(ObservableCollection<MacroData> current)
        {
            if (_redo.Count == 0)
                return current;
            _undo.Push(ObjectOperator.Clone(current));
            return _redo.Pop();
        }

        /// <summary> Goes back to the state of the first record (this can be undone too) </summary>
        public ObservableCollection<MacroData> Reload(ObservableCollection<MacroData> current)
        {
            if (_origin == null)
                return current;
            _undo.Push(ObjectOperator.Clone(current));
            _redo.Clear();
            return ObjectOperator.Clone(_origin);
        }

        public void Clear()
        {
            _undo.Clear();
            _redo.Clear();
            _origin = null;
        }
    }
}
