/*
 * Holds one program's display name, its path and the icon taken from that file. Changes are raised
 * through the base class's SetValue so that bound views refresh.
 */
using System.IO;

using System.Windows.Media;

namespace CaldeLor
{
	public class ProgrammInformation : ToolLibrary.NotificationBase
	{

		public ProgrammInformation()
		{
		}



		public ProgrammInformation( string programm, string path )
		{
			this.Programm = programm;
			this.ProgrammPath = path;
		}



		private string _programm;
		public string Programm
		{
			get { return _programm; }
			set 
			{
				this.SetValue( ref _programm, value, true, "Programm" );
			}
		}



		private string _programmPath;
		public string ProgrammPath
		{
			get { return _programmPath; }
			set
			{
				// The icon is loaded only when the path names an existing file; otherwise the
				// previous icon stays.
				if ( File.Exists( value ) )
				{
					this.ImgIcon = ToolLibrary.FileOperator.GetIcon( value );
				}
				this.SetValue( ref _programmPath, value, true, "ProgrammPath" );
			}
		}





		private ImageSource _imgIcon;
		public ImageSource ImgIcon
		{
			get { return _imgIcon; }
			set 
			{
				this.SetValue( ref _imgIcon, value, true, "ImgIcon" );
			}
		}
	}
}
