/*
 * Selects the first ComboBox item that starts with the typed text, or the first item when the text
 * is empty.
 */
using System.Windows.Forms;

namespace Alleza.Tool
{
	public class AstControlManager
	{
		public static void SetComboBoxMatchingItem(ComboBox comboBox)
		{
			int newIndex;
			if (comboBox.Text=="") 
			{
				newIndex=(comboBox.Items.Count>0)?0:-1;
			}
			else 
			{
				newIndex=comboBox.FindString(comboBox.Text);
			}
			comboBox.SelectedIndex=newIndex;
		}
	}
}
