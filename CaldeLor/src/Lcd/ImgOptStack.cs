using System.Collections.Generic;

namespace CaldeLor
{
    /// <summary>
    /// Undo and redo of one LCD frame: copies of the frame taken before each change.
    /// </summary>
    public class ImgOptStack
    {
        private readonly Stack<GifImage> _undo = new Stack<GifImage>();
        private readonly Stack<GifImage> _redo = new Stack<GifImage>();

        public bool UndoEnable { get { return _undo.Count > 0; } }
        public bool RedoEnable { get { return _redo.Count > 0; } }

        /// <summary> Keeps the frame as it is before a change. </summary>
        public void OperateRecord(GifImage img)
        {
            _undo.Push(new GifImage(img));
            _redo.Clear();
        }

        /// <summary> The state before the last change (current when there is none). </summary>
        public GifImage Undo(GifImage current)
        {
            if (_undo.Count == 0)
                return current;
            _redo.Push(new GifImage(current));
            return _undo.Pop();
        }

        /// <summary> The state the last undo left, or null when there is none. </summary>
        public GifImage Redo(GifImage current)
        {
            if (_redo.Count == 0)
                return null;
            _undo.Push(new GifImage(current));
            return _redo.Pop();
        }

        public void Clear()
        {
            _undo.Clear();
            _redo.Clear();
        }
    }
}
