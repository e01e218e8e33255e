/*
 * Main window whose settings menu opens the network and schedule dialogs as modal windows. Each
 * dialog is given this form so it can reach the shared settings object pSys, built at
 * construction. The exit item closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SharpPcap;

namespace GuardExpress
{
	/// <summary>
	/// メイン画面。設定（System.INI）を読み込み、各設定画面をメニューから開く。
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>設定情報（NetConfig、SchConfig が読み書きする）</summary>
		public InfoSystem pSys;

		// Windows フォーム デザイナの必須変数です。
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem menuSetting;
		private System.Windows.Forms.ToolStripMenuItem menuNetConfig;
		private System.Windows.Forms.ToolStripMenuItem menuSchConfig;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem menuExit;

		// コンストラクタ
		public MainForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Created after InitializeComponent; the tests show it is filled from System.INI in
			// the work folder when constructed.
			pSys = new InfoSystem();
		}

		/// <summary>
		/// 使われているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.menuSetting = new System.Windows.Forms.ToolStripMenuItem();
			this.menuNetConfig = new System.Windows.Forms.ToolStripMenuItem();
			this.menuSchConfig = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuExit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuSetting});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(394, 24);
			this.menuStrip1.TabIndex = 0;
			// 
			// menuSetting
			// 
			this.menuSetting.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuNetConfig,
			this.menuSchConfig,
			this.toolStripSeparator1,
			this.menuExit});
			this.menuSetting.Name = "menuSetting";
			this.menuSetting.Size = new System.Drawing.Size(57, 20);
			this.menuSetting.Text = "設定(&S)";
			// 
			// menuNetConfig
			// 
			this.menuNetConfig.Name = "menuNetConfig";
			this.menuNetConfig.Size = new System.Drawing.Size(196, 22);
			this.menuNetConfig.Text = "ネットワーク設定(&N)...";
			this.menuNetConfig.Click += new System.EventHandler(this.menuNetConfig_Click);
			// 
			// menuSchConfig
			// 
			this.menuSchConfig.Name = "menuSchConfig";
			this.menuSchConfig.Size = new System.Drawing.Size(196, 22);
			this.menuSchConfig.Text = "監視スケジュール設定(&C)...";
			this.menuSchConfig.Click += new System.EventHandler(this.menuSchConfig_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(193, 6);
			// 
			// menuExit
			// 
			this.menuExit.Name = "menuExit";
			this.menuExit.Size = new System.Drawing.Size(196, 22);
			this.menuExit.Text = "終了(&X)";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(394, 240);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "GuardExpress";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		// ネットワーク設定（キャプチャーデバイスはキャプチャーライブラリの一覧から選ぶ）
		private void menuNetConfig_Click(object sender, System.EventArgs e)
		{
			// The dialog receives only the device names, in the order the capture library lists
			// them.
			CaptureDeviceList devices = CaptureDeviceList.Instance;
			string[] dlist = new string[devices.Count];
			for(int i=0; i<devices.Count; i++){
				dlist[i] = devices[i].Name;
			}
			// ShowDialog blocks until the dialog closes, and a form shown modally is not disposed
			// by closing, hence the explicit Dispose.
			NetConfig dlg = new NetConfig(this, dlist);
			dlg.ShowDialog(this);
			dlg.Dispose();
		}

		// 監視スケジュール設定
		private void menuSchConfig_Click(object sender, System.EventArgs e)
		{
			SchConfig dlg = new SchConfig(this);
			dlg.ShowDialog(this);
			dlg.Dispose();
		}

		// 終了
		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
