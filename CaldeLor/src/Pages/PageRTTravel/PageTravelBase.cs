/*
 * An empty class: its only member is a parameterless constructor that does nothing, and it holds
 * no state.
 */
using CaldeLor.Controlers;
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using ToolLibrary;
using static ToolLibrary.LogHelper;
using static CaldeLor.MainWindow;

namespace CaldeLor.Pages.PageRTTravel
{
    public class PageTravelBase
    {
        public PageTravelBase()
        {

        }
    }
}
