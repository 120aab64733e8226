/*
 * Shows a popup grid of emoji buttons for one of three code tables and writes the chosen emoji's
 * text code into a caller's TextBox. The constructor stores the target box, the anchor button and
 * the table choice, then InitEmojiPanel builds one ImageButton per table entry, tagging each with
 * its array index. Btn_Click reads that index back and looks it up in the table picked by the same
 * _emojiType switch, so the panel order and the table order must stay in step. On Loaded the
 * window places itself above the anchor button, or centers over the main window, and it closes
 * itself once it loses activation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ToolLibrary;
using UiLibrary;
using LangLibrary;

namespace CaldeLor.Dialogs
{
    /// <summary>
    /// EmojiDlg.xaml 的交互逻辑
    /// </summary>
    public partial class EmojiDlg : Window
    {
        /// <summary>
        /// Picks the table and image folder. It is read both when the panel is built and on every
        /// click, so it must not change after construction.
        /// </summary>
        private EmojiType _emojiType;
        /// <summary>
        /// Receives the inserted codes. Btn_Click reads and writes it without a null check, so
        /// callers must pass a real TextBox.
        /// </summary>
        private TextBox _dstTextBox;
        /// <summary>
        /// Anchor used for positioning. When null, the dialog centers over the main window instead.
        /// </summary>
        private Button _btnEmoji;
        public bool IsSendText;

        /// <summary>
        /// One emoji entry. Name is the image file name without extension, and Value is the text
        /// inserted into the target box.
        /// </summary>
        public struct EmojiParam
        {
            public string Name;
            public string Value;
            public EmojiParam(string name,string value)
            {
                Name = name;
                Value = value;
            }
        }
        
        /// <summary>
        /// Array order is significant: entry k becomes the k-th button and gets Tag k. Each Name
        /// must match a PNG under /Images/Wechat/Emoji/.
        /// </summary>
        public EmojiParam[] WechatEmojis = new EmojiParam[]{
            //微信
            new EmojiParam("Smile","/::)" ), new EmojiParam("Grimace", "/::~" ),
            new EmojiParam("Drool","/::B" ),new EmojiParam("Scowl", "/::|" ),
            new EmojiParam("GoodGuy","/:8-)" ),new EmojiParam("Sob","/::<"), 
            new EmojiParam("Shy","/::$" ), new EmojiParam("Silent","/::X"), 
            new EmojiParam("Sleep","/::Z"), new EmojiParam("Cry","/::'("), 
            new EmojiParam("AwkWard","/::-|"),new EmojiParam("Angry", "/::@"), 
            new EmojiParam("Tongue","/::P" ),new EmojiParam("Grin", "/::D" ),
            new EmojiParam("Surprise","/::O" ), new EmojiParam("Frown", "/::("), 
            new EmojiParam("Ruthless","/::+"),new EmojiParam("Blush", "/:--b" ),
            new EmojiParam("Scream","/::Q"),new EmojiParam("Puke","/::T"),
            new EmojiParam("Titter","/:,@P"),new EmojiParam("Lovely","/:,@-D"),
            new EmojiParam("Puke","/::d"),new EmojiParam("Arrogant","/:,@o"),
            new EmojiParam("Sleepy","/:|-)"),new EmojiParam("Scared","/::!"),
            new EmojiParam("Sweat","/::L"),new EmojiParam("SillyGrin","/::>"),
            new EmojiParam("Leisurely","/::,@"),new EmojiParam("Fight","/:,@f"),
            new EmojiParam("Swear","/::-S"),new EmojiParam("Doubt","/:?"),
            new EmojiParam("Shh","/:,@x"),new EmojiParam("Dizzy","/:,@@"),
            new EmojiParam("Weak","/:,@!"),new EmojiParam("Skeleton","/:!!!"),
            new EmojiParam("Knock","/:xx"),new EmojiParam("Bye","/:bye"),
            new EmojiParam("WipeSweat","/:wipe"),new EmojiParam("PickNose","/:dig"),
            new EmojiParam("HandClap","/:handclap"),new EmojiParam("Snicker","/:B-)"),
            new EmojiParam("LeftHum","/:<@"),new EmojiParam("RightHum","/:@>"),
            new EmojiParam("Yawn","/::-O"),new EmojiParam("Despise","/:>-|"),
            new EmojiParam("Grievance","/:P-("),new EmojiParam("GoingToCry","/::'|"),
            new EmojiParam("Jesuitry","/:X-)"),new EmojiParam("Sweet","/::*"),
            new EmojiParam("Poor","/:8*"),new EmojiParam("KitchenKnife","/:pd"),
            new EmojiParam("WaterMelon","/:<W>"),new EmojiParam("Beer","/:beer"),
            new EmojiParam("BasketBall","/:basketb"),new EmojiParam("PingPong","/:oo"),
            new EmojiParam("Coffee","/:coffee"),new EmojiParam("Pig","/:pig"),
            new EmojiParam("Rose","/:rose"),new EmojiParam("Fade","/:fade"),
            new EmojiParam("ShowLove","/:showlove"),new EmojiParam("Heart","/:heart"),
            new EmojiParam("Break","/:break"),new EmojiParam("Cake","/:cake")
        };
        /// <summary>
        /// Images for this table load from /Images/QQ/Emoji/, and lookups by Tag index follow this
        /// array's order.
        /// </summary>
        public EmojiParam[] QQEmojis = new EmojiParam[]{
            //qq
            new EmojiParam("Smile","/::)" ), new EmojiParam("Grimace", "/::~" ),
            new EmojiParam("Drool","/::B" ),new EmojiParam("Scowl", "/::|" ),
            new EmojiParam("GoodGuy","/:8-)" ),new EmojiParam("Sob","/::<"), 
            new EmojiParam("Shy","/::$" ), new EmojiParam("Silent","/::X"), 
            new EmojiParam("Sleep","/::Z"), new EmojiParam("Cry","/::'("), 
            new EmojiParam("AwkWard","/::-|"),new EmojiParam("Angry", "/::@"), 
            new EmojiParam("Tongue","/::P" ),new EmojiParam("Grin", "/::D" ),
            new EmojiParam("Surprise","/::O" ), new EmojiParam("Frown", "/::("), 
            new EmojiParam("Ruthless","/::+"),new EmojiParam("Blush", "/:-b" ),
            new EmojiParam("Scream","/::Q"),new EmojiParam("Puke","/::T"),
            new EmojiParam("Titter","/:,@P"),new EmojiParam("Lovely","/:,@-D"),
            new EmojiParam("Puke","/::d"),new EmojiParam("Arrogant","/:,@o"),
            new EmojiParam("Sleepy","/:|-)"),new EmojiParam("Scared","/::!"),
            new EmojiParam("Sweat","/::L"),new EmojiParam("SillyGrin","/::>"),
            new EmojiParam("Leisurely","/::,@"),new EmojiParam("Fight","/:,@f"),
            new EmojiParam("Swear","/::-S"),new EmojiParam("Doubt","/:?"),
            new EmojiParam("Shh","/:,@x"),new EmojiParam("Dizzy","/:,@@"),
            new EmojiParam("Weak","/:,@!"),new EmojiParam("Skeleton","/:!!!"),
            new EmojiParam("Knock","/:xx"),new EmojiParam("Bye","/:bye"),
            new EmojiParam("WipeSweat","/:wipe"),new EmojiParam("PickNose","/:dig"),
            new EmojiParam("HandClap","/:handclap"),new EmojiParam("Snicker","/:B-)"),
            new EmojiParam("LeftHum","/:<@"),new EmojiParam("RightHum","/:@>"),
            new EmojiParam("Yawn","/::-O"),new EmojiParam("Despise","/:>-|"),
            new EmojiParam("Grievance","/:P-("),new EmojiParam("GoingToCry","/::'|"),
            new EmojiParam("Jesuitry","/:X-)"),new EmojiParam("Sweet","/::*"),
            new EmojiParam("Poor","/:8*"),new EmojiParam("KitchenKnife","/:pd"),
            new EmojiParam("WaterMelon","/:<W>"),new EmojiParam("Beer","/:beer"),
            new EmojiParam("BasketBall","/:basketb"),new EmojiParam("PingPong","/:oo"),
            new EmojiParam("Coffee","/:coffee"),new EmojiParam("Pig","/:pig"),
            new EmojiParam("Rose","/:rose"),new EmojiParam("Fade","/:fade"),
            new EmojiParam("ShowLove","/:showlove"),new EmojiParam("Heart","/:heart"),
            new EmojiParam("Break","/:break"),new EmojiParam("Cake","/:cake")
        };
        /// <summary>
        /// Images for this table load from /Images/Weibo/Emoji/, and lookups by Tag index follow
        /// this array's order.
        /// </summary>
        public EmojiParam[] WeiboEmojis = new EmojiParam[]
        {
            //微博
            new EmojiParam("Smile","/::)" ), new EmojiParam("Grimace", "/::~" ),
            new EmojiParam("Drool","/::B" ),new EmojiParam("Scowl", "/::|" ),
            new EmojiParam("GoodGuy","/:8-)" ),new EmojiParam("Sob","/::<"), 
            new EmojiParam("Shy","/::$" ), new EmojiParam("Silent","/::X"), 
            new EmojiParam("Sleep","/::Z"), new EmojiParam("Cry","/::'("), 
            new EmojiParam("AwkWard","/::-|"),new EmojiParam("Angry", "/::@"), 
            new EmojiParam("Tongue","/::P" ),new EmojiParam("Grin", "/::D" ),
            new EmojiParam("Surprise","/::O" ), new EmojiParam("Frown", "/::("), 
            new EmojiParam("Ruthless","/::+"),new EmojiParam("Blush", "/:-b" ),
            new EmojiParam("Scream","/::Q"),new EmojiParam("Puke","/::T"),
            new EmojiParam("Titter","/:,@P"),new EmojiParam("Lovely","/:,@-D"),
            new EmojiParam("Puke","/::d"),new EmojiParam("Arrogant","/:,@o"),
            new EmojiParam("Sleepy","/:|-)"),new EmojiParam("Scared","/::!"),
            new EmojiParam("Sweat","/::L"),new EmojiParam("SillyGrin","/::>"),
            new EmojiParam("Leisurely","/::,@"),new EmojiParam("Fight","/:,@f"),
            new EmojiParam("Swear","/::-S"),new EmojiParam("Doubt","/:?"),
            new EmojiParam("Shh","/:,@x"),new EmojiParam("Dizzy","/:,@@"),
            new EmojiParam("Weak","/:,@!"),new EmojiParam("Skeleton","/:!!!"),
            new EmojiParam("Knock","/:xx"),new EmojiParam("Bye","/:bye"),
            new EmojiParam("WipeSweat","/:wipe"),new EmojiParam("PickNose","/:dig"),
            new EmojiParam("HandClap","/:handclap"),new EmojiParam("Snicker","/:B-)"),
            new EmojiParam("LeftHum","/:<@"),new EmojiParam("RightHum","/:@>"),
            new EmojiParam("Yawn","/::-O"),new EmojiParam("Despise","/:>-|"),
            new EmojiParam("Grievance","/:P-("),new EmojiParam("GoingToCry","/::'|"),
            new EmojiParam("Jesuitry","/:X-)"),new EmojiParam("Sweet","/::*"),
            new EmojiParam("Poor","/:8*"),new EmojiParam("KitchenKnife","/:pd"),
            new EmojiParam("WaterMelon","/:<W>"),new EmojiParam("Beer","/:beer"),
            new EmojiParam("BasketBall","/:basketb"),new EmojiParam("PingPong","/:oo"),
            new EmojiParam("Coffee","/:coffee"),new EmojiParam("Pig","/:pig"),
            new EmojiParam("Rose","/:rose"),new EmojiParam("Fade","/:fade"),
            new EmojiParam("ShowLove","/:showlove"),new EmojiParam("Heart","/:heart"),
            new EmojiParam("Break","/:break"),new EmojiParam("Cake","/:cake")
        };

        /// <summary>
        /// Selects the table. Any value not handled in the switches falls back to the Wechat table
        /// and folder.
        /// </summary>
        public enum EmojiType
        {
            Wechat,
            QQ,
            Weibo
        };

        /// <summary>
        /// The fields are assigned before InitEmojiPanel because it reads _emojiType.
        /// InitializeComponent must run first so that lbEmojiTip and wpContent exist.
        /// </summary>
        public EmojiDlg(TextBox tbText, Button btn,bool sendText ,EmojiType type)
        {
            _dstTextBox = tbText;
            _btnEmoji = btn;
            IsSendText = sendText;
            _emojiType = type;
            InitializeComponent();
            InitEmojiPanel();
            Loaded += EmojiDlg_Loaded;
            Unloaded += EmojiDlg_Unloaded;  
            Deactivated += EmojiDlg_Deactivated;
        }

        /// <summary>
        /// Positioning is done in Loaded because ActualWidth and ActualHeight are only known after
        /// layout.
        /// </summary>
        private void EmojiDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if(_btnEmoji!=null)
            {
                // PointToScreen returns device pixels, and TransformFromDevice converts them to
                // WPF units. For example, at 150% scaling a screen point of (300,150) becomes
                // (200,100). Global.MainWndHadle must already be shown so it has a presentation
                // source.
                Point origin = PresentationSource.FromVisual(Global.MainWndHadle).CompositionTarget.TransformFromDevice.Transform(Global.MainWndHadle.PointToScreen(new Point(0d, 0d)));
                // Adds the button's offset inside the main window to that origin, giving the
                // button's top-left corner in screen units. TransformToAncestor requires the
                // button to lie inside the main window's visual tree.
                Point pt=_btnEmoji.TransformToAncestor(Global.MainWndHadle ).Transform(origin);
                // Centers the dialog horizontally on the button. For example, with the button at
                // x=500 and 35 wide and the dialog 400 wide, Left = 500 - (400-35)/2 = 317.5.
                Left = pt.X - (this.ActualWidth - _btnEmoji.ActualWidth) / 2;
                // Puts the dialog's bottom edge on the button's top edge, so it opens directly
                // above the button.
                Top = pt.Y - this.ActualHeight;
            }
            else
            {
                // Uses the dialog's Width and Height rather than its Actual values. For example,
                // with the main window at Left=100 and 1000 wide and the dialog 400 wide, Left =
                // 100 + 300 = 400.
                Left = Global.MainWndHadle.Left + (Global.MainWndHadle.ActualWidth - this.Width) / 2;
                Top = Global.MainWndHadle.Top + (Global.MainWndHadle.ActualHeight - this.Height) / 2;
            }
        }

        private void EmojiDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        

        /// <summary>
        /// Each call appends a full set of buttons to wpContent without clearing it, and it also
        /// sets the tip label for the chosen table.
        /// </summary>
        public void InitEmojiPanel()
        {
            // Running index that becomes each button's Tag. It must equal the entry's position in
            // emojis.
            int i = 0;
            EmojiParam[] emojis = WechatEmojis;
            // Image folder name. It must agree with the array chosen just below, or the pictures
            // would not match the inserted codes.
            string emojiType = "Wechat";
            switch(_emojiType)
            {
                // The tip label combines two localized strings as "summary (platform)".
                case EmojiType.Wechat:lbEmojiTip.Content = string.Format("{0} ({1})", 
                        LangLibrary.Language.GetText(LangKey.summarize),LangLibrary.Language.GetText(LangKey.wechat));break;
                case EmojiType.QQ:emojis = QQEmojis;emojiType = "QQ";
                    lbEmojiTip.Content =string.Format("{0} ({1})",
                        LangLibrary.Language.GetText(LangKey.summarizeQq),LangLibrary.Language.GetText(LangKey.qq)) ;break;
                case EmojiType.Weibo:emojis = WeiboEmojis;emojiType = "Weibo";
                    lbEmojiTip.Content =string.Format("{0} ({1})",
                        LangLibrary.Language.GetText(LangKey.summarizeWeibo),LangLibrary.Language.GetText(LangKey.weibo)) ;break;
            }
            foreach (var emoji in emojis )
            {
                ImageButton btn = new ImageButton();
                btn.Width = 35;
                btn.Height = 35;
                // The style is looked up once per button. The key must resolve from this window's
                // or the application's resources, or FindResource throws.
                Style style = (Style)FindResource("WechatEmojiButtonStyle");
                btn.Style = style;
                // For example, the Wechat table's Smile entry builds
                // "/Images/Wechat/Emoji/Smile.png", which Global.ASSEMBLY_RESOURCE turns into the
                // URI string.
                Uri uri = new Uri(Global.ASSEMBLY_RESOURCE("/Images/" + emojiType + "/Emoji/"+emoji.Name+".png"));
                // One bitmap serves the normal, hover and pressed states, so any hover or press
                // feedback comes from the style, not from the image.
                btn.NormalImage = btn.HoverImage = btn.PressedImage = new BitmapImage(uri);
                // The index is stored on the button so the click handler can find the entry
                // without capturing it.
                btn.Tag = i;
                btn.Click += Btn_Click;
                wpContent.Children.Add(btn);
                i++;
            }
        }

        /// <summary>
        /// Inserts the clicked entry's Value at the caret or over the current selection, then moves
        /// the caret past it. The dialog stays open for further picks.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
                return;

            // Tag holds a boxed int set in InitEmojiPanel, and Convert.ToInt32 unboxes it.
            int index = Convert.ToInt32(btn.Tag);
            string text = _dstTextBox.Text;
            int selectionStart = _dstTextBox.SelectionStart;
            int selectionLength = _dstTextBox.SelectionLength;
            // Must repeat the same table choice as InitEmojiPanel. Otherwise the Tag index would
            // point into a different array.
            var emojis = WechatEmojis;
            switch (_emojiType)
            {
                case EmojiType.QQ: emojis = QQEmojis; break;
                case EmojiType.Weibo: emojis = WeiboEmojis; break;            
            }
            // With no selection, the code is inserted at the caret. For example, text "ab" with
            // the caret at 1 and Value "/::)" gives "a/::)b".
            if (selectionLength == 0)
            {
                _dstTextBox.Text = text.Insert(selectionStart,emojis[index].Value);
            }
            else
            {
                // A selection is replaced. For example, "hello" with start 1 and length 3 loses
                // "ell" to give "ho", which becomes "h/::)o".
                _dstTextBox.Text = text.Remove(selectionStart, selectionLength).Insert(selectionStart, emojis[index].Value);
            }
            // Assigning Text discards the caret position, so it is put back just after the insert.
            // In the example, 1 + 4 = 5.
            _dstTextBox.SelectionStart = selectionStart + emojis[index].Value.Length;
        }

        /// <summary>
        /// Deactivated fires when the user clicks outside the popup. The handler unsubscribes first
        /// so the close it triggers cannot schedule a second close.
        /// </summary>
        private void EmojiDlg_Deactivated(object sender, EventArgs e)
        {
            this.Deactivated -= new EventHandler(EmojiDlg_Deactivated);
            // Closing is deferred through a worker thread that posts back to the dispatcher, so
            // Close runs after this Deactivated handler has returned rather than inside it.
            System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(ThreadClose));
            t.Start();
        }

        /// <summary>
        /// Runs on the worker thread. BeginInvoke queues Close onto the UI thread that owns the
        /// window and returns immediately.
        /// </summary>
        void ThreadClose( )
        {
            //跨线程调用
            Application.Current.Dispatcher.BeginInvoke( new Action( () => {this.Close();}));
        }

    }
}
