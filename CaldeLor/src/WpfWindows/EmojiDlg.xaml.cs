/*
 * Shows a popup grid of emoji image buttons for one of three sets and writes the chosen emoji's
 * text code into a target text box. A constructor stores the target box, the anchor button and the
 * set type, then InitEmojiPanel builds one button per array entry and tags each with its array
 * index. Btn_Click reads that index back and looks it up in the array chosen by the same
 * EmojiType, so the panel and the lookup must keep using the same array. On Loaded the window
 * places itself above the anchor button or centers on the main window, and it closes itself when
 * it loses activation.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace CaldeLor.WPFWindows
{
    public partial class EmojiDlg : Window
    {
        /// <summary>
        /// Selects the emoji array, the image folder under Images and the tip label text in
        /// InitEmojiPanel, and the lookup array in Btn_Click.
        /// </summary>
        public enum EMOJI_TYPE
        {
            Wechat = 0,
            QQ,
            Weibo
        }

        /// <summary>
        /// Pairs a picture with its text code: name is the PNG file name in the set's Emoji image
        /// folder, and value is the string inserted into the target text box when that picture is
        /// clicked.
        /// </summary>
        public struct EmojiParam
        {
            public string name;
            public string value;

            public EmojiParam(string _name, string _value)
            {
                this.name = _name;
                this.value = _value;
            }
        }

        /// <summary>
        /// Order matters: a button's Tag is its index in this array, and Btn_Click uses that index
        /// to pick value, so inserting or removing an entry shifts which code every later button
        /// inserts.
        /// </summary>
        public EmojiParam[] WechatEmojis = new EmojiParam[]
        {
            new EmojiParam("Smile"     , "/::)"),
            new EmojiParam("Grimace"   , "/::~"),
            new EmojiParam("Drool"     , "/::B"),
            new EmojiParam("Scowl"     , "/::|"),
            new EmojiParam("GoodGuy"   , "/:8-)"),
            new EmojiParam("Sob"       , "/::<"),
            new EmojiParam("Shy"       , "/::$"),
            new EmojiParam("Silent"    , "/::X"),
            new EmojiParam("Sleep"     , "/::Z"),
            new EmojiParam("Cry"       , "/::'("),
            new EmojiParam("AwkWard"   , "/::-|"),
            new EmojiParam("Angry"     , "/::@"),
            new EmojiParam("Tongue"    , "/::P"),
            new EmojiParam("Grin"      , "/::D"),
            new EmojiParam("Surprise"  , "/::O"),
            new EmojiParam("Frown"     , "/::("),
            new EmojiParam("Ruthless"  , "/::+"),
            new EmojiParam("Blush"     , "/:--b"),
            new EmojiParam("Scream"    , "/::Q"),
            new EmojiParam("Puke"      , "/::T"),
            new EmojiParam("Titter"    , "/:,@P"),
            new EmojiParam("Lovely"    , "/:,@-D"),
            new EmojiParam("Puke"      , "/::d"),
            new EmojiParam("Arrogant"  , "/:,@o"),
            new EmojiParam("Sleepy"    , "/:|-)"),
            new EmojiParam("Scared"    , "/::!"),
            new EmojiParam("Sweat"     , "/::L"),
            new EmojiParam("SillyGrin" , "/::>"),
            new EmojiParam("Leisurely" , "/::,@"),
            new EmojiParam("Fight"     , "/:,@f"),
            new EmojiParam("Swear"     , "/::-S"),
            new EmojiParam("Doubt"     , "/:?"),
            new EmojiParam("Shh"       , "/:,@x"),
            new EmojiParam("Dizzy"     , "/:,@@"),
            new EmojiParam("Weak"      , "/:,@!"),
            new EmojiParam("Skeleton"  , "/:!!!"),
            new EmojiParam("Knock"     , "/:xx"),
            new EmojiParam("Bye"       , "/:bye"),
            new EmojiParam("WipeSweat" , "/:wipe"),
            new EmojiParam("PickNose"  , "/:dig"),
            new EmojiParam("HandClap"  , "/:handclap"),
            new EmojiParam("Snicker"   , "/:B-)"),
            new EmojiParam("LeftHum"   , "/:<@"),
            new EmojiParam("RightHum"  , "/:@>"),
            new EmojiParam("Yawn"      , "/::-O"),
            new EmojiParam("Despise"   , "/:>-|"),
            new EmojiParam("Grievance" , "/:P-("),
            new EmojiParam("GoingToCry", "/::'|"),
            new EmojiParam("Jesuitry"  , "/:X-)"),
            new EmojiParam("Sweet"     , "/::*"),
            new EmojiParam("Poor"      , "/:8*"),
            new EmojiParam("KitchenKnife", "/:pd"),
            new EmojiParam("WaterMelon", "/:<W>"),
            new EmojiParam("Beer"      , "/:beer"),
            new EmojiParam("BasketBall", "/:basketb"),
            new EmojiParam("PingPong"  , "/:oo"),
            new EmojiParam("Coffee"    , "/:coffee"),
            new EmojiParam("Pig"       , "/:pig"),
            new EmojiParam("Rose"      , "/:rose"),
            new EmojiParam("Fade"      , "/:fade"),
            new EmojiParam("ShowLove"  , "/:showlove"),
            new EmojiParam("Heart"     , "/:heart"),
            new EmojiParam("Break"     , "/:break"),
            new EmojiParam("Cake"      , "/:cake")
        };
        /// <summary>
        /// Same entries in the same order as WechatEmojis except for the Blush code; the QQ buttons
        /// load their pictures from the QQ image folder.
        /// </summary>
        public EmojiParam[] QQEmojis = new EmojiParam[]
        {
            new EmojiParam("Smile"     , "/::)"),
            new EmojiParam("Grimace"   , "/::~"),
            new EmojiParam("Drool"     , "/::B"),
            new EmojiParam("Scowl"     , "/::|"),
            new EmojiParam("GoodGuy"   , "/:8-)"),
            new EmojiParam("Sob"       , "/::<"),
            new EmojiParam("Shy"       , "/::$"),
            new EmojiParam("Silent"    , "/::X"),
            new EmojiParam("Sleep"     , "/::Z"),
            new EmojiParam("Cry"       , "/::'("),
            new EmojiParam("AwkWard"   , "/::-|"),
            new EmojiParam("Angry"     , "/::@"),
            new EmojiParam("Tongue"    , "/::P"),
            new EmojiParam("Grin"      , "/::D"),
            new EmojiParam("Surprise"  , "/::O"),
            new EmojiParam("Frown"     , "/::("),
            new EmojiParam("Ruthless"  , "/::+"),
            new EmojiParam("Blush"     , "/:-b"),
            new EmojiParam("Scream"    , "/::Q"),
            new EmojiParam("Puke"      , "/::T"),
            new EmojiParam("Titter"    , "/:,@P"),
            new EmojiParam("Lovely"    , "/:,@-D"),
            new EmojiParam("Puke"      , "/::d"),
            new EmojiParam("Arrogant"  , "/:,@o"),
            new EmojiParam("Sleepy"    , "/:|-)"),
            new EmojiParam("Scared"    , "/::!"),
            new EmojiParam("Sweat"     , "/::L"),
            new EmojiParam("SillyGrin" , "/::>"),
            new EmojiParam("Leisurely" , "/::,@"),
            new EmojiParam("Fight"     , "/:,@f"),
            new EmojiParam("Swear"     , "/::-S"),
            new EmojiParam("Doubt"     , "/:?"),
            new EmojiParam("Shh"       , "/:,@x"),
            new EmojiParam("Dizzy"     , "/:,@@"),
            new EmojiParam("Weak"      , "/:,@!"),
            new EmojiParam("Skeleton"  , "/:!!!"),
            new EmojiParam("Knock"     , "/:xx"),
            new EmojiParam("Bye"       , "/:bye"),
            new EmojiParam("WipeSweat" , "/:wipe"),
            new EmojiParam("PickNose"  , "/:dig"),
            new EmojiParam("HandClap"  , "/:handclap"),
            new EmojiParam("Snicker"   , "/:B-)"),
            new EmojiParam("LeftHum"   , "/:<@"),
            new EmojiParam("RightHum"  , "/:@>"),
            new EmojiParam("Yawn"      , "/::-O"),
            new EmojiParam("Despise"   , "/:>-|"),
            new EmojiParam("Grievance" , "/:P-("),
            new EmojiParam("GoingToCry", "/::'|"),
            new EmojiParam("Jesuitry"  , "/:X-)"),
            new EmojiParam("Sweet"     , "/::*"),
            new EmojiParam("Poor"      , "/:8*"),
            new EmojiParam("KitchenKnife", "/:pd"),
            new EmojiParam("WaterMelon", "/:<W>"),
            new EmojiParam("Beer"      , "/:beer"),
            new EmojiParam("BasketBall", "/:basketb"),
            new EmojiParam("PingPong"  , "/:oo"),
            new EmojiParam("Coffee"    , "/:coffee"),
            new EmojiParam("Pig"       , "/:pig"),
            new EmojiParam("Rose"      , "/:rose"),
            new EmojiParam("Fade"      , "/:fade"),
            new EmojiParam("ShowLove"  , "/:showlove"),
            new EmojiParam("Heart"     , "/:heart"),
            new EmojiParam("Break"     , "/:break"),
            new EmojiParam("Cake"      , "/:cake")
        };
        /// <summary>
        /// Matches QQEmojis entry by entry; its pictures come from the Weibo image folder.
        /// </summary>
        public EmojiParam[] WeiboEmojis = new EmojiParam[]
        {
            new EmojiParam("Smile"     , "/::)"),
            new EmojiParam("Grimace"   , "/::~"),
            new EmojiParam("Drool"     , "/::B"),
            new EmojiParam("Scowl"     , "/::|"),
            new EmojiParam("GoodGuy"   , "/:8-)"),
            new EmojiParam("Sob"       , "/::<"),
            new EmojiParam("Shy"       , "/::$"),
            new EmojiParam("Silent"    , "/::X"),
            new EmojiParam("Sleep"     , "/::Z"),
            new EmojiParam("Cry"       , "/::'("),
            new EmojiParam("AwkWard"   , "/::-|"),
            new EmojiParam("Angry"     , "/::@"),
            new EmojiParam("Tongue"    , "/::P"),
            new EmojiParam("Grin"      , "/::D"),
            new EmojiParam("Surprise"  , "/::O"),
            new EmojiParam("Frown"     , "/::("),
            new EmojiParam("Ruthless"  , "/::+"),
            new EmojiParam("Blush"     , "/:-b"),
            new EmojiParam("Scream"    , "/::Q"),
            new EmojiParam("Puke"      , "/::T"),
            new EmojiParam("Titter"    , "/:,@P"),
            new EmojiParam("Lovely"    , "/:,@-D"),
            new EmojiParam("Puke"      , "/::d"),
            new EmojiParam("Arrogant"  , "/:,@o"),
            new EmojiParam("Sleepy"    , "/:|-)"),
            new EmojiParam("Scared"    , "/::!"),
            new EmojiParam("Sweat"     , "/::L"),
            new EmojiParam("SillyGrin" , "/::>"),
            new EmojiParam("Leisurely" , "/::,@"),
            new EmojiParam("Fight"     , "/:,@f"),
            new EmojiParam("Swear"     , "/::-S"),
            new EmojiParam("Doubt"     , "/:?"),
            new EmojiParam("Shh"       , "/:,@x"),
            new EmojiParam("Dizzy"     , "/:,@@"),
            new EmojiParam("Weak"      , "/:,@!"),
            new EmojiParam("Skeleton"  , "/:!!!"),
            new EmojiParam("Knock"     , "/:xx"),
            new EmojiParam("Bye"       , "/:bye"),
            new EmojiParam("WipeSweat" , "/:wipe"),
            new EmojiParam("PickNose"  , "/:dig"),
            new EmojiParam("HandClap"  , "/:handclap"),
            new EmojiParam("Snicker"   , "/:B-)"),
            new EmojiParam("LeftHum"   , "/:<@"),
            new EmojiParam("RightHum"  , "/:@>"),
            new EmojiParam("Yawn"      , "/::-O"),
            new EmojiParam("Despise"   , "/:>-|"),
            new EmojiParam("Grievance" , "/:P-("),
            new EmojiParam("GoingToCry", "/::'|"),
            new EmojiParam("Jesuitry"  , "/:X-)"),
            new EmojiParam("Sweet"     , "/::*"),
            new EmojiParam("Poor"      , "/:8*"),
            new EmojiParam("KitchenKnife", "/:pd"),
            new EmojiParam("WaterMelon", "/:<W>"),
            new EmojiParam("Beer"      , "/:beer"),
            new EmojiParam("BasketBall", "/:basketb"),
            new EmojiParam("PingPong"  , "/:oo"),
            new EmojiParam("Coffee"    , "/:coffee"),
            new EmojiParam("Pig"       , "/:pig"),
            new EmojiParam("Rose"      , "/:rose"),
            new EmojiParam("Fade"      , "/:fade"),
            new EmojiParam("ShowLove"  , "/:showlove"),
            new EmojiParam("Heart"     , "/:heart"),
            new EmojiParam("Break"     , "/:break"),
            new EmojiParam("Cake"      , "/:cake")
        };

        /// <summary>
        /// Defaults to Wechat, which is the set the parameterless constructor shows; it is read
        /// both when building the panel and when a button is clicked.
        /// </summary>
        private EMOJI_TYPE EmojiType = EMOJI_TYPE.Wechat;
        /// <summary>
        /// Text box that receives the codes; only the four-argument constructor sets it, and
        /// Btn_Click writes into it on every click.
        /// </summary>
        TextBox dstTextBox;
        /// <summary>
        /// Anchor for placement: when set, the dialog opens centered above it; when null, the
        /// dialog is centered on the main window.
        /// </summary>
        Button  btnEmoji;
        public bool SendText;

        /// <summary>
        /// Builds the panel with the default Wechat set and no target box or anchor, so placement
        /// falls back to centering on the main window.
        /// </summary>
        public EmojiDlg()
        {
            InitializeComponent();

            this.InitEmojiPanel();

            Loaded   += EmojiDlg_Loaded;
            Unloaded += EmojiDlg_Unloaded;
            Deactivated += EmojiDlg_Deactivated;
        }

        /// <summary>
        /// Stores the target, anchor and set before InitializeComponent and InitEmojiPanel, because
        /// InitEmojiPanel reads EmojiType to choose the array, folder and tip; setting the type
        /// afterwards would leave the Wechat buttons in place.
        /// </summary>
        public EmojiDlg(TextBox tbText, Button btn, bool sendText, EMOJI_TYPE type)
        {
            this.dstTextBox = tbText;
            this.btnEmoji = btn;
            this.SendText = sendText;
            EmojiType = type;

            InitializeComponent();

            this.InitEmojiPanel();

            Loaded   += EmojiDlg_Loaded;
            Unloaded += EmojiDlg_Unloaded;
            Deactivated += EmojiDlg_Deactivated;
        }

        /// <summary>
        /// Runs once the window has been laid out, so ActualWidth and ActualHeight hold real sizes
        /// for the placement math.
        /// </summary>
        private void EmojiDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (btnEmoji != null)
            {
                // Maps the button's top-left corner into main-window coordinates and offsets it by
                // the main window's screen origin, giving the button's position on screen.
                Point position = btnEmoji.TransformToAncestor(Global.mainWnd).Transform(Global.mainWnd.PointToScreen(new Point(0, 0)));
                // Centers the dialog horizontally over the button; for example, a button at X 500
                // that is 40 wide with a 400-wide dialog gives Left = 500 - (400 - 40) / 2 = 320.
                this.Left = position.X - (this.ActualWidth - btnEmoji.ActualWidth) / 2;
                // Puts the dialog's bottom edge on the button's top edge, so it opens just above
                // the button.
                this.Top  = position.Y - this.ActualHeight;
            }
            else
            {
                // Without an anchor, centers the dialog on the main window; for example, main
                // window Left 100 and width 1000 with a dialog width of 400 gives Left = 100 +
                // (1000 - 400) / 2 = 400.
                Left = Global.mainWnd.Left + (Global.mainWnd.ActualWidth - this.Width) / 2;
                Top  = Global.mainWnd.Top  + (Global.mainWnd.ActualHeight - this.Height) / 2;
            }
        }

        private void EmojiDlg_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public void InitEmojiPanel()
        {
            // Running index stored in each button's Tag; it equals the entry's position in the
            // chosen array.
            int pos = 0;
            // Wechat values are the defaults; the switch below overrides them only for QQ and
            // Weibo.
            EmojiParam[] emojis = WechatEmojis;
            string emojiPath    = "Wechat";

            // The Wechat tip text is set first and then replaced in the QQ and Weibo cases.
            this.lbEmojiTip.Content = string.Format("{0} ({1})", Global.currentLang.GetString(LANG_INDEX.L_EMOJI_TIP), 
                Global.currentLang.GetString(LANG_INDEX.L_EMOJI_FORMAT));

            switch(this.EmojiType)
            {
                case EMOJI_TYPE.Wechat:
                    break;
                case EMOJI_TYPE.QQ:
                    emojis    = QQEmojis;
                    emojiPath = "QQ";
                    this.lbEmojiTip.Content = string.Format("{0} ({1})", Global.currentLang.GetString(LANG_INDEX.L_EMOJI_QQ_TIP),
                        Global.currentLang.GetString(LANG_INDEX.L_EMOJI_QQ_FORMAT));
                    break;
                case EMOJI_TYPE.Weibo:
                    emojis    = WeiboEmojis;
                    emojiPath = "Weibo";
                    this.lbEmojiTip.Content = string.Format("{0} ({1})", Global.currentLang.GetString(LANG_INDEX.L_EMOJI_WEIBO_TIP),
                        Global.currentLang.GetString(LANG_INDEX.L_EMOJI_WEIBO_FORMAT));
                    break;
            }

            foreach (EmojiParam param in emojis)
            {
                ImageButton btn = new ImageButton();
                btn.Width = 35;
                btn.Height = 35;

                // FindResource throws if the key is not found among the element or application
                // resources, so WechatEmojiButtonStyle must exist; all three sets use this same
                // style.
                Style btnStyle = (Style)this.FindResource("WechatEmojiButtonStyle");
                btn.Style = btnStyle;

                // This pack URI points into the CaldeLor assembly's resources. emojiPath and
                // param.name must match the folder and file names exactly.
                Uri uri = new Uri(string.Format("pack://application:,,,/CaldeLor;component/Images/{0}/Emoji/{1}.png", emojiPath, param.name));
                // One bitmap is assigned to the normal, hover and pressed images alike.
                btn.PressedImage = btn.HoverImage = btn.NormalImage = new BitmapImage(uri);
                // Tag carries the array index that Btn_Click converts back to pick the code.
                btn.Tag   = pos;
                btn.Click += Btn_Click;
                // Buttons are added in array order, so the panel shows entries in the order they
                // are declared.
                wpContent.Children.Add(btn);
                pos++;
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null) return;

            // Tag was stored as an int in InitEmojiPanel, and Convert.ToInt32 turns it back into
            // the array index.
            int pos = Convert.ToInt32(btn.Tag);

            string srcText  = dstTextBox.Text;
            int selectStart = dstTextBox.SelectionStart;
            int selectLen   = dstTextBox.SelectionLength;
            // Picks the same array InitEmojiPanel used for this EmojiType, so the index refers to
            // the entry whose picture was clicked.
            EmojiParam[] emojis = WechatEmojis;
            switch (this.EmojiType)
            {
                case EMOJI_TYPE.Wechat:
                    emojis = WechatEmojis;
                    break;
                case EMOJI_TYPE.QQ:
                    emojis = this.QQEmojis;
                    break;
                case EMOJI_TYPE.Weibo:
                    emojis = this.WeiboEmojis;
                    break;
            }
            // With no selection, the code is inserted at the caret; for example, text abcd with
            // the caret at 2 becomes ab/::)cd for the Smile entry.
            if (selectLen == 0)
            {
                dstTextBox.Text = srcText.Insert(selectStart, emojis[pos].value);
            }
            else
            {
                // With a selection, the selected text is removed first and the code is inserted at
                // the selection's start; for example, abcd with start 1 and length 2 becomes
                // a/::)d.
                dstTextBox.Text = srcText.Remove(selectStart, selectLen).Insert(selectStart, emojis[pos].value);
            }
            // Assigning Text replaces the whole content, so the caret is put back right after the
            // inserted code: 2 + 4 = 6 in the first example and 1 + 4 = 5 in the second.
            dstTextBox.SelectionStart = selectStart + emojis[pos].value.Length;
        }

        /// <summary>
        /// Closes the dialog whenever it loses activation, for example when the user clicks another
        /// window.
        /// </summary>
        private void EmojiDlg_Deactivated(object sender, EventArgs e)
        {
            // Unhooks first so that a later deactivation during closing cannot start a second
            // close thread.
            this.Deactivated -= EmojiDlg_Deactivated;
            // Closing is handed to a worker thread that posts Close back to the UI dispatcher, so
            // the close runs after the Deactivated handler has returned rather than inside it.
            System.Threading.Thread thread = new System.Threading.Thread(ThreadClose);
            thread.Start();
        }

        private void ThreadClose()
        {
            // BeginInvoke queues the call on the application dispatcher without waiting, so the
            // worker thread ends right after posting it.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Close();
            }));
        }
    }
}
