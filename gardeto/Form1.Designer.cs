namespace gardeto
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.button_ref = new System.Windows.Forms.Button();
            this.comboBox_name = new System.Windows.Forms.ComboBox();
            this.comboBox_lang = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.textBox_status = new System.Windows.Forms.TextBox();
            this.label_drum2 = new System.Windows.Forms.Label();
            this.textBox_drum = new System.Windows.Forms.TextBox();
            this.label_drum = new System.Windows.Forms.Label();
            this.label_status = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.显示ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.退出ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_ref
            // 
            resources.ApplyResources(this.button_ref, "button_ref");
            this.button_ref.Name = "button_ref";
            this.button_ref.UseVisualStyleBackColor = true;
            this.button_ref.Click += new System.EventHandler(this.button_ref_Click);
            // 
            // comboBox_name
            // 
            this.comboBox_name.BackColor = System.Drawing.Color.White;
            this.comboBox_name.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox_name, "comboBox_name");
            this.comboBox_name.FormattingEnabled = true;
            this.comboBox_name.Items.AddRange(new object[] {
            resources.GetString("comboBox_name.Items")});
            this.comboBox_name.Name = "comboBox_name";
            this.comboBox_name.SelectionChangeCommitted += new System.EventHandler(this.comboBox_name_SelectionChangeCommitted);
            // 
            // comboBox_lang
            // 
            this.comboBox_lang.BackColor = System.Drawing.Color.White;
            this.comboBox_lang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox_lang, "comboBox_lang");
            this.comboBox_lang.FormattingEnabled = true;
            this.comboBox_lang.Items.AddRange(new object[] {
            resources.GetString("comboBox_lang.Items"),
            resources.GetString("comboBox_lang.Items1")});
            this.comboBox_lang.Name = "comboBox_lang";
            this.comboBox_lang.SelectionChangeCommitted += new System.EventHandler(this.comboBox_lang_SelectionChangeCommitted);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.textBox_status);
            this.groupBox1.Controls.Add(this.label_drum2);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.comboBox_lang);
            this.groupBox1.Controls.Add(this.textBox_drum);
            this.groupBox1.Controls.Add(this.label_drum);
            this.groupBox1.Controls.Add(this.label_status);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // textBox_status
            // 
            this.textBox_status.BackColor = System.Drawing.Color.White;
            this.textBox_status.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this.textBox_status, "textBox_status");
            this.textBox_status.Name = "textBox_status";
            this.textBox_status.ReadOnly = true;
            this.textBox_status.TabStop = false;
            // 
            // label_drum2
            // 
            resources.ApplyResources(this.label_drum2, "label_drum2");
            this.label_drum2.Name = "label_drum2";
            // 
            // textBox_drum
            // 
            this.textBox_drum.BackColor = System.Drawing.Color.White;
            this.textBox_drum.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this.textBox_drum, "textBox_drum");
            this.textBox_drum.Name = "textBox_drum";
            this.textBox_drum.ReadOnly = true;
            // 
            // label_drum
            // 
            resources.ApplyResources(this.label_drum, "label_drum");
            this.label_drum.Name = "label_drum";
            // 
            // label_status
            // 
            resources.ApplyResources(this.label_status, "label_status");
            this.label_status.Name = "label_status";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.显示ToolStripMenuItem,
            this.退出ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // 显示ToolStripMenuItem
            // 
            this.显示ToolStripMenuItem.Name = "显示ToolStripMenuItem";
            resources.ApplyResources(this.显示ToolStripMenuItem, "显示ToolStripMenuItem");
            this.显示ToolStripMenuItem.Click += new System.EventHandler(this.显示ToolStripMenuItem_Click);
            // 
            // 退出ToolStripMenuItem
            // 
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            resources.ApplyResources(this.退出ToolStripMenuItem, "退出ToolStripMenuItem");
            this.退出ToolStripMenuItem.Click += new System.EventHandler(this.退出ToolStripMenuItem_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Warning;
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            resources.ApplyResources(this.notifyIcon1, "notifyIcon1");
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Menu;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox_name);
            this.Controls.Add(this.button_ref);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button button_ref;
        private System.Windows.Forms.ComboBox comboBox_name;
        private System.Windows.Forms.ComboBox comboBox_lang;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBox_drum;
        private System.Windows.Forms.Label label_drum;
        private System.Windows.Forms.Label label_status;
        private System.Windows.Forms.Label label_drum2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 显示ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 退出ToolStripMenuItem;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.TextBox textBox_status;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
