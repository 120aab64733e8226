using System.Windows.Controls;

namespace UiLibrary
{
    /// <summary>
    /// One trigger travel button (Tr1, Tr2, ...) of the multi-trigger page; IsChosen marks the one
    /// the user picked.
    /// </summary>
    public class TriggerButton : Button
    {
        public bool IsChosen { get; set; }
    }
}
