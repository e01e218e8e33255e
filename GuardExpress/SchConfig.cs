/*
 * A modal dialog for editing the monitoring schedule held in m_main.pSys.m_schdule: four day types
 * (weekday, Saturday, Sunday, holiday), each with an on/off flag and a from/to time, plus a list
 * of holiday dates. On load, the form copies the schedule into its controls. The user then edits
 * the controls only, and nothing is written back until the register button is pressed. Register
 * copies every control back into the schedule, calls SaveSchdule and closes the form with OK.
 * Cancel closes without touching the schedule.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GuardExpress
{
	public class SchConfig : System.Windows.Forms.Form
	{
		/// <summary>
		/// Owner whose pSys.m_schdule is read on load and overwritten on register; it is set once,
		/// in the constructor.
		/// </summary>
		private MainForm m_main;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MonthCalendar monthCalendar1;
		private System.Windows.Forms.MaskedTextBox txWeekdayFrom;
		private System.Windows.Forms.MaskedTextBox txWeekdayTo;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox chkWeekday;
		private System.Windows.Forms.CheckBox chkSaturday;
		private System.Windows.Forms.CheckBox chkSunday;
		private System.Windows.Forms.CheckBox chkHoliday;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.MaskedTextBox txSaturdayTo;
		private System.Windows.Forms.MaskedTextBox txSaturdayFrom;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.MaskedTextBox txSundayTo;
		private System.Windows.Forms.MaskedTextBox txSundayFrom;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.MaskedTextBox txHolidayTo;
		private System.Windows.Forms.MaskedTextBox txHolidayFrom;
		private System.Windows.Forms.ListBox listHoliday;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button btnRegHoliday;
		private System.Windows.Forms.Button btnDelHoliday;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnRegist;

		public SchConfig(MainForm main)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Must be set before the form is shown, because the Load handler reads through it.
			m_main = main;
		}

		private void SchConfig_Load(object sender, System.EventArgs e)
		{
			// All time boxes start disabled. Setting Checked raises CheckedChanged only when the
			// value changes, so a true flag enables its pair of boxes through the handler, while a
			// false flag leaves them disabled.
			chkWeekday.Checked = m_main.pSys.m_schdule.m_WeekdayFlg;
			chkSaturday.Checked = m_main.pSys.m_schdule.m_SaturdayFlg;
			chkSunday.Checked = m_main.pSys.m_schdule.m_SundayFlg;
			chkHoliday.Checked = m_main.pSys.m_schdule.m_HolidayFlg;
			txWeekdayFrom.Text = m_main.pSys.m_schdule.m_WeekdayFrom;
			txWeekdayTo.Text = m_main.pSys.m_schdule.m_WeekdayTo;
			txSaturdayFrom.Text = m_main.pSys.m_schdule.m_SaturdayFrom;
			txSaturdayTo.Text = m_main.pSys.m_schdule.m_SaturdayTo;
			txSundayFrom.Text = m_main.pSys.m_schdule.m_SundayFrom;
			txSundayTo.Text = m_main.pSys.m_schdule.m_SundayTo;
			txHolidayFrom.Text = m_main.pSys.m_schdule.m_HolidayFrom;
			txHolidayTo.Text = m_main.pSys.m_schdule.m_HolidayTo;
			// The loop is bounded by m_HolidayCount rather than the list's own length;
			// btnRegist_Click keeps the two equal.
			listHoliday.Items.Clear();
			for(int i=0;i<m_main.pSys.m_schdule.m_HolidayCount;i++)
			{
				// Each entry is cast to string, matching what btnRegist_Click stores.
				string sDt = (string)m_main.pSys.m_schdule.m_HolidayList[i];
				listHoliday.Items.Add(sDt);
			}
		}

		private void btnRegist_Click(object sender, System.EventArgs e)
		{
			m_main.pSys.m_schdule.m_WeekdayFlg = chkWeekday.Checked;
			m_main.pSys.m_schdule.m_SaturdayFlg = chkSaturday.Checked;
			m_main.pSys.m_schdule.m_SundayFlg = chkSunday.Checked;
			m_main.pSys.m_schdule.m_HolidayFlg = chkHoliday.Checked;
			m_main.pSys.m_schdule.m_WeekdayFrom = txWeekdayFrom.Text;
			m_main.pSys.m_schdule.m_WeekdayTo = txWeekdayTo.Text;
			m_main.pSys.m_schdule.m_SaturdayFrom = txSaturdayFrom.Text;
			m_main.pSys.m_schdule.m_SaturdayTo = txSaturdayTo.Text;
			m_main.pSys.m_schdule.m_SundayFrom = txSundayFrom.Text;
			m_main.pSys.m_schdule.m_SundayTo = txSundayTo.Text;
			m_main.pSys.m_schdule.m_HolidayFrom = txHolidayFrom.Text;
			m_main.pSys.m_schdule.m_HolidayTo = txHolidayTo.Text;
			// The stored list is rebuilt in the list box's display order, and the count is set to
			// match so the next load reads the same number of entries.
			m_main.pSys.m_schdule.m_HolidayList.Clear();
			for(int i=0;i<listHoliday.Items.Count;i++)
			{
				string sDt = listHoliday.Items[i].ToString();
				m_main.pSys.m_schdule.m_HolidayList.Add(sDt);
			}
			m_main.pSys.m_schdule.m_HolidayCount = listHoliday.Items.Count;
			// Saving happens only after every field and the whole list have been copied.
			m_main.pSys.SaveSchdule();
			DialogResult = DialogResult.OK;
		}

		private void btnRegHoliday_Click(object sender, System.EventArgs e)
		{
			// Only the first day of a multi-day calendar selection is used. The "/" in the format
			// is replaced by the current culture's date separator.
			string sDt = monthCalendar1.SelectionRange.Start.ToString("yyyy/MM/dd");
			// There is no duplicate check, so registering the same date twice gives two entries.
			listHoliday.Items.Add(sDt);
		}

		private void btnDelHoliday_Click(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, and the method then returns without
			// changing anything.
			int  index = listHoliday.SelectedIndex;
			if(index <0)
			{
				return;
			}
			listHoliday.Items.RemoveAt(index);
		}

		/// <summary>
		/// Disabling only greys out the boxes. Their text is kept and is still saved by
		/// btnRegist_Click, just as in the other three handlers.
		/// </summary>
		private void chkWeekday_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkWeekday.Checked)
			{
				txWeekdayFrom.Enabled = true;
				txWeekdayTo.Enabled = true;
			}
			else
			{
				txWeekdayFrom.Enabled = false;
				txWeekdayTo.Enabled = false;
			}
		}

		private void chkSaturday_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkSaturday.Checked)
			{
				txSaturdayFrom.Enabled = true;
				txSaturdayTo.Enabled = true;
			}
			else
			{
				txSaturdayFrom.Enabled = false;
				txSaturdayTo.Enabled = false;
			}
		}

		private void chkSunday_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkSunday.Checked)
			{
				txSundayFrom.Enabled = true;
				txSundayTo.Enabled = true;
			}
			else
			{
				txSundayFrom.Enabled = false;
				txSundayTo.Enabled = false;
			}
		}

		private void chkHoliday_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkHoliday.Checked)
			{
				txHolidayFrom.Enabled = true;
				txHolidayTo.Enabled = true;
			}
			else
			{
				txHolidayFrom.Enabled = false;
				txHolidayTo.Enabled = false;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposing the designer container is only done on an explicit Dispose, not from the
			// finalizer path.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.monthCalendar1 = new System.Windows.Forms.MonthCalendar();
			this.txWeekdayFrom = new System.Windows.Forms.MaskedTextBox();
			this.txWeekdayTo = new System.Windows.Forms.MaskedTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.chkWeekday = new System.Windows.Forms.CheckBox();
			this.chkSaturday = new System.Windows.Forms.CheckBox();
			this.chkSunday = new System.Windows.Forms.CheckBox();
			this.chkHoliday = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txSaturdayTo = new System.Windows.Forms.MaskedTextBox();
			this.txSaturdayFrom = new System.Windows.Forms.MaskedTextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txSundayTo = new System.Windows.Forms.MaskedTextBox();
			this.txSundayFrom = new System.Windows.Forms.MaskedTextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txHolidayTo = new System.Windows.Forms.MaskedTextBox();
			this.txHolidayFrom = new System.Windows.Forms.MaskedTextBox();
			this.listHoliday = new System.Windows.Forms.ListBox();
			this.label5 = new System.Windows.Forms.Label();
			this.btnRegHoliday = new System.Windows.Forms.Button();
			this.btnDelHoliday = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnRegist = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// monthCalendar1
			// 
			this.monthCalendar1.Location = new System.Drawing.Point(18, 18);
			this.monthCalendar1.Name = "monthCalendar1";
			this.monthCalendar1.TabIndex = 3;
			// 
			// txWeekdayFrom
			// 
			this.txWeekdayFrom.Enabled = false;
			this.txWeekdayFrom.Location = new System.Drawing.Point(323, 18);
			this.txWeekdayFrom.Mask = "90:00";
			this.txWeekdayFrom.Name = "txWeekdayFrom";
			this.txWeekdayFrom.Size = new System.Drawing.Size(40, 19);
			this.txWeekdayFrom.TabIndex = 5;
			this.txWeekdayFrom.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txWeekdayFrom.ValidatingType = typeof(System.DateTime);
			// 
			// txWeekdayTo
			// 
			this.txWeekdayTo.Enabled = false;
			this.txWeekdayTo.Location = new System.Drawing.Point(392, 18);
			this.txWeekdayTo.Mask = "90:00";
			this.txWeekdayTo.Name = "txWeekdayTo";
			this.txWeekdayTo.Size = new System.Drawing.Size(40, 19);
			this.txWeekdayTo.TabIndex = 6;
			this.txWeekdayTo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txWeekdayTo.ValidatingType = typeof(System.DateTime);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(369, 21);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(17, 12);
			this.label4.TabIndex = 7;
			this.label4.Text = "～";
			// 
			// chkWeekday
			// 
			this.chkWeekday.AutoSize = true;
			this.chkWeekday.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.chkWeekday.Location = new System.Drawing.Point(257, 20);
			this.chkWeekday.Name = "chkWeekday";
			this.chkWeekday.Size = new System.Drawing.Size(60, 16);
			this.chkWeekday.TabIndex = 8;
			this.chkWeekday.Text = "平　日";
			this.chkWeekday.UseVisualStyleBackColor = true;
			this.chkWeekday.CheckedChanged += new System.EventHandler(this.chkWeekday_CheckedChanged);
			// 
			// chkSaturday
			// 
			this.chkSaturday.AutoSize = true;
			this.chkSaturday.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.chkSaturday.Location = new System.Drawing.Point(257, 45);
			this.chkSaturday.Name = "chkSaturday";
			this.chkSaturday.Size = new System.Drawing.Size(60, 16);
			this.chkSaturday.TabIndex = 9;
			this.chkSaturday.Text = "土曜日";
			this.chkSaturday.UseVisualStyleBackColor = true;
			this.chkSaturday.CheckedChanged += new System.EventHandler(this.chkSaturday_CheckedChanged);
			// 
			// chkSunday
			// 
			this.chkSunday.AutoSize = true;
			this.chkSunday.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.chkSunday.Location = new System.Drawing.Point(257, 70);
			this.chkSunday.Name = "chkSunday";
			this.chkSunday.Size = new System.Drawing.Size(60, 16);
			this.chkSunday.TabIndex = 10;
			this.chkSunday.Text = "日曜日";
			this.chkSunday.UseVisualStyleBackColor = true;
			this.chkSunday.CheckedChanged += new System.EventHandler(this.chkSunday_CheckedChanged);
			// 
			// chkHoliday
			// 
			this.chkHoliday.AutoSize = true;
			this.chkHoliday.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.chkHoliday.Location = new System.Drawing.Point(257, 95);
			this.chkHoliday.Name = "chkHoliday";
			this.chkHoliday.Size = new System.Drawing.Size(60, 16);
			this.chkHoliday.TabIndex = 11;
			this.chkHoliday.Text = "祝祭日";
			this.chkHoliday.UseVisualStyleBackColor = true;
			this.chkHoliday.CheckedChanged += new System.EventHandler(this.chkHoliday_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(369, 46);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(17, 12);
			this.label1.TabIndex = 14;
			this.label1.Text = "～";
			// 
			// txSaturdayTo
			// 
			this.txSaturdayTo.Enabled = false;
			this.txSaturdayTo.Location = new System.Drawing.Point(392, 43);
			this.txSaturdayTo.Mask = "90:00";
			this.txSaturdayTo.Name = "txSaturdayTo";
			this.txSaturdayTo.Size = new System.Drawing.Size(40, 19);
			this.txSaturdayTo.TabIndex = 13;
			this.txSaturdayTo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txSaturdayTo.ValidatingType = typeof(System.DateTime);
			// 
			// txSaturdayFrom
			// 
			this.txSaturdayFrom.Enabled = false;
			this.txSaturdayFrom.Location = new System.Drawing.Point(323, 43);
			this.txSaturdayFrom.Mask = "90:00";
			this.txSaturdayFrom.Name = "txSaturdayFrom";
			this.txSaturdayFrom.Size = new System.Drawing.Size(40, 19);
			this.txSaturdayFrom.TabIndex = 12;
			this.txSaturdayFrom.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txSaturdayFrom.ValidatingType = typeof(System.DateTime);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(369, 71);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(17, 12);
			this.label2.TabIndex = 17;
			this.label2.Text = "～";
			// 
			// txSundayTo
			// 
			this.txSundayTo.Enabled = false;
			this.txSundayTo.Location = new System.Drawing.Point(392, 68);
			this.txSundayTo.Mask = "90:00";
			this.txSundayTo.Name = "txSundayTo";
			this.txSundayTo.Size = new System.Drawing.Size(40, 19);
			this.txSundayTo.TabIndex = 16;
			this.txSundayTo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txSundayTo.ValidatingType = typeof(System.DateTime);
			// 
			// txSundayFrom
			// 
			this.txSundayFrom.Enabled = false;
			this.txSundayFrom.Location = new System.Drawing.Point(323, 68);
			this.txSundayFrom.Mask = "90:00";
			this.txSundayFrom.Name = "txSundayFrom";
			this.txSundayFrom.Size = new System.Drawing.Size(40, 19);
			this.txSundayFrom.TabIndex = 15;
			this.txSundayFrom.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txSundayFrom.ValidatingType = typeof(System.DateTime);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(369, 96);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(17, 12);
			this.label3.TabIndex = 20;
			this.label3.Text = "～";
			// 
			// txHolidayTo
			// 
			this.txHolidayTo.Enabled = false;
			this.txHolidayTo.Location = new System.Drawing.Point(392, 93);
			this.txHolidayTo.Mask = "90:00";
			this.txHolidayTo.Name = "txHolidayTo";
			this.txHolidayTo.Size = new System.Drawing.Size(40, 19);
			this.txHolidayTo.TabIndex = 19;
			this.txHolidayTo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txHolidayTo.ValidatingType = typeof(System.DateTime);
			// 
			// txHolidayFrom
			// 
			this.txHolidayFrom.Enabled = false;
			this.txHolidayFrom.Location = new System.Drawing.Point(323, 93);
			this.txHolidayFrom.Mask = "90:00";
			this.txHolidayFrom.Name = "txHolidayFrom";
			this.txHolidayFrom.Size = new System.Drawing.Size(40, 19);
			this.txHolidayFrom.TabIndex = 18;
			this.txHolidayFrom.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txHolidayFrom.ValidatingType = typeof(System.DateTime);
			// 
			// listHoliday
			// 
			this.listHoliday.FormattingEnabled = true;
			this.listHoliday.ItemHeight = 12;
			this.listHoliday.Location = new System.Drawing.Point(323, 131);
			this.listHoliday.Name = "listHoliday";
			this.listHoliday.ScrollAlwaysVisible = true;
			this.listHoliday.Size = new System.Drawing.Size(109, 76);
			this.listHoliday.TabIndex = 21;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(255, 131);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(65, 12);
			this.label5.TabIndex = 22;
			this.label5.Text = "祝祭日登録";
			// 
			// btnRegHoliday
			// 
			this.btnRegHoliday.Location = new System.Drawing.Point(257, 157);
			this.btnRegHoliday.Name = "btnRegHoliday";
			this.btnRegHoliday.Size = new System.Drawing.Size(60, 22);
			this.btnRegHoliday.TabIndex = 23;
			this.btnRegHoliday.Text = "登録 >>";
			this.btnRegHoliday.UseVisualStyleBackColor = true;
			this.btnRegHoliday.Click += new System.EventHandler(this.btnRegHoliday_Click);
			// 
			// btnDelHoliday
			// 
			this.btnDelHoliday.Location = new System.Drawing.Point(257, 185);
			this.btnDelHoliday.Name = "btnDelHoliday";
			this.btnDelHoliday.Size = new System.Drawing.Size(60, 22);
			this.btnDelHoliday.TabIndex = 24;
			this.btnDelHoliday.Text = "<< 削除";
			this.btnDelHoliday.UseVisualStyleBackColor = true;
			this.btnDelHoliday.Click += new System.EventHandler(this.btnDelHoliday_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(452, 177);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(70, 30);
			this.btnCancel.TabIndex = 26;
			this.btnCancel.Text = "キャンセル";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnRegist
			// 
			this.btnRegist.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnRegist.Location = new System.Drawing.Point(452, 141);
			this.btnRegist.Name = "btnRegist";
			this.btnRegist.Size = new System.Drawing.Size(70, 30);
			this.btnRegist.TabIndex = 25;
			this.btnRegist.Text = "登録";
			this.btnRegist.UseVisualStyleBackColor = true;
			this.btnRegist.Click += new System.EventHandler(this.btnRegist_Click);
			// 
			// SchConfig
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(544, 223);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnRegist);
			this.Controls.Add(this.btnDelHoliday);
			this.Controls.Add(this.btnRegHoliday);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.listHoliday);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txHolidayTo);
			this.Controls.Add(this.txHolidayFrom);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txSundayTo);
			this.Controls.Add(this.txSundayFrom);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txSaturdayTo);
			this.Controls.Add(this.txSaturdayFrom);
			this.Controls.Add(this.chkHoliday);
			this.Controls.Add(this.chkSunday);
			this.Controls.Add(this.chkSaturday);
			this.Controls.Add(this.chkWeekday);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txWeekdayTo);
			this.Controls.Add(this.txWeekdayFrom);
			this.Controls.Add(this.monthCalendar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SchConfig";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "監視スケジュール設定";
			this.Load += new System.EventHandler(this.SchConfig_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
