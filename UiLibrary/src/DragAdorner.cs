/*
 * Shows a faded rectangle painted with a VisualBrush of another element on the adorned element's
 * adorner layer, and lets the caller move and fade it. SetOffsets stores a position and asks the
 * layer to update, and the layer then calls GetDesiredTransform, which adds that offset to the
 * usual placement. The rectangle is the adorner's single visual child, and hit testing skips it,
 * so it does not cover elements under the pointer.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace UiLibrary
{
    /// <summary>
    /// Draws a copy of BrushEelement over the adorned element while it is dragged; SetOffsets moves
    /// the copy to (left, top) of the adorned element and SetOpacity fades it.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly Rectangle _child;
        private double _offsetLeft;
        private double _offsetTop;

        public DragAdorner(UIElement adornedElement, Size size, UIElement brushElement, double opacity)
            : base(adornedElement)
        {
            BrushEelement = brushElement;
            _child = new Rectangle
            {
                Width = size.Width,
                Height = size.Height,
                Fill = new VisualBrush(brushElement),
                Opacity = opacity
            };
            IsHitTestVisible = false;
            // This call and the two child overrides at the end put the rectangle in the visual
            // tree so it is measured, arranged and drawn.
            AddVisualChild(_child);
        }

        public UIElement BrushEelement { get; }

        public void SetOpacity(double opacity)
        {
            _child.Opacity = opacity;
        }

        public void SetOffsets(double left, double top)
        {
            // The offsets only take effect when the layer asks for GetDesiredTransform again. The
            // Update call below triggers that, and it does nothing while Parent is not an
            // AdornerLayer.
            _offsetLeft = left;
            _offsetTop = top;
            (Parent as AdornerLayer)?.Update(AdornedElement);
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(_offsetLeft, _offsetTop));
            return result;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The rectangle is always placed at (0,0) at its own size. Any movement comes from the
            // transform alone.
            _child.Arrange(new Rect(_child.DesiredSize));
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because VisualChildrenCount is 1.
            return _child;
        }
    }
}
