/*
 * Builds a function page whose constructor loads the XAML layout and then fills the SkpFuction
 * panel with three image-and-text buttons, labelled MT, TGL and DKS. Each button gets the same
 * style and image path.
 */
using CaldeLor.Draw;
using System.Windows;
using System.Windows.Controls;
using CaldeLor.Pages;
using CaldeLor.HyperDrive;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageHighFunction.xaml 的交互逻辑
    /// </summary>
    public partial class PageHighFunction : PageStroke
    {
        public PageHighFunction(Point startPoint)
        {
            // This call must come before InitPage, because it creates SkpFuction from the XAML.
            InitializeComponent();
            InitPage();
        }

        public void InitPage()
        {
            Button btn=new Button();
            // FindResource throws if the key is missing from every reachable resource dictionary.
            btn.Style = (Style)this.FindResource("ImgTextBtnStyle");
            btn.Tag = "/Images/AddTips.png";
            btn.Content = "MT功能";
            // Children keeps insertion order, so the buttons appear as MT, TGL, DKS.
            this.SkpFuction.Children.Add(btn);
            Button btnTgl = new Button();
            btnTgl.Style = (Style)this.FindResource("ImgTextBtnStyle");
            btnTgl.Tag = "/Images/AddTips.png";
            btnTgl.Content = "TGL功能";
            this.SkpFuction.Children.Add(btnTgl);
            Button btnDks = new Button();
            btnDks.Style = (Style)this.FindResource("ImgTextBtnStyle");
            btnDks.Tag = "/Images/AddTips.png";
            btnDks.Content = "DKS";
            this.SkpFuction.Children.Add(btnDks);
        }

    }
}
