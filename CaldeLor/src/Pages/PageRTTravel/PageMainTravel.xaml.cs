/*
 * Code-behind for a WPF page whose constructor only loads the XAML-defined content; it adds no
 * behaviour beyond what the markup declares.
 */
using CaldeLor.Controlers;
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using ToolLibrary;
using static ToolLibrary.LogHelper;

namespace CaldeLor.Pages.PageRTTravel
{
    /// <summary>
    /// PageMainTravel.xaml 的交互逻辑
    /// </summary>
    public partial class PageMainTravel : Page
    {
        public PageMainTravel()
        {
            InitializeComponent();
        }
    }
}
