namespace MultilinkBackup
{
    using System;
    using System.Windows.Forms;

    public partial class frmMultilinkBackup : Form
    {
        private System.ComponentModel.IContainer components;
        private Button btn_go;
        private TextBox textbox_info;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btn_go = new System.Windows.Forms.Button();
            this.textbox_info = new System.Windows.Forms.TextBox();
            this.SuspendLayout();

            // btn_go
            this.btn_go.Location = new System.Drawing.Point(13, 13);
            this.btn_go.Margin = new System.Windows.Forms.Padding(4);
            this.btn_go.Name = "btn_go";
            this.btn_go.Size = new System.Drawing.Size(132, 39);
            this.btn_go.TabIndex = 0;
            this.btn_go.Text = "Start Backup";
            this.btn_go.UseVisualStyleBackColor = true;
            this.btn_go.Click += new System.EventHandler(this.btn_go_Click);

            // textbox_info
            this.textbox_info.Location = new System.Drawing.Point(13, 59);
            this.textbox_info.Multiline = true;
            this.textbox_info.Name = "textbox_info";
            this.textbox_info.Size = new System.Drawing.Size(603, 281);
            this.textbox_info.TabIndex = 2;

            // frmMultilinkBackup
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(628, 352);
            this.Controls.Add(this.textbox_info);
            this.Controls.Add(this.btn_go);
            this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmMultilinkBackup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Multilink Database Backup (v.1.0)";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMultilinkBackup_FormClosing);

            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
