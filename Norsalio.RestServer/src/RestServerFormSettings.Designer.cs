namespace Norsalio.RestServer
{
    public partial class RestServerFormSettings
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtBox_HostName = new System.Windows.Forms.TextBox();
            this.numListenPort = new System.Windows.Forms.NumericUpDown();
            this.chkUseHttps = new System.Windows.Forms.CheckBox();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numListenPort)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Host Name:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 47);
            this.label2.Name = "label2";
            this.label2.Text = "Port Number:";
            // 
            // txtBox_HostName
            // 
            this.txtBox_HostName.Location = new System.Drawing.Point(110, 12);
            this.txtBox_HostName.Name = "txtBox_HostName";
            this.txtBox_HostName.Size = new System.Drawing.Size(190, 22);
            this.txtBox_HostName.TabIndex = 0;
            // 
            // numListenPort
            // 
            this.numListenPort.Location = new System.Drawing.Point(110, 44);
            this.numListenPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numListenPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numListenPort.Name = "numListenPort";
            this.numListenPort.Size = new System.Drawing.Size(190, 22);
            this.numListenPort.TabIndex = 1;
            this.numListenPort.Value = new decimal(new int[] { 2320, 0, 0, 0 });
            // 
            // chkUseHttps
            // 
            this.chkUseHttps.AutoSize = true;
            this.chkUseHttps.Location = new System.Drawing.Point(110, 76);
            this.chkUseHttps.Name = "chkUseHttps";
            this.chkUseHttps.TabIndex = 2;
            this.chkUseHttps.Text = "Use HTTPS";
            // 
            // btn_OK
            // 
            this.btn_OK.Location = new System.Drawing.Point(110, 110);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(90, 28);
            this.btn_OK.TabIndex = 3;
            this.btn_OK.Text = "OK";
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(210, 110);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(90, 28);
            this.btn_Cancel.TabIndex = 4;
            this.btn_Cancel.Text = "Cancel";
            // 
            // RestServerFormSettings
            // 
            this.AcceptButton = this.btn_OK;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(320, 152);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtBox_HostName);
            this.Controls.Add(this.numListenPort);
            this.Controls.Add(this.chkUseHttps);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RestServerFormSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "REST Server Settings";
            this.Load += new System.EventHandler(this.RestServerFormSettings_OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.numListenPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtBox_HostName;
        private System.Windows.Forms.NumericUpDown numListenPort;
        private System.Windows.Forms.CheckBox chkUseHttps;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
    }
}
