/*
 * Edits the network monitoring settings held in m_main.pSys.m_network: the capture device, the
 * protocols to watch, up to four address ranges and a list of excluded addresses. The constructor
 * fills the device list, and the Load handler copies the shared settings into the controls.
 * btnRegist_Click copies every control back, rebuilds the exclusion list and its count, calls
 * SaveNetwork and closes with OK. The exclusion list is edited only in the ListBox until then, so
 * cancelling leaves the stored settings unchanged. Each range's From/To boxes are editable only
 * while that range's checkbox is ticked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;



namespace GuardExpress
{
	/// <summary>
	/// NetworkConfig の概の説明です。
	/// </summary>
	public class NetConfig : System.Windows.Forms.Form
	{
 		/// <summary>
 		/// Owner form whose pSys.m_network is read in NetworkConfig_Load and overwritten in
 		/// btnRegist_Click.
 		/// </summary>
 		private MainForm	m_main;

 
		// Windows フォーム デザイナの必須変数です。
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ComboBox cbIpAdr;
		private System.Windows.Forms.Button btnRegist;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkHTTP;
		private System.Windows.Forms.CheckBox chkPOP3;
		private System.Windows.Forms.CheckBox chkSMTP;
		private System.Windows.Forms.CheckBox chkFTP;
		private System.Windows.Forms.GroupBox groupBox1;
		private GuiLib.IPTextBox ipFrom1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox chkUse1;
		private GuiLib.IPTextBox ipFrom2;
		private System.Windows.Forms.CheckBox chkUse2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox chkUse4;
		private System.Windows.Forms.CheckBox chkUse3;
		private GuiLib.IPTextBox ipFrom4;
		private GuiLib.IPTextBox ipFrom3;
		private GuiLib.IPTextBox ipTo1;
		private GuiLib.IPTextBox ipTo4;
		private System.Windows.Forms.Label label4;
		private GuiLib.IPTextBox ipTo3;
		private System.Windows.Forms.Label label3;
		private GuiLib.IPTextBox ipTo2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox chkOutOwnPc;
		private GuiLib.IPTextBox ipAddr;
		private System.Windows.Forms.ListBox listOutAddr;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button btnDelAddr;
		private System.Windows.Forms.Button btnAddAddr;
	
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
			this.cbIpAdr = new System.Windows.Forms.ComboBox();
			this.btnRegist = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.chkHTTP = new System.Windows.Forms.CheckBox();
			this.chkPOP3 = new System.Windows.Forms.CheckBox();
			this.chkSMTP = new System.Windows.Forms.CheckBox();
			this.chkFTP = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.ipFrom1 = new GuiLib.IPTextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.ipTo4 = new GuiLib.IPTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.ipTo3 = new GuiLib.IPTextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.ipTo2 = new GuiLib.IPTextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.ipTo1 = new GuiLib.IPTextBox();
			this.chkUse4 = new System.Windows.Forms.CheckBox();
			this.chkUse3 = new System.Windows.Forms.CheckBox();
			this.ipFrom4 = new GuiLib.IPTextBox();
			this.ipFrom3 = new GuiLib.IPTextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.chkUse2 = new System.Windows.Forms.CheckBox();
			this.chkUse1 = new System.Windows.Forms.CheckBox();
			this.ipFrom2 = new GuiLib.IPTextBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.listOutAddr = new System.Windows.Forms.ListBox();
			this.ipAddr = new GuiLib.IPTextBox();
			this.chkOutOwnPc = new System.Windows.Forms.CheckBox();
			this.btnDelAddr = new System.Windows.Forms.Button();
			this.btnAddAddr = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbIpAdr
			// 
			this.cbIpAdr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbIpAdr.FormattingEnabled = true;
			this.cbIpAdr.Location = new System.Drawing.Point(24, 35);
			this.cbIpAdr.Name = "cbIpAdr";
			this.cbIpAdr.Size = new System.Drawing.Size(345, 20);
			this.cbIpAdr.TabIndex = 0;
			// 
			// btnRegist
			// 
			this.btnRegist.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnRegist.Location = new System.Drawing.Point(294, 396);
			this.btnRegist.Name = "btnRegist";
			this.btnRegist.Size = new System.Drawing.Size(75, 30);
			this.btnRegist.TabIndex = 1;
			this.btnRegist.Text = "登録";
			this.btnRegist.UseVisualStyleBackColor = true;
			this.btnRegist.Click += new System.EventHandler(this.btnRegist_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(213, 396);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 30);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "キャンセル";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(22, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(97, 12);
			this.label1.TabIndex = 3;
			this.label1.Text = "キャプチャーデバイス";
			// 
			// chkHTTP
			// 
			this.chkHTTP.AutoSize = true;
			this.chkHTTP.Location = new System.Drawing.Point(20, 23);
			this.chkHTTP.Name = "chkHTTP";
			this.chkHTTP.Size = new System.Drawing.Size(53, 16);
			this.chkHTTP.TabIndex = 4;
			this.chkHTTP.Text = "HTTP";
			this.chkHTTP.UseVisualStyleBackColor = true;
			// 
			// chkPOP3
			// 
			this.chkPOP3.AutoSize = true;
			this.chkPOP3.Location = new System.Drawing.Point(79, 23);
			this.chkPOP3.Name = "chkPOP3";
			this.chkPOP3.Size = new System.Drawing.Size(52, 16);
			this.chkPOP3.TabIndex = 5;
			this.chkPOP3.Text = "POP3";
			this.chkPOP3.UseVisualStyleBackColor = true;
			// 
			// chkSMTP
			// 
			this.chkSMTP.AutoSize = true;
			this.chkSMTP.Location = new System.Drawing.Point(137, 23);
			this.chkSMTP.Name = "chkSMTP";
			this.chkSMTP.Size = new System.Drawing.Size(54, 16);
			this.chkSMTP.TabIndex = 6;
			this.chkSMTP.Text = "SMTP";
			this.chkSMTP.UseVisualStyleBackColor = true;
			// 
			// chkFTP
			// 
			this.chkFTP.AutoSize = true;
			this.chkFTP.Location = new System.Drawing.Point(197, 23);
			this.chkFTP.Name = "chkFTP";
			this.chkFTP.Size = new System.Drawing.Size(139, 16);
			this.chkFTP.TabIndex = 7;
			this.chkFTP.Text = "FTP（FTP-Dataを含む）";
			this.chkFTP.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkHTTP);
			this.groupBox1.Controls.Add(this.chkPOP3);
			this.groupBox1.Controls.Add(this.chkFTP);
			this.groupBox1.Controls.Add(this.chkSMTP);
			this.groupBox1.Location = new System.Drawing.Point(24, 68);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(345, 55);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "監視対象プロトコル";
			// 
			// ipFrom1
			// 
			this.ipFrom1.Enabled = false;
			this.ipFrom1.Location = new System.Drawing.Point(41, 21);
			this.ipFrom1.Name = "ipFrom1";
			this.ipFrom1.Size = new System.Drawing.Size(128, 18);
			this.ipFrom1.TabIndex = 10;
			this.ipFrom1.ToolTipText = "";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.ipTo4);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.ipTo3);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.ipTo2);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.ipTo1);
			this.groupBox2.Controls.Add(this.chkUse4);
			this.groupBox2.Controls.Add(this.chkUse3);
			this.groupBox2.Controls.Add(this.ipFrom4);
			this.groupBox2.Controls.Add(this.ipFrom3);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.chkUse2);
			this.groupBox2.Controls.Add(this.chkUse1);
			this.groupBox2.Controls.Add(this.ipFrom2);
			this.groupBox2.Controls.Add(this.ipFrom1);
			this.groupBox2.Location = new System.Drawing.Point(24, 129);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(345, 125);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "監視対象アドレス";
			// 
			// ipTo4
			// 
			this.ipTo4.Enabled = false;
			this.ipTo4.Location = new System.Drawing.Point(198, 93);
			this.ipTo4.Name = "ipTo4";
			this.ipTo4.Size = new System.Drawing.Size(128, 18);
			this.ipTo4.TabIndex = 33;
			this.ipTo4.ToolTipText = "";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(175, 95);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(17, 12);
			this.label4.TabIndex = 32;
			this.label4.Text = "～";
			// 
			// ipTo3
			// 
			this.ipTo3.Enabled = false;
			this.ipTo3.Location = new System.Drawing.Point(198, 69);
			this.ipTo3.Name = "ipTo3";
			this.ipTo3.Size = new System.Drawing.Size(128, 18);
			this.ipTo3.TabIndex = 31;
			this.ipTo3.ToolTipText = "";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(175, 71);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(17, 12);
			this.label3.TabIndex = 30;
			this.label3.Text = "～";
			// 
			// ipTo2
			// 
			this.ipTo2.Enabled = false;
			this.ipTo2.Location = new System.Drawing.Point(198, 45);
			this.ipTo2.Name = "ipTo2";
			this.ipTo2.Size = new System.Drawing.Size(128, 18);
			this.ipTo2.TabIndex = 29;
			this.ipTo2.ToolTipText = "";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(175, 47);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(17, 12);
			this.label2.TabIndex = 28;
			this.label2.Text = "～";
			// 
			// ipTo1
			// 
			this.ipTo1.Enabled = false;
			this.ipTo1.Location = new System.Drawing.Point(198, 21);
			this.ipTo1.Name = "ipTo1";
			this.ipTo1.Size = new System.Drawing.Size(128, 18);
			this.ipTo1.TabIndex = 27;
			this.ipTo1.ToolTipText = "";
			// 
			// chkUse4
			// 
			this.chkUse4.AutoSize = true;
			this.chkUse4.Location = new System.Drawing.Point(20, 95);
			this.chkUse4.Name = "chkUse4";
			this.chkUse4.Size = new System.Drawing.Size(15, 14);
			this.chkUse4.TabIndex = 22;
			this.chkUse4.UseVisualStyleBackColor = true;
			this.chkUse4.CheckedChanged += new System.EventHandler(this.chkUse4_CheckedChanged);
			// 
			// chkUse3
			// 
			this.chkUse3.AutoSize = true;
			this.chkUse3.Location = new System.Drawing.Point(20, 71);
			this.chkUse3.Name = "chkUse3";
			this.chkUse3.Size = new System.Drawing.Size(15, 14);
			this.chkUse3.TabIndex = 21;
			this.chkUse3.UseVisualStyleBackColor = true;
			this.chkUse3.CheckedChanged += new System.EventHandler(this.chkUse3_CheckedChanged);
			// 
			// ipFrom4
			// 
			this.ipFrom4.Enabled = false;
			this.ipFrom4.Location = new System.Drawing.Point(41, 93);
			this.ipFrom4.Name = "ipFrom4";
			this.ipFrom4.Size = new System.Drawing.Size(128, 18);
			this.ipFrom4.TabIndex = 20;
			this.ipFrom4.ToolTipText = "";
			// 
			// ipFrom3
			// 
			this.ipFrom3.Enabled = false;
			this.ipFrom3.Location = new System.Drawing.Point(41, 69);
			this.ipFrom3.Name = "ipFrom3";
			this.ipFrom3.Size = new System.Drawing.Size(128, 18);
			this.ipFrom3.TabIndex = 19;
			this.ipFrom3.ToolTipText = "";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(175, 23);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(17, 12);
			this.label5.TabIndex = 18;
			this.label5.Text = "～";
			// 
			// chkUse2
			// 
			this.chkUse2.AutoSize = true;
			this.chkUse2.Location = new System.Drawing.Point(20, 47);
			this.chkUse2.Name = "chkUse2";
			this.chkUse2.Size = new System.Drawing.Size(15, 14);
			this.chkUse2.TabIndex = 13;
			this.chkUse2.UseVisualStyleBackColor = true;
			this.chkUse2.CheckedChanged += new System.EventHandler(this.chkUse2_CheckedChanged);
			// 
			// chkUse1
			// 
			this.chkUse1.AutoSize = true;
			this.chkUse1.Location = new System.Drawing.Point(20, 23);
			this.chkUse1.Name = "chkUse1";
			this.chkUse1.Size = new System.Drawing.Size(15, 14);
			this.chkUse1.TabIndex = 12;
			this.chkUse1.UseVisualStyleBackColor = true;
			this.chkUse1.CheckedChanged += new System.EventHandler(this.chkUse1_CheckedChanged);
			// 
			// ipFrom2
			// 
			this.ipFrom2.Enabled = false;
			this.ipFrom2.Location = new System.Drawing.Point(41, 45);
			this.ipFrom2.Name = "ipFrom2";
			this.ipFrom2.Size = new System.Drawing.Size(128, 18);
			this.ipFrom2.TabIndex = 11;
			this.ipFrom2.ToolTipText = "";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Controls.Add(this.btnDelAddr);
			this.groupBox3.Controls.Add(this.btnAddAddr);
			this.groupBox3.Controls.Add(this.chkOutOwnPc);
			this.groupBox3.Controls.Add(this.ipAddr);
			this.groupBox3.Controls.Add(this.listOutAddr);
			this.groupBox3.Location = new System.Drawing.Point(24, 260);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(345, 120);
			this.groupBox3.TabIndex = 12;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "除外IPアドレス";
			// 
			// listOutAddr
			// 
			this.listOutAddr.FormattingEnabled = true;
			this.listOutAddr.ItemHeight = 12;
			this.listOutAddr.Location = new System.Drawing.Point(20, 20);
			this.listOutAddr.Name = "listOutAddr";
			this.listOutAddr.Size = new System.Drawing.Size(149, 88);
			this.listOutAddr.TabIndex = 0;
			this.listOutAddr.SelectedIndexChanged += new System.EventHandler(this.listOutAddr_SelectedIndexChanged);
			// 
			// ipAddr
			// 
			this.ipAddr.Location = new System.Drawing.Point(197, 59);
			this.ipAddr.Name = "ipAddr";
			this.ipAddr.Size = new System.Drawing.Size(128, 18);
			this.ipAddr.TabIndex = 34;
			this.ipAddr.ToolTipText = "";
			// 
			// chkOutOwnPc
			// 
			this.chkOutOwnPc.AutoSize = true;
			this.chkOutOwnPc.Location = new System.Drawing.Point(197, 20);
			this.chkOutOwnPc.Name = "chkOutOwnPc";
			this.chkOutOwnPc.Size = new System.Drawing.Size(114, 16);
			this.chkOutOwnPc.TabIndex = 35;
			this.chkOutOwnPc.Text = "自PCは監視しない";
			this.chkOutOwnPc.UseVisualStyleBackColor = true;
			// 
			// btnDelAddr
			// 
			this.btnDelAddr.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnDelAddr.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnDelAddr.Location = new System.Drawing.Point(263, 83);
			this.btnDelAddr.Name = "btnDelAddr";
			this.btnDelAddr.Size = new System.Drawing.Size(60, 25);
			this.btnDelAddr.TabIndex = 37;
			this.btnDelAddr.Text = "削除";
			this.btnDelAddr.UseVisualStyleBackColor = true;
			this.btnDelAddr.Click += new System.EventHandler(this.btnDelAddr_Click);
			// 
			// btnAddAddr
			// 
			this.btnAddAddr.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnAddAddr.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnAddAddr.Location = new System.Drawing.Point(197, 83);
			this.btnAddAddr.Name = "btnAddAddr";
			this.btnAddAddr.Size = new System.Drawing.Size(60, 25);
			this.btnAddAddr.TabIndex = 36;
			this.btnAddAddr.Text = "追加";
			this.btnAddAddr.UseVisualStyleBackColor = true;
			this.btnAddAddr.Click += new System.EventHandler(this.btnAddAddr_Click);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(195, 44);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(51, 12);
			this.label6.TabIndex = 38;
			this.label6.Text = "IPアドレス";
			// 
			// NetConfig
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(394, 438);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnRegist);
			this.Controls.Add(this.cbIpAdr);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NetConfig";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ネットワーク設定";
			this.Load += new System.EventHandler(this.NetworkConfig_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		// コンストラクタ
		public NetConfig(MainForm main, string[] dlist)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//			
			InitializeComponent();

			m_main = main;

			// dlist must not be null. Items keep the given order, and Load preselects the entry
			// equal to m_NicDevice, so the stored device is shown only if it appears in this list.
			for(int i=0; i<dlist.Length; i++){
				this.cbIpAdr.Items.Add(dlist[i]);
			}
		}

		// 設定内容をコントロールに表示
		private void NetworkConfig_Load(object sender, System.EventArgs e)
		{
			// 情報をコントロールに反映
			this.cbIpAdr.SelectedItem = m_main.pSys.m_network.m_NicDevice;
			this.chkHTTP.Checked = m_main.pSys.m_network.m_ProHTTP;
			this.chkPOP3.Checked = m_main.pSys.m_network.m_ProPOP3;
			this.chkSMTP.Checked = m_main.pSys.m_network.m_ProSMTP;
			this.chkFTP.Checked  = m_main.pSys.m_network.m_ProFTP;

			// Setting Checked from false to true raises CheckedChanged, which enables the matching
			// From/To boxes. Ranges stored as unused stay disabled, as the designer created them.
			this.chkUse1.Checked = m_main.pSys.m_network.m_AdrFlg1;
			this.chkUse2.Checked = m_main.pSys.m_network.m_AdrFlg2;
			this.chkUse3.Checked = m_main.pSys.m_network.m_AdrFlg3;
			this.chkUse4.Checked = m_main.pSys.m_network.m_AdrFlg4;
			this.ipFrom1.Text    = m_main.pSys.m_network.m_AdrFrom1;
			this.ipFrom2.Text    = m_main.pSys.m_network.m_AdrFrom2;
			this.ipFrom3.Text    = m_main.pSys.m_network.m_AdrFrom3;
			this.ipFrom4.Text    = m_main.pSys.m_network.m_AdrFrom4;
			this.ipTo1.Text      = m_main.pSys.m_network.m_AdrTo1;
			this.ipTo2.Text      = m_main.pSys.m_network.m_AdrTo2;
			this.ipTo3.Text      = m_main.pSys.m_network.m_AdrTo3;
			this.ipTo4.Text      = m_main.pSys.m_network.m_AdrTo4;
			
			this.chkOutOwnPc.Checked = m_main.pSys.m_network.m_OutOwnPc;
			// Reads m_OutCount entries rather than the list's own size; btnRegist_Click keeps the
			// two equal.
			for(int i=0; i<m_main.pSys.m_network.m_OutCount; i++){
				this.listOutAddr.Items.Add((string)(m_main.pSys.m_network.m_OutAdr[i]));
			}
		
		}

		private void btnRegist_Click(object sender, System.EventArgs e)
		{
			// コントロールからパラメータ取得
			if(this.cbIpAdr.SelectedItem != null){
				// With no device selected, the previously stored device is kept.
				m_main.pSys.m_network.m_NicDevice = this.cbIpAdr.SelectedItem.ToString();
			}
			m_main.pSys.m_network.m_ProHTTP   = this.chkHTTP.Checked;
			m_main.pSys.m_network.m_ProPOP3   = this.chkPOP3.Checked;
			m_main.pSys.m_network.m_ProSMTP   = this.chkSMTP.Checked;
			m_main.pSys.m_network.m_ProFTP    = this.chkFTP.Checked;
			
			m_main.pSys.m_network.m_AdrFlg1   = this.chkUse1.Checked;
			m_main.pSys.m_network.m_AdrFlg2   = this.chkUse2.Checked;
			m_main.pSys.m_network.m_AdrFlg3   = this.chkUse3.Checked;
			m_main.pSys.m_network.m_AdrFlg4   = this.chkUse4.Checked;
			m_main.pSys.m_network.m_AdrFrom1  = this.ipFrom1.Text;
			m_main.pSys.m_network.m_AdrFrom2  = this.ipFrom2.Text;
			m_main.pSys.m_network.m_AdrFrom3  = this.ipFrom3.Text;
			m_main.pSys.m_network.m_AdrFrom4  = this.ipFrom4.Text;
			m_main.pSys.m_network.m_AdrTo1    = this.ipTo1.Text;
			m_main.pSys.m_network.m_AdrTo2    = this.ipTo2.Text;
			m_main.pSys.m_network.m_AdrTo3    = this.ipTo3.Text;
			m_main.pSys.m_network.m_AdrTo4    = this.ipTo4.Text;
			
			m_main.pSys.m_network.m_OutOwnPc  = this.chkOutOwnPc.Checked;
			// Clearing before re-adding makes the stored list mirror the ListBox exactly, in order
			// and including repeated entries.
			m_main.pSys.m_network.m_OutAdr.Clear();
			for(int i=0; i<this.listOutAddr.Items.Count; i++){
				string addr = this.listOutAddr.Items[i].ToString();
				m_main.pSys.m_network.m_OutAdr.Add(addr);
			}
			// Must match m_OutAdr, because NetworkConfig_Load uses this count to index that list.
			m_main.pSys.m_network.m_OutCount = this.listOutAddr.Items.Count;
			
			// ファイルに保存
			m_main.pSys.SaveNetwork();
	
			// Repeats the OK result already assigned to this button in the designer, so the dialog
			// closes as accepted after saving.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Range 1 is editable only while its checkbox is ticked. The other three handlers do the
		/// same for their own pair.
		/// </summary>
		private void chkUse1_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.chkUse1.Checked){
				this.ipFrom1.Enabled = true;
				this.ipTo1.Enabled = true;
			} else {
				this.ipFrom1.Enabled = false;
				this.ipTo1.Enabled = false;
			}
		}

		private void chkUse2_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.chkUse2.Checked){
				this.ipFrom2.Enabled = true;
				this.ipTo2.Enabled = true;
			} else {
				this.ipFrom2.Enabled = false;
				this.ipTo2.Enabled = false;
			}
		}

		private void chkUse3_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.chkUse3.Checked){
				this.ipFrom3.Enabled = true;
				this.ipTo3.Enabled = true;
			} else {
				this.ipFrom3.Enabled = false;
				this.ipTo3.Enabled = false;
			}
		}

		private void chkUse4_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.chkUse4.Checked){
				this.ipFrom4.Enabled = true;
				this.ipTo4.Enabled = true;
			} else {
				this.ipFrom4.Enabled = false;
				this.ipTo4.Enabled = false;
			}
		}

		private void listOutAddr_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Removing the selected item can leave nothing selected; there is then nothing to
			// copy.
			if(this.listOutAddr.SelectedItems.Count == 0){
				return;
			}
			// Copies the chosen address into ipAddr, so it can be edited and added again as a new
			// entry.
			string addr = this.listOutAddr.SelectedItems[0].ToString();
			this.ipAddr.Text = addr;
		}

		private void btnAddAddr_Click(object sender, System.EventArgs e)
		{
			// 未入力の場合は無視する
			if(this.ipAddr.Text == "..."){
				return;
			}
			// No duplicate check is made, so the same address can be listed and saved more than
			// once.
			listOutAddr.Items.Add(this.ipAddr.Text);
		}

		private void btnDelAddr_Click(object sender, System.EventArgs e)
		{
			if(this.listOutAddr.SelectedItems.Count == 0){
				return;
			}
			// SelectedIndex gives the first selected item, which is the one copied into ipAddr
			// when it was selected.
			int p = this.listOutAddr.SelectedIndex;
			this.listOutAddr.Items.RemoveAt(p);
			// Clears the editor so it no longer shows the address just removed.
			this.ipAddr.Text = "";
		}
	}
}
