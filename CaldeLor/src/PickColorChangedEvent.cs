/*
 * Declares a delegate type for methods that take one WPF Color and return nothing.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Configuration.Assemblies;
using System.Runtime.CompilerServices;

namespace CaldeLor
{
    public delegate void PickColorChangedEvent(System.Windows.Media.Color color);
}
