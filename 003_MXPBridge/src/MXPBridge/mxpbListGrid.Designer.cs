namespace MXPBridge
{
    partial class mxpbListGrid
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
            this.components = new System.ComponentModel.Container();
            this.groupBoxMain = new System.Windows.Forms.GroupBox();
            this.buttonDevReplicate = new System.Windows.Forms.Button();
            this.buttonDevUpdt = new System.Windows.Forms.Button();
            this.dataGridViewNames = new System.Windows.Forms.DataGridView();
            this.buttonDevRemove = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewNames)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxMain
            // 
            this.groupBoxMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxMain.Controls.Add(this.buttonDevReplicate);
            this.groupBoxMain.Controls.Add(this.buttonDevUpdt);
            this.groupBoxMain.Controls.Add(this.dataGridViewNames);
            this.groupBoxMain.Controls.Add(this.buttonDevRemove);
            this.groupBoxMain.Location = new System.Drawing.Point(3, 3);
            this.groupBoxMain.Name = "groupBoxMain";
            this.groupBoxMain.Size = new System.Drawing.Size(585, 281);
            this.groupBoxMain.TabIndex = 0;
            this.groupBoxMain.TabStop = false;
            this.groupBoxMain.Text = "Camera && Device Mappings";
            // 
            // buttonDevReplicate
            // 
            this.buttonDevReplicate.Location = new System.Drawing.Point(178, 19);
            this.buttonDevReplicate.Name = "buttonDevReplicate";
            this.buttonDevReplicate.Size = new System.Drawing.Size(68, 23);
            this.buttonDevReplicate.TabIndex = 2;
            this.buttonDevReplicate.Text = "Replicate";
            this.toolTip1.SetToolTip(this.buttonDevReplicate, "Replicate Selected Row");
            this.buttonDevReplicate.UseVisualStyleBackColor = true;
            this.buttonDevReplicate.Click += new System.EventHandler(this.buttonDevReplicate_Click);
            // 
            // buttonDevUpdt
            // 
            this.buttonDevUpdt.Enabled = false;
            this.buttonDevUpdt.Location = new System.Drawing.Point(6, 19);
            this.buttonDevUpdt.Name = "buttonDevUpdt";
            this.buttonDevUpdt.Size = new System.Drawing.Size(92, 23);
            this.buttonDevUpdt.TabIndex = 0;
            this.buttonDevUpdt.Text = "Save Mappings";
            this.buttonDevUpdt.UseVisualStyleBackColor = true;
            
            // 
            // dataGridViewNames
            // 
            this.dataGridViewNames.AllowUserToAddRows = false;
            this.dataGridViewNames.AllowUserToResizeRows = false;
            this.dataGridViewNames.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewNames.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewNames.Location = new System.Drawing.Point(6, 48);
            this.dataGridViewNames.MultiSelect = false;
            this.dataGridViewNames.Name = "dataGridViewNames";
            this.dataGridViewNames.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewNames.Size = new System.Drawing.Size(573, 227);
            this.dataGridViewNames.TabIndex = 3;
            this.dataGridViewNames.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewNames_CellContentClick);

            // 
            // buttonDevRemove
            // 
            this.buttonDevRemove.Location = new System.Drawing.Point(104, 19);
            this.buttonDevRemove.Name = "buttonDevRemove";
            this.buttonDevRemove.Size = new System.Drawing.Size(68, 23);
            this.buttonDevRemove.TabIndex = 1;
            this.buttonDevRemove.Text = "Remove";
            this.toolTip1.SetToolTip(this.buttonDevRemove, "Remove Selected Row");
            this.buttonDevRemove.UseVisualStyleBackColor = true;
            this.buttonDevRemove.Click += new System.EventHandler(this.buttonDeviceRemove_Click);
            // 
            // mxpbListGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxMain);
            this.Name = "mxpbListGrid";
            this.Size = new System.Drawing.Size(591, 286);
            this.Load += new System.EventHandler(this.mxpbListGrid_Load);
            this.groupBoxMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewNames)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        public System.Windows.Forms.GroupBox groupBoxMain;
        public System.Windows.Forms.Button buttonDevRemove;
        private System.Windows.Forms.ToolTip toolTip1;
        public System.Windows.Forms.DataGridView dataGridViewNames;
        public System.Windows.Forms.Button buttonDevUpdt;
        public System.Windows.Forms.Button buttonDevReplicate;
    }
}
