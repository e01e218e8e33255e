// Stand-in for the outside IP address control GuiLib.IPTextBox, which can't be had here.
// Only the members NetConfig uses: four octet boxes, Text as "a.b.c.d" ("..." when all four
// are empty), setting Text fills the boxes, and ToolTipText.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GuiLib
{
	public class IPTextBox : UserControl
	{
		private TextBox[] m_octet = new TextBox[4];
		private ToolTip m_toolTip = new ToolTip();
		private string mstrToolTipText = "";

		public IPTextBox()
		{
			for (int i = 0; i < 4; i++)
			{
				m_octet[i] = new TextBox();
				m_octet[i].MaxLength = 3;
				m_octet[i].TextAlign = HorizontalAlignment.Center;
			}
			this.Controls.AddRange(m_octet);
			this.Size = new Size(128, 18);
		}

		/// <summary>"a.b.c.d"; setting it fills the four boxes in order.</summary>
		public override string Text
		{
			get
			{
				return m_octet[0].Text + "." + m_octet[1].Text + "." + m_octet[2].Text + "." + m_octet[3].Text;
			}
			set
			{
				string[] parts = (value == null ? "" : value).Split('.');
				for (int i = 0; i < 4; i++)
				{
					m_octet[i].Text = (i < parts.Length) ? parts[i] : "";
				}
			}
		}

		public string ToolTipText
		{
			get { return mstrToolTipText; }
			set
			{
				mstrToolTipText = value;
				for (int i = 0; i < 4; i++)
				{
					m_toolTip.SetToolTip(m_octet[i], value);
				}
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int w = this.ClientSize.Width / 4;
			for (int i = 0; i < 4; i++)
			{
				m_octet[i].SetBounds(i * w, 0, w - 2, this.ClientSize.Height);
			}
		}
	}
}
