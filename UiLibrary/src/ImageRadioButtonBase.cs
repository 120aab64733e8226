/*
 * Extends RadioButton with a tooltip built by ImageButtonBase.CreateTip, so the tip shows
 * TipString in the owner's Foreground and stays closed while TipString is empty. The constructor
 * also binds the tip's Placement and VerticalOffset to TipPlacement and TipVerticalOffset, so
 * changes made after construction still move the tip. BorderHoverColor and BackCheckedColor have
 * no default value and stay null until set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace UiLibrary
{
    /// <summary>
    /// A radio button with an ID, a tip (TipString, placed by TipPlacement and TipVerticalOffset), a
    /// border of BorderHoverColor while the mouse is over it and a background of BackCheckedColor
    /// while it is checked. Radios in one panel form one group.
    /// </summary>
    public class ImageRadioButtonBase : RadioButton
    {
        public static readonly DependencyProperty TipStringProperty =
            DependencyProperty.Register("TipString", typeof(string), typeof(ImageRadioButtonBase));

        public static readonly DependencyProperty BorderHoverColorProperty =
            DependencyProperty.Register("BorderHoverColor", typeof(Brush), typeof(ImageRadioButtonBase));

        public static readonly DependencyProperty BackCheckedColorProperty =
            DependencyProperty.Register("BackCheckedColor", typeof(Brush), typeof(ImageRadioButtonBase));

        /// <summary>
        /// PlacementMode.Mouse is the default, so the tip opens at the mouse pointer unless a page
        /// picks another mode.
        /// </summary>
        public static readonly DependencyProperty TipPlacementProperty =
            DependencyProperty.Register("TipPlacement", typeof(PlacementMode), typeof(ImageRadioButtonBase), new PropertyMetadata(PlacementMode.Mouse));

        /// <summary>
        /// The default is written as 0d because a dependency property's default must match its
        /// registered type; a plain int 0 would fail registration.
        /// </summary>
        public static readonly DependencyProperty TipVerticalOffsetProperty =
            DependencyProperty.Register("TipVerticalOffset", typeof(double), typeof(ImageRadioButtonBase), new PropertyMetadata(0d));

        public ImageRadioButtonBase()
        {
            // CreateTip also hooks ToolTipOpening on this radio, so the check that keeps an empty
            // tip closed comes with it.
            var tip = ImageButtonBase.CreateTip(this);
            // The full type name is required because, inside this class, ToolTip resolves to the
            // inherited ToolTip property (typed object), not to the ToolTip class.
            tip.SetBinding(System.Windows.Controls.ToolTip.PlacementProperty, new Binding("TipPlacement") { Source = this });
            tip.SetBinding(System.Windows.Controls.ToolTip.VerticalOffsetProperty, new Binding("TipVerticalOffset") { Source = this });
            ToolTip = tip;
        }

        /// <summary>
        /// ID is a plain CLR property, not a dependency property, so it cannot be a binding target
        /// and raises no change notification.
        /// </summary>
        public int ID { get; set; }

        public string TipString
        {
            get { return (string)GetValue(TipStringProperty); }
            set { SetValue(TipStringProperty, value); }
        }

        public Brush BorderHoverColor
        {
            get { return (Brush)GetValue(BorderHoverColorProperty); }
            set { SetValue(BorderHoverColorProperty, value); }
        }

        public Brush BackCheckedColor
        {
            get { return (Brush)GetValue(BackCheckedColorProperty); }
            set { SetValue(BackCheckedColorProperty, value); }
        }

        public PlacementMode TipPlacement
        {
            get { return (PlacementMode)GetValue(TipPlacementProperty); }
            set { SetValue(TipPlacementProperty, value); }
        }

        public double TipVerticalOffset
        {
            get { return (double)GetValue(TipVerticalOffsetProperty); }
            set { SetValue(TipVerticalOffsetProperty, value); }
        }
    }
}
