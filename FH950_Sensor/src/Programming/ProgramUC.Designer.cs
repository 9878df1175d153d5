namespace FH950_Sensor.Programming
{
    partial class ProgramUC
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.gbProgramSettings = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbMedianFilter = new System.Windows.Forms.ComboBox();
            this.cbLineFrequency = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnWrite = new System.Windows.Forms.Button();
            this.btnRead = new System.Windows.Forms.Button();
            this.gbProgramSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbProgramSettings
            // 
            this.gbProgramSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbProgramSettings.Controls.Add(this.label1);
            this.gbProgramSettings.Controls.Add(this.cbMedianFilter);
            this.gbProgramSettings.Controls.Add(this.cbLineFrequency);
            this.gbProgramSettings.Controls.Add(this.label2);
            this.gbProgramSettings.Location = new System.Drawing.Point(12, 12);
            this.gbProgramSettings.Name = "gbProgramSettings";
            this.gbProgramSettings.Size = new System.Drawing.Size(514, 209);
            this.gbProgramSettings.TabIndex = 1;
            this.gbProgramSettings.TabStop = false;
            this.gbProgramSettings.Text = " Program Settings ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 59);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Median Filter Size:";
            // 
            // cbMedianFilter
            // 
            this.cbMedianFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMedianFilter.FormattingEnabled = true;
            this.cbMedianFilter.Location = new System.Drawing.Point(129, 56);
            this.cbMedianFilter.Name = "cbMedianFilter";
            this.cbMedianFilter.Size = new System.Drawing.Size(112, 21);
            this.cbMedianFilter.TabIndex = 10;
            // 
            // cbLineFrequency
            // 
            this.cbLineFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLineFrequency.FormattingEnabled = true;
            this.cbLineFrequency.Location = new System.Drawing.Point(129, 29);
            this.cbLineFrequency.Name = "cbLineFrequency";
            this.cbLineFrequency.Size = new System.Drawing.Size(112, 21);
            this.cbLineFrequency.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Line Frequency:";
            // 
            // btnWrite
            // 
            this.btnWrite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnWrite.Location = new System.Drawing.Point(278, 227);
            this.btnWrite.Name = "btnWrite";
            this.btnWrite.Size = new System.Drawing.Size(75, 23);
            this.btnWrite.TabIndex = 13;
            this.btnWrite.Text = "Write";
            this.btnWrite.UseVisualStyleBackColor = true;
            this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
            // 
            // btnRead
            // 
            this.btnRead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRead.Location = new System.Drawing.Point(186, 227);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(75, 23);
            this.btnRead.TabIndex = 12;
            this.btnRead.Text = "Read";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // ProgramUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnWrite);
            this.Controls.Add(this.btnRead);
            this.Controls.Add(this.gbProgramSettings);
            this.Name = "ProgramUC";
            this.Size = new System.Drawing.Size(538, 263);
            this.Load += new System.EventHandler(this.ProgramUC_Load);
            this.gbProgramSettings.ResumeLayout(false);
            this.gbProgramSettings.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbProgramSettings;
        private System.Windows.Forms.ComboBox cbLineFrequency;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnWrite;
        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.ComboBox cbMedianFilter;
        private System.Windows.Forms.Label label1;
    }
}
