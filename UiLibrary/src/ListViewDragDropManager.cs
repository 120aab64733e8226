/*
 * The constructor hooks the list's preview mouse and drag events. A left press records the start
 * point and whether it hit a row. A move past the system drag distance starts a blocking
 * DoDragDrop of that row's item. The drag events keep _dragPoint, and the adorner if any,
 * following the cursor, and Drop moves the item within the ObservableCollection.
 * IndexUnderDragCursor reads the shared _dragPoint, so each handler updates it before asking for a
 * row.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace UiLibrary
{
    /// <summary>
    /// Lets the rows of a ListView be dragged to another row: a drop moves the dragged item to the
    /// row under the drag cursor in the ObservableCollection of T the list shows, unless the page's
    /// DragOver handler has set DisableDrop. SetDrop(false) stops drags and drops, e.g. while a
    /// row's text box is edited.
    /// </summary>
    public class ListViewDragDropManager<T> where T : class
    {
        private readonly ListView _listView;
        private Point _dragPoint;
        private Point _startPoint;
        private bool _canStartDrag;
        private DragAdorner _dragAdorner;
        private T _draggedItem;

        public ListViewDragDropManager(ListView listView)
        {
            _listView = listView;
            // AllowDrop also works as the on/off switch: SetDrop changes it and the mouse-move
            // handler refuses to start a drag while it is false.
            _listView.AllowDrop = true;
            _listView.PreviewMouseLeftButtonDown += ListView_PreviewMouseLeftButtonDown;
            _listView.PreviewMouseMove += ListView_PreviewMouseMove;
            // One handler serves DragEnter, DragOver and the preview of Drop, so _dragPoint is
            // current by the time Drop asks for the target row.
            _listView.PreviewDragEnter += ListView_PreviewDragOver;
            _listView.PreviewDragOver += ListView_PreviewDragOver;
            _listView.PreviewDrop += ListView_PreviewDragOver;
            _listView.Drop += ListView_Drop;
        }

        public bool DisableDrop { get; set; }

        public bool ShowDragAdorner { get; set; } = true;

        /// <summary>
        /// The index of the row under the mouse (during a drag, under the drag cursor), or -1.
        /// </summary>
        public int IndexUnderDragCursor
        {
            get
            {
                // InputHitTest works in list-relative coordinates. ContainerFromElement walks a
                // hit on any element inside a row up to its ListViewItem, and a point outside
                // every row gives -1.
                var element = _listView.InputHitTest(_dragPoint) as DependencyObject;
                var container = element == null ? null : ItemsControl.ContainerFromElement(_listView, element) as ListViewItem;
                return container == null ? -1 : _listView.ItemContainerGenerator.IndexFromContainer(container);
            }
        }

        public void SetDrop(bool enable)
        {
            _listView.AllowDrop = enable;
        }

        private void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = _dragPoint = e.GetPosition(_listView);
            // A press outside any row leaves _canStartDrag false, so the moves that follow never
            // start a drag.
            _canStartDrag = IndexUnderDragCursor >= 0;
        }

        private void ListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            _dragPoint = e.GetPosition(_listView);
            // A drag starts only once either axis reaches the system distance; with a 4 px
            // setting, moving 3 px across and 2 px down returns here, while 5 px across starts the
            // drag.
            if (!_canStartDrag || e.LeftButton != MouseButtonState.Pressed || !_listView.AllowDrop
                || (Math.Abs(_dragPoint.X - _startPoint.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(_dragPoint.Y - _startPoint.Y) < SystemParameters.MinimumVerticalDragDistance))
            {
                return;
            }

            // This is cleared first so moves arriving during the drag cannot start a second one.
            // _dragPoint is then reset to the press point, so the dragged row is the one pressed,
            // not the one the mouse has since reached.
            _canStartDrag = false;
            _dragPoint = _startPoint;
            int index = IndexUnderDragCursor;
            // A row whose item is not a T gives null, and the drag is abandoned.
            _draggedItem = index < 0 ? null : _listView.Items[index] as T;
            if (_draggedItem == null)
            {
                return;
            }

            var container = _listView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_listView);
            // The adorner is added only when enabled, the row has a generated container and the
            // list has an adorner layer.
            if (ShowDragAdorner && container != null && layer != null)
            {
                _dragAdorner = new DragAdorner(_listView, container.RenderSize, container, 0.7);
                layer.Add(_dragAdorner);
            }

            _listView.SelectedItem = _draggedItem;
            // DoDragDrop blocks until the drop or cancel, and the drag and Drop handlers run
            // meanwhile, so _draggedItem must stay set until it returns.
            DragDrop.DoDragDrop(_listView, _draggedItem, DragDropEffects.Move);
            _draggedItem = null;

            if (_dragAdorner != null)
            {
                // layer is non-null here, because _dragAdorner is only created inside the branch
                // that found a layer.
                layer.Remove(_dragAdorner);
                _dragAdorner = null;
            }
        }

        private void ListView_PreviewDragOver(object sender, DragEventArgs e)
        {
            _dragPoint = e.GetPosition(_listView);
            // Move is offered on every enter, over and drop event, whatever the drag source.
            e.Effects = DragDropEffects.Move;
            if (_dragAdorner != null)
            {
                // X stays 0 and Y is the cursor less half the adorner's height: cursor Y 120 with
                // height 30 passes 120 - 15 = 105.
                _dragAdorner.SetOffsets(0, _dragPoint.Y - _dragAdorner.DesiredSize.Height / 2);
            }
        }

        private void ListView_Drop(object sender, DragEventArgs e)
        {
            // If ItemsSource is not an ObservableCollection of T, items is null and the drop does
            // nothing.
            var items = _listView.ItemsSource as ObservableCollection<T>;
            int newIndex = IndexUnderDragCursor;
            // DisableDrop is read only here, at drop time, so setting it during the drag is enough
            // to veto the move. A drop on blank space (index -1) is ignored.
            if (DisableDrop || items == null || _draggedItem == null || newIndex < 0)
            {
                return;
            }

            int oldIndex = items.IndexOf(_draggedItem);
            // Dragging A (index 0) onto C (index 2) in A, B, C, D calls Move(0, 2) and gives B, C,
            // A, D. A drop on the item's own row changes nothing.
            if (oldIndex >= 0 && oldIndex != newIndex)
            {
                items.Move(oldIndex, newIndex);
            }
        }
    }
}
