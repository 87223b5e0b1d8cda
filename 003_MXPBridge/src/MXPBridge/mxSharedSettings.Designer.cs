namespace MXPBridge
{
    partial class mxSharedSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.textBoxSrvcLogDays = new System.Windows.Forms.TextBox();
            this.checkBoxRunAsAService = new System.Windows.Forms.CheckBox();
            this.labelSrvcLogDays = new System.Windows.Forms.Label();
            this.textBoxSrvcStartDelay = new System.Windows.Forms.TextBox();
            this.label54 = new System.Windows.Forms.Label();
            this.groupBoxSaveButton = new System.Windows.Forms.GroupBox();
            this.label40 = new System.Windows.Forms.Label();
            this.textBoxLogMaxBytes = new System.Windows.Forms.TextBox();
            this.checkBoxShowConnectStatus = new System.Windows.Forms.CheckBox();
            this.comboBoxLogTStamp = new System.Windows.Forms.ComboBox();
            this.label42 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.comboBoxLogCtrl = new System.Windows.Forms.ComboBox();
            this.checkBoxHideMinimized = new System.Windows.Forms.CheckBox();
            this.label48 = new System.Windows.Forms.Label();
            this.comboBoxAppMode = new System.Windows.Forms.ComboBox();
            this.checkBoxAutoStart = new System.Windows.Forms.CheckBox();
            this.labelStatusMsg = new System.Windows.Forms.Label();
            this.groupBox4.SuspendLayout();
            this.groupBoxSaveButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.textBoxSrvcLogDays);
            this.groupBox4.Controls.Add(this.checkBoxRunAsAService);
            this.groupBox4.Controls.Add(this.labelSrvcLogDays);
            this.groupBox4.Controls.Add(this.textBoxSrvcStartDelay);
            this.groupBox4.Controls.Add(this.label54);
            this.groupBox4.Location = new System.Drawing.Point(1, 129);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(464, 51);
            this.groupBox4.TabIndex = 6;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Service";
            // 
            // textBoxSrvcLogDays
            // 
            this.textBoxSrvcLogDays.Location = new System.Drawing.Point(407, 20);
            this.textBoxSrvcLogDays.Name = "textBoxSrvcLogDays";
            this.textBoxSrvcLogDays.Size = new System.Drawing.Size(40, 20);
            this.textBoxSrvcLogDays.TabIndex = 4;
            // 
            // checkBoxRunAsAService
            // 
            this.checkBoxRunAsAService.AutoSize = true;
            this.checkBoxRunAsAService.Enabled = false;
            this.checkBoxRunAsAService.Location = new System.Drawing.Point(13, 19);
            this.checkBoxRunAsAService.Name = "checkBoxRunAsAService";
            this.checkBoxRunAsAService.Size = new System.Drawing.Size(106, 17);
            this.checkBoxRunAsAService.TabIndex = 0;
            this.checkBoxRunAsAService.Text = "Run as a service";
            this.checkBoxRunAsAService.UseVisualStyleBackColor = true;
            // 
            // labelSrvcLogDays
            // 
            this.labelSrvcLogDays.AutoSize = true;
            this.labelSrvcLogDays.Location = new System.Drawing.Point(318, 23);
            this.labelSrvcLogDays.Name = "labelSrvcLogDays";
            this.labelSrvcLogDays.Size = new System.Drawing.Size(88, 13);
            this.labelSrvcLogDays.TabIndex = 3;
            this.labelSrvcLogDays.Text = "Service log days:";
            // 
            // textBoxSrvcStartDelay
            // 
            this.textBoxSrvcStartDelay.Location = new System.Drawing.Point(254, 19);
            this.textBoxSrvcStartDelay.Name = "textBoxSrvcStartDelay";
            this.textBoxSrvcStartDelay.Size = new System.Drawing.Size(36, 20);
            this.textBoxSrvcStartDelay.TabIndex = 2;
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(142, 22);
            this.label54.Name = "label54";
            this.label54.Size = new System.Drawing.Size(106, 13);
            this.label54.TabIndex = 1;
            this.label54.Text = "Service startup delay";
            // 
            // groupBoxSaveButton
            // 
            this.groupBoxSaveButton.Controls.Add(this.labelStatusMsg);
            this.groupBoxSaveButton.Controls.Add(this.label40);
            this.groupBoxSaveButton.Controls.Add(this.textBoxLogMaxBytes);
            this.groupBoxSaveButton.Controls.Add(this.checkBoxShowConnectStatus);
            this.groupBoxSaveButton.Controls.Add(this.comboBoxLogTStamp);
            this.groupBoxSaveButton.Controls.Add(this.label42);
            this.groupBoxSaveButton.Controls.Add(this.label47);
            this.groupBoxSaveButton.Controls.Add(this.comboBoxLogCtrl);
            this.groupBoxSaveButton.Controls.Add(this.checkBoxHideMinimized);
            this.groupBoxSaveButton.Controls.Add(this.label48);
            this.groupBoxSaveButton.Controls.Add(this.comboBoxAppMode);
            this.groupBoxSaveButton.Controls.Add(this.checkBoxAutoStart);
            this.groupBoxSaveButton.Location = new System.Drawing.Point(1, 1);
            this.groupBoxSaveButton.Name = "groupBoxSaveButton";
            this.groupBoxSaveButton.Size = new System.Drawing.Size(464, 123);
            this.groupBoxSaveButton.TabIndex = 5;
            this.groupBoxSaveButton.TabStop = false;
            this.groupBoxSaveButton.Text = "Options";
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(8, 72);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(95, 13);
            this.label40.TabIndex = 5;
            this.label40.Text = "Log maximum size:";
            // 
            // textBoxLogMaxBytes
            // 
            this.textBoxLogMaxBytes.Location = new System.Drawing.Point(109, 69);
            this.textBoxLogMaxBytes.Name = "textBoxLogMaxBytes";
            this.textBoxLogMaxBytes.Size = new System.Drawing.Size(75, 20);
            this.textBoxLogMaxBytes.TabIndex = 6;
            // 
            // checkBoxShowConnectStatus
            // 
            this.checkBoxShowConnectStatus.AutoSize = true;
            this.checkBoxShowConnectStatus.Checked = true;
            this.checkBoxShowConnectStatus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxShowConnectStatus.Enabled = false;
            this.checkBoxShowConnectStatus.Location = new System.Drawing.Point(62, 152);
            this.checkBoxShowConnectStatus.Name = "checkBoxShowConnectStatus";
            this.checkBoxShowConnectStatus.Size = new System.Drawing.Size(314, 17);
            this.checkBoxShowConnectStatus.TabIndex = 10;
            this.checkBoxShowConnectStatus.Text = "Show connection status. Obsolete control to be deleted soon";
            this.checkBoxShowConnectStatus.UseVisualStyleBackColor = true;
            this.checkBoxShowConnectStatus.Visible = false;
            // 
            // comboBoxLogTStamp
            // 
            this.comboBoxLogTStamp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLogTStamp.FormattingEnabled = true;
            this.comboBoxLogTStamp.Items.AddRange(new object[] {
            "No TimeStamp",
            "Date and Time",
            "Time Only",
            "Date Only"});
            this.comboBoxLogTStamp.Location = new System.Drawing.Point(271, 42);
            this.comboBoxLogTStamp.Name = "comboBoxLogTStamp";
            this.comboBoxLogTStamp.Size = new System.Drawing.Size(129, 21);
            this.comboBoxLogTStamp.TabIndex = 4;
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(50, 45);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(53, 13);
            this.label42.TabIndex = 2;
            this.label42.Text = "Log level:";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(311, 98);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(141, 13);
            this.label47.TabIndex = 9;
            this.label47.Text = "(Requires application restart)";
            // 
            // comboBoxLogCtrl
            // 
            this.comboBoxLogCtrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLogCtrl.FormattingEnabled = true;
            this.comboBoxLogCtrl.Items.AddRange(new object[] {
            "0 : Fewest Messages",
            "1 : Few",
            "2 : Normal Amount",
            "3 : More",
            "4 : Most",
            "5 : All Messages"});
            this.comboBoxLogCtrl.Location = new System.Drawing.Point(109, 42);
            this.comboBoxLogCtrl.Name = "comboBoxLogCtrl";
            this.comboBoxLogCtrl.Size = new System.Drawing.Size(156, 21);
            this.comboBoxLogCtrl.TabIndex = 3;
            // 
            // checkBoxHideMinimized
            // 
            this.checkBoxHideMinimized.AutoSize = true;
            this.checkBoxHideMinimized.Location = new System.Drawing.Point(300, 19);
            this.checkBoxHideMinimized.Name = "checkBoxHideMinimized";
            this.checkBoxHideMinimized.Size = new System.Drawing.Size(133, 17);
            this.checkBoxHideMinimized.TabIndex = 1;
            this.checkBoxHideMinimized.Text = "Minimize to system tray";
            this.checkBoxHideMinimized.UseVisualStyleBackColor = true;
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(12, 98);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(91, 13);
            this.label48.TabIndex = 7;
            this.label48.Text = "Application mode:";
            // 
            // comboBoxAppMode
            // 
            this.comboBoxAppMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAppMode.FormattingEnabled = true;
            this.comboBoxAppMode.Items.AddRange(new object[] {
            "Smart-Client to MELRAVIA",
            "MELRAVIA to Milestone",
            "ACM to Access Control",
            "BOSCH to Milestone"});
            this.comboBoxAppMode.Location = new System.Drawing.Point(109, 95);
            this.comboBoxAppMode.Name = "comboBoxAppMode";
            this.comboBoxAppMode.Size = new System.Drawing.Size(196, 21);
            this.comboBoxAppMode.TabIndex = 8;
            // 
            // checkBoxAutoStart
            // 
            this.checkBoxAutoStart.AutoSize = true;
            this.checkBoxAutoStart.Location = new System.Drawing.Point(14, 19);
            this.checkBoxAutoStart.Name = "checkBoxAutoStart";
            this.checkBoxAutoStart.Size = new System.Drawing.Size(256, 17);
            this.checkBoxAutoStart.TabIndex = 0;
            this.checkBoxAutoStart.Text = "Auto-start communication when application starts";
            this.checkBoxAutoStart.UseVisualStyleBackColor = true;
            // 
            // labelStatusMsg
            // 
            this.labelStatusMsg.AutoSize = true;
            this.labelStatusMsg.Location = new System.Drawing.Point(270, 72);
            this.labelStatusMsg.Name = "labelStatusMsg";
            this.labelStatusMsg.Size = new System.Drawing.Size(79, 13);
            this.labelStatusMsg.TabIndex = 11;
            this.labelStatusMsg.Text = "labelStatusMsg";
            // 
            // mxSharedSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBoxSaveButton);
            this.Name = "mxSharedSettings";
            this.Size = new System.Drawing.Size(466, 182);
            this.Load += new System.EventHandler(this.mxSharedSettings_Load);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBoxSaveButton.ResumeLayout(false);
            this.groupBoxSaveButton.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox4;
        public System.Windows.Forms.TextBox textBoxSrvcLogDays;
        public System.Windows.Forms.CheckBox checkBoxRunAsAService;
        private System.Windows.Forms.Label labelSrvcLogDays;
        public System.Windows.Forms.TextBox textBoxSrvcStartDelay;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.GroupBox groupBoxSaveButton;
        private System.Windows.Forms.Label label40;
        public System.Windows.Forms.TextBox textBoxLogMaxBytes;
        public System.Windows.Forms.CheckBox checkBoxShowConnectStatus;
        public System.Windows.Forms.ComboBox comboBoxLogTStamp;
        public System.Windows.Forms.Label label42;
        public System.Windows.Forms.Label label47;
        public System.Windows.Forms.ComboBox comboBoxLogCtrl;
        public System.Windows.Forms.CheckBox checkBoxHideMinimized;
        public System.Windows.Forms.Label label48;
        public System.Windows.Forms.ComboBox comboBoxAppMode;
        public System.Windows.Forms.CheckBox checkBoxAutoStart;
        private System.Windows.Forms.Label labelStatusMsg;

    }
}
