/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.UserCtrl {
	/// <summary>
	/// LoadingAnimation.xaml 的交互逻辑
	/// </summary>
	public partial class LoadingAnimation : UserControl {
		public LoadingAnimation() {
			this.InitializeComponent();
		}
	}
}
