namespace InstallerBase
{
    partial class Install
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.TabControl tcTabs;
        private System.Windows.Forms.TabPage tpConfigs;
        private System.Windows.Forms.TabPage tpSql;
        private System.Windows.Forms.TabPage tpFinal;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.TreeView tvFinalConfig;
        private System.Windows.Forms.TabPage tpCustomContent;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TabPage tpCmdFiles;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TabPage tpEnvironment;
        private System.Windows.Forms.GroupBox gbEnvironments;
        private System.Windows.Forms.RadioButton rbProduction;
        private System.Windows.Forms.RadioButton rbQA;
        private System.Windows.Forms.RadioButton rbUAT;
        private System.Windows.Forms.TreeView tvConfig;
        private System.Windows.Forms.TreeView tvCmdFiles;
        private System.Windows.Forms.TreeView tvSQL;
        private System.Windows.Forms.TreeView tvCustomContent;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.btnAdd = new System.Windows.Forms.Button();
            this.tcTabs = new System.Windows.Forms.TabControl();
            this.tpConfigs = new System.Windows.Forms.TabPage();
            this.tvConfig = new System.Windows.Forms.TreeView();
            this.tpCmdFiles = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.tvCmdFiles = new System.Windows.Forms.TreeView();
            this.tpSql = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.tvSQL = new System.Windows.Forms.TreeView();
            this.tpCustomContent = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.tvCustomContent = new System.Windows.Forms.TreeView();
            this.tpFinal = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.tvFinalConfig = new System.Windows.Forms.TreeView();
            this.tpEnvironment = new System.Windows.Forms.TabPage();
            this.gbEnvironments = new System.Windows.Forms.GroupBox();
            this.rbProduction = new System.Windows.Forms.RadioButton();
            this.rbQA = new System.Windows.Forms.RadioButton();
            this.rbUAT = new System.Windows.Forms.RadioButton();
            this.btnFinish = new System.Windows.Forms.Button();
            this.tcTabs.SuspendLayout();
            this.tpConfigs.SuspendLayout();
            this.tpCmdFiles.SuspendLayout();
            this.tpSql.SuspendLayout();
            this.tpCustomContent.SuspendLayout();
            this.tpFinal.SuspendLayout();
            this.tpEnvironment.SuspendLayout();
            this.gbEnvironments.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Available config files";
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAdd.Location = new System.Drawing.Point(14, 231);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // tcTabs
            // 
            this.tcTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tcTabs.Controls.Add(this.tpConfigs);
            this.tcTabs.Controls.Add(this.tpCmdFiles);
            this.tcTabs.Controls.Add(this.tpSql);
            this.tcTabs.Controls.Add(this.tpCustomContent);
            this.tcTabs.Controls.Add(this.tpFinal);
            this.tcTabs.Controls.Add(this.tpEnvironment);
            this.tcTabs.Location = new System.Drawing.Point(4, 2);
            this.tcTabs.Name = "tcTabs";
            this.tcTabs.SelectedIndex = 0;
            this.tcTabs.Size = new System.Drawing.Size(439, 223);
            this.tcTabs.TabIndex = 4;
            this.tcTabs.SelectedIndexChanged += new System.EventHandler(this.tcTabs_TabSelectedIndexChanged);
            // 
            // tpConfigs
            // 
            this.tpConfigs.Controls.Add(this.label1);
            this.tpConfigs.Controls.Add(this.tvConfig);
            this.tpConfigs.Location = new System.Drawing.Point(4, 22);
            this.tpConfigs.Name = "tpConfigs";
            this.tpConfigs.Padding = new System.Windows.Forms.Padding(3);
            this.tpConfigs.Size = new System.Drawing.Size(431, 197);
            this.tpConfigs.TabIndex = 0;
            this.tpConfigs.Text = "Config";
            this.tpConfigs.UseVisualStyleBackColor = true;
            // 
            // tvConfig
            // 
            this.tvConfig.Location = new System.Drawing.Point(6, 19);
            this.tvConfig.Name = "tvConfig";
            this.tvConfig.Size = new System.Drawing.Size(419, 172);
            this.tvConfig.TabIndex = 2;
            // 
            // tpCmdFiles
            // 
            this.tpCmdFiles.Controls.Add(this.label5);
            this.tpCmdFiles.Controls.Add(this.tvCmdFiles);
            this.tpCmdFiles.Location = new System.Drawing.Point(4, 22);
            this.tpCmdFiles.Name = "tpCmdFiles";
            this.tpCmdFiles.Size = new System.Drawing.Size(431, 197);
            this.tpCmdFiles.TabIndex = 5;
            this.tpCmdFiles.Text = "cmd Files";
            this.tpCmdFiles.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 4);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(94, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Available cmd files";
            // 
            // tvCmdFiles
            // 
            this.tvCmdFiles.Location = new System.Drawing.Point(7, 20);
            this.tvCmdFiles.Name = "tvCmdFiles";
            this.tvCmdFiles.Size = new System.Drawing.Size(419, 172);
            this.tvCmdFiles.TabIndex = 4;
            // 
            // tpSql
            // 
            this.tpSql.Controls.Add(this.label2);
            this.tpSql.Controls.Add(this.tvSQL);
            this.tpSql.Location = new System.Drawing.Point(4, 22);
            this.tpSql.Name = "tpSql";
            this.tpSql.Size = new System.Drawing.Size(431, 197);
            this.tpSql.TabIndex = 2;
            this.tpSql.Text = "SQL";
            this.tpSql.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(95, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Available SQL files";
            // 
            // tvSQL
            // 
            this.tvSQL.Location = new System.Drawing.Point(6, 19);
            this.tvSQL.Name = "tvSQL";
            this.tvSQL.Size = new System.Drawing.Size(419, 172);
            this.tvSQL.TabIndex = 3;
            // 
            // tpCustomContent
            // 
            this.tpCustomContent.Controls.Add(this.label3);
            this.tpCustomContent.Controls.Add(this.tvCustomContent);
            this.tpCustomContent.Location = new System.Drawing.Point(4, 22);
            this.tpCustomContent.Name = "tpCustomContent";
            this.tpCustomContent.Size = new System.Drawing.Size(431, 197);
            this.tpCustomContent.TabIndex = 4;
            this.tpCustomContent.Text = "Custom Content";
            this.tpCustomContent.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(128, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Available Custom Content";
            // 
            // tvCustomContent
            // 
            this.tvCustomContent.Location = new System.Drawing.Point(6, 20);
            this.tvCustomContent.Name = "tvCustomContent";
            this.tvCustomContent.Size = new System.Drawing.Size(419, 172);
            this.tvCustomContent.TabIndex = 4;
            // 
            // tpFinal
            // 
            this.tpFinal.Controls.Add(this.label4);
            this.tpFinal.Controls.Add(this.tvFinalConfig);
            this.tpFinal.Location = new System.Drawing.Point(4, 22);
            this.tpFinal.Name = "tpFinal";
            this.tpFinal.Size = new System.Drawing.Size(431, 197);
            this.tpFinal.TabIndex = 3;
            this.tpFinal.Text = "Final Configuration";
            this.tpFinal.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(4, 3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(135, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "Final Configuration Settings";
            // 
            // tvFinalConfig
            // 
            this.tvFinalConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tvFinalConfig.Location = new System.Drawing.Point(6, 19);
            this.tvFinalConfig.Name = "tvFinalConfig";
            this.tvFinalConfig.Size = new System.Drawing.Size(418, 168);
            this.tvFinalConfig.TabIndex = 0;
            // 
            // tpEnvironment
            // 
            this.tpEnvironment.Controls.Add(this.gbEnvironments);
            this.tpEnvironment.Location = new System.Drawing.Point(4, 22);
            this.tpEnvironment.Name = "tpEnvironment";
            this.tpEnvironment.Size = new System.Drawing.Size(431, 197);
            this.tpEnvironment.TabIndex = 6;
            this.tpEnvironment.Text = "Environment";
            this.tpEnvironment.UseVisualStyleBackColor = true;
            // 
            // gbEnvironments
            // 
            this.gbEnvironments.Controls.Add(this.rbProduction);
            this.gbEnvironments.Controls.Add(this.rbQA);
            this.gbEnvironments.Controls.Add(this.rbUAT);
            this.gbEnvironments.Location = new System.Drawing.Point(48, 48);
            this.gbEnvironments.Name = "gbEnvironments";
            this.gbEnvironments.Size = new System.Drawing.Size(334, 100);
            this.gbEnvironments.TabIndex = 7;
            this.gbEnvironments.TabStop = false;
            this.gbEnvironments.Text = "Environments";
            // 
            // rbProduction
            // 
            this.rbProduction.AutoSize = true;
            this.rbProduction.Location = new System.Drawing.Point(233, 42);
            this.rbProduction.Name = "rbProduction";
            this.rbProduction.Size = new System.Drawing.Size(76, 17);
            this.rbProduction.TabIndex = 6;
            this.rbProduction.Text = "Production";
            this.rbProduction.UseVisualStyleBackColor = true;
            this.rbProduction.CheckedChanged += new System.EventHandler(this.rbEnvironments_CheckedChanged);
            // 
            // rbQA
            // 
            this.rbQA.AutoSize = true;
            this.rbQA.Checked = true;
            this.rbQA.Location = new System.Drawing.Point(17, 42);
            this.rbQA.Name = "rbQA";
            this.rbQA.Size = new System.Drawing.Size(40, 17);
            this.rbQA.TabIndex = 4;
            this.rbQA.TabStop = true;
            this.rbQA.Text = "QA";
            this.rbQA.UseVisualStyleBackColor = true;
            this.rbQA.CheckedChanged += new System.EventHandler(this.rbEnvironments_CheckedChanged);
            // 
            // rbUAT
            // 
            this.rbUAT.AutoSize = true;
            this.rbUAT.Location = new System.Drawing.Point(133, 42);
            this.rbUAT.Name = "rbUAT";
            this.rbUAT.Size = new System.Drawing.Size(47, 17);
            this.rbUAT.TabIndex = 5;
            this.rbUAT.Text = "UAT";
            this.rbUAT.UseVisualStyleBackColor = true;
            this.rbUAT.CheckedChanged += new System.EventHandler(this.rbEnvironments_CheckedChanged);
            // 
            // btnFinish
            // 
            this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFinish.Location = new System.Drawing.Point(351, 231);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(75, 23);
            this.btnFinish.TabIndex = 7;
            this.btnFinish.Text = "Finish";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // Install
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(448, 266);
            this.ControlBox = false;
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.tcTabs);
            this.Controls.Add(this.btnAdd);
            this.Name = "Install";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Custom Configuration";
            this.TopMost = true;
            this.tcTabs.ResumeLayout(false);
            this.tpConfigs.ResumeLayout(false);
            this.tpConfigs.PerformLayout();
            this.tpCmdFiles.ResumeLayout(false);
            this.tpCmdFiles.PerformLayout();
            this.tpSql.ResumeLayout(false);
            this.tpSql.PerformLayout();
            this.tpCustomContent.ResumeLayout(false);
            this.tpCustomContent.PerformLayout();
            this.tpFinal.ResumeLayout(false);
            this.tpFinal.PerformLayout();
            this.tpEnvironment.ResumeLayout(false);
            this.gbEnvironments.ResumeLayout(false);
            this.gbEnvironments.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
