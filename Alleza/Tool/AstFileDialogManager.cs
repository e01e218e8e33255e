/*
 * Shows a modal open or save file dialog with a title, a filter chosen from the enum and an
 * optional starting folder, then returns the chosen path. Both methods build the dialog the same
 * way and differ only in the dialog type.
 */
using System.Windows.Forms;

namespace Alleza.Tool
{
	public class AstFileDialogManager
	{
		public enum DialogFilterContents
		{
			///<summary>全ファイル</summary>
			AllFile,
			///<summary>mdbファイル</summary>
			MdbFile,
			///<summary>CSVファイル</summary>
			CsvFile,
			///<summary>Exeファイル</summary>
			ExeFile,
			///<summary>LZHファイル</summary>
			LzhFile,
			///<summary>Zipファイル</summary>
			ZipFile
		}

		public static string GetOpenFileName( string title, DialogFilterContents filter, string initialDirectory )
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = title;

			// AllFile sets an empty Filter, which leaves the type list empty so every file is
			// listed. Each other value maps to one description|pattern pair.
			switch( filter )
			{
				case DialogFilterContents.AllFile:
					dialog.Filter = "";
					break;
				case DialogFilterContents.MdbFile:
					dialog.Filter = "データファイル(*.mdb)|*.mdb";
					break;
				case DialogFilterContents.CsvFile:
					dialog.Filter = "CSVファイル(*.csv)|*.csv";
					break;
				case DialogFilterContents.ExeFile:
					dialog.Filter = "Exeファイル(*.exe)|*.exe";
					break;
				case DialogFilterContents.LzhFile:
					dialog.Filter = "LZHファイル(*.lzh)|*.lzh";
					break;
				case DialogFilterContents.ZipFile:
					dialog.Filter = "Zipファイル(*.zip)|*.zip";
					break;
			}
			
			// An empty string keeps the dialog's default starting folder.
			if (initialDirectory!="")
			{
				dialog.InitialDirectory = initialDirectory;
			}

			// The DialogResult is not checked, so a cancelled dialog returns FileName's empty
			// default, and callers must treat "" as no choice.
			dialog.ShowDialog();
			return dialog.FileName;
		}

		public static string GetSaveFileName( string title, DialogFilterContents filter, string initialDirectory )
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = title;

			switch( filter )
			{
				case DialogFilterContents.AllFile:
					dialog.Filter = "";
					break;
				case DialogFilterContents.MdbFile:
					dialog.Filter = "データファイル(*.mdb)|*.mdb";
					break;
				case DialogFilterContents.CsvFile:
					dialog.Filter = "CSVファイル(*.csv)|*.csv";
					break;
				case DialogFilterContents.ExeFile:
					dialog.Filter = "Exeファイル(*.exe)|*.exe";
					break;
				case DialogFilterContents.LzhFile:
					dialog.Filter = "LZHファイル(*.lzh)|*.lzh";
					break;
				case DialogFilterContents.ZipFile:
					dialog.Filter = "Zipファイル(*.zip)|*.zip";
					break;
			}
			
			if (initialDirectory!="")
			{
				dialog.InitialDirectory = initialDirectory;
			}

			dialog.ShowDialog();
			return dialog.FileName;
		}
	}
}
