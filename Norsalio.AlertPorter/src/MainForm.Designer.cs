using Norsalio.License;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norsalio.Common;

namespace Norsalio.AlertPorter
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // components owns the timer, the context menu and the tray icon. Disposing it stops
            // the status polling and removes the icon from the tray.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlertPorter.MainForm));
            this.btn_SaveSettings = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.numUpDw_GCorePortNum = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.picBox_ShowPassword = new System.Windows.Forms.PictureBox();
            this.btn_TestGCoreConn = new System.Windows.Forms.Button();
            this.lbl_TestGCoreResult = new System.Windows.Forms.Label();
            this.txtBox_GCorePassword = new System.Windows.Forms.TextBox();
            this.txtBox_GCoreUserName = new System.Windows.Forms.TextBox();
            this.txtBox_GCoreHostName = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.numListenPort = new System.Windows.Forms.NumericUpDown();
            this.chkUseHttps = new System.Windows.Forms.CheckBox();
            this.lbl_ServiceStatus = new System.Windows.Forms.Label();
            this.grpBox_ServiceStatus = new System.Windows.Forms.GroupBox();
            this.timer_ServiceStatus = new System.Windows.Forms.Timer(this.components);
            this.startServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.programLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDw_GCorePortNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBox_ShowPassword)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numListenPort)).BeginInit();
            this.grpBox_ServiceStatus.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_SaveSettings
            // 
            this.btn_SaveSettings.Location = new System.Drawing.Point(597, 219);
            this.btn_SaveSettings.Margin = new System.Windows.Forms.Padding(4);
            this.btn_SaveSettings.Name = "btn_SaveSettings";
            this.btn_SaveSettings.Size = new System.Drawing.Size(100, 28);
            this.btn_SaveSettings.TabIndex = 5;
            this.btn_SaveSettings.Text = "Save";
            this.btn_SaveSettings.UseVisualStyleBackColor = true;
            this.btn_SaveSettings.Click += new System.EventHandler(this.btn_SaveGCoreSettings_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Location = new System.Drawing.Point(700, 219);
            this.btn_Cancel.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(100, 28);
            this.btn_Cancel.TabIndex = 6;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.numUpDw_GCorePortNum);
            this.groupBox4.Controls.Add(this.label5);
            this.groupBox4.Controls.Add(this.picBox_ShowPassword);
            this.groupBox4.Controls.Add(this.btn_TestGCoreConn);
            this.groupBox4.Controls.Add(this.lbl_TestGCoreResult);
            this.groupBox4.Controls.Add(this.txtBox_GCorePassword);
            this.groupBox4.Controls.Add(this.txtBox_GCoreUserName);
            this.groupBox4.Controls.Add(this.txtBox_GCoreHostName);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Location = new System.Drawing.Point(16, 15);
            this.groupBox4.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox4.Size = new System.Drawing.Size(349, 246);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "G-Core Server";
            // 
            // numUpDw_GCorePortNum
            // 
            this.numUpDw_GCorePortNum.Location = new System.Drawing.Point(109, 77);
            this.numUpDw_GCorePortNum.Margin = new System.Windows.Forms.Padding(4);
            this.numUpDw_GCorePortNum.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numUpDw_GCorePortNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numUpDw_GCorePortNum.Name = "numUpDw_GCorePortNum";
            this.numUpDw_GCorePortNum.Size = new System.Drawing.Size(192, 22);
            this.numUpDw_GCorePortNum.TabIndex = 12;
            this.numUpDw_GCorePortNum.Value = new decimal(new int[] {
            13333,
            0,
            0,
            0});
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 81);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(85, 16);
            this.label5.TabIndex = 13;
            this.label5.Text = "Port Number:";
            // 
            // picBox_ShowPassword
            // 
            this.picBox_ShowPassword.Image = ((System.Drawing.Image)(resources.GetObject("picBox_ShowPassword.Image")));
            this.picBox_ShowPassword.InitialImage = ((System.Drawing.Image)(resources.GetObject("picBox_ShowPassword.InitialImage")));
            this.picBox_ShowPassword.Location = new System.Drawing.Point(309, 161);
            this.picBox_ShowPassword.Margin = new System.Windows.Forms.Padding(4);
            this.picBox_ShowPassword.Name = "picBox_ShowPassword";
            this.picBox_ShowPassword.Size = new System.Drawing.Size(31, 25);
            this.picBox_ShowPassword.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picBox_ShowPassword.TabIndex = 9;
            this.picBox_ShowPassword.TabStop = false;
            this.picBox_ShowPassword.Tag = "0";
            this.picBox_ShowPassword.Click += new System.EventHandler(this.picBox_ShowPassword_Click);
            this.picBox_ShowPassword.MouseEnter += new System.EventHandler(this.picBox_ShowPassword_MouseEnter);
            // 
            // btn_TestGCoreConn
            // 
            this.btn_TestGCoreConn.Location = new System.Drawing.Point(201, 202);
            this.btn_TestGCoreConn.Margin = new System.Windows.Forms.Padding(4);
            this.btn_TestGCoreConn.Name = "btn_TestGCoreConn";
            this.btn_TestGCoreConn.Size = new System.Drawing.Size(100, 28);
            this.btn_TestGCoreConn.TabIndex = 4;
            this.btn_TestGCoreConn.Text = "Test";
            this.btn_TestGCoreConn.UseVisualStyleBackColor = true;
            this.btn_TestGCoreConn.Click += new System.EventHandler(this.btn_TestGCoreConn_Click);
            // 
            // lbl_TestGCoreResult
            // 
            this.lbl_TestGCoreResult.Location = new System.Drawing.Point(15, 205);
            this.lbl_TestGCoreResult.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_TestGCoreResult.Name = "lbl_TestGCoreResult";
            this.lbl_TestGCoreResult.Size = new System.Drawing.Size(179, 27);
            this.lbl_TestGCoreResult.TabIndex = 8;
            // 
            // txtBox_GCorePassword
            // 
            this.txtBox_GCorePassword.Location = new System.Drawing.Point(109, 161);
            this.txtBox_GCorePassword.Margin = new System.Windows.Forms.Padding(4);
            this.txtBox_GCorePassword.Name = "txtBox_GCorePassword";
            this.txtBox_GCorePassword.Size = new System.Drawing.Size(191, 22);
            this.txtBox_GCorePassword.TabIndex = 3;
            this.txtBox_GCorePassword.Text = "masterkey";
            this.txtBox_GCorePassword.UseSystemPasswordChar = true;
            // 
            // txtBox_GCoreUserName
            // 
            this.txtBox_GCoreUserName.Location = new System.Drawing.Point(109, 122);
            this.txtBox_GCoreUserName.Margin = new System.Windows.Forms.Padding(4);
            this.txtBox_GCoreUserName.Name = "txtBox_GCoreUserName";
            this.txtBox_GCoreUserName.Size = new System.Drawing.Size(191, 22);
            this.txtBox_GCoreUserName.TabIndex = 2;
            this.txtBox_GCoreUserName.Text = "sysadmin";
            // 
            // txtBox_GCoreHostName
            // 
            this.txtBox_GCoreHostName.Location = new System.Drawing.Point(109, 36);
            this.txtBox_GCoreHostName.Margin = new System.Windows.Forms.Padding(4);
            this.txtBox_GCoreHostName.Name = "txtBox_GCoreHostName";
            this.txtBox_GCoreHostName.Size = new System.Drawing.Size(191, 22);
            this.txtBox_GCoreHostName.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(5, 166);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(73, 16);
            this.label7.TabIndex = 3;
            this.label7.Text = "Password: ";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(5, 122);
            this.label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(82, 16);
            this.label11.TabIndex = 2;
            this.label11.Text = "User Name: ";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(5, 36);
            this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(81, 16);
            this.label8.TabIndex = 0;
            this.label8.Text = "Host Name: ";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.numListenPort);
            this.groupBox2.Controls.Add(this.chkUseHttps);
            this.groupBox2.Location = new System.Drawing.Point(379, 15);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new System.Drawing.Size(423, 97);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Local Host To Receive Alets from Vaidio Server";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 39);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(85, 16);
            this.label3.TabIndex = 0;
            this.label3.Text = "Port Number:";
            // 
            // numListenPort
            // 
            this.numListenPort.Location = new System.Drawing.Point(109, 36);
            this.numListenPort.Margin = new System.Windows.Forms.Padding(4);
            this.numListenPort.Maximum = new decimal(new int[] {
            65536,
            0,
            0,
            0});
            this.numListenPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numListenPort.Name = "numListenPort";
            this.numListenPort.Size = new System.Drawing.Size(192, 22);
            this.numListenPort.TabIndex = 0;
            this.numListenPort.Value = new decimal(new int[] {
            2320,
            0,
            0,
            0});
            // 
            // chkUseHttps
            // 
            this.chkUseHttps.AutoSize = true;
            this.chkUseHttps.Checked = true;
            this.chkUseHttps.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUseHttps.Location = new System.Drawing.Point(309, 38);
            this.chkUseHttps.Margin = new System.Windows.Forms.Padding(4);
            this.chkUseHttps.Name = "chkUseHttps";
            this.chkUseHttps.Size = new System.Drawing.Size(103, 20);
            this.chkUseHttps.TabIndex = 1;
            this.chkUseHttps.Text = "Use HTTPS";
            this.chkUseHttps.UseVisualStyleBackColor = true;
            // 
            // lbl_ServiceStatus
            // 
            this.lbl_ServiceStatus.AutoSize = true;
            this.lbl_ServiceStatus.BackColor = System.Drawing.Color.White;
            this.lbl_ServiceStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_ServiceStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbl_ServiceStatus.Location = new System.Drawing.Point(16, 31);
            this.lbl_ServiceStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_ServiceStatus.MinimumSize = new System.Drawing.Size(389, 25);
            this.lbl_ServiceStatus.Name = "lbl_ServiceStatus";
            this.lbl_ServiceStatus.Size = new System.Drawing.Size(389, 25);
            this.lbl_ServiceStatus.TabIndex = 0;
            this.lbl_ServiceStatus.Text = "Getting Status...";
            this.lbl_ServiceStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grpBox_ServiceStatus
            // 
            this.grpBox_ServiceStatus.Controls.Add(this.lbl_ServiceStatus);
            this.grpBox_ServiceStatus.Location = new System.Drawing.Point(379, 126);
            this.grpBox_ServiceStatus.Margin = new System.Windows.Forms.Padding(4);
            this.grpBox_ServiceStatus.Name = "grpBox_ServiceStatus";
            this.grpBox_ServiceStatus.Padding = new System.Windows.Forms.Padding(4);
            this.grpBox_ServiceStatus.Size = new System.Drawing.Size(423, 75);
            this.grpBox_ServiceStatus.TabIndex = 8;
            this.grpBox_ServiceStatus.TabStop = false;
            this.grpBox_ServiceStatus.Text = "Service Status";
            // 
            // timer_ServiceStatus
            // 
            this.timer_ServiceStatus.Enabled = true;
            this.timer_ServiceStatus.Interval = 1000;
            this.timer_ServiceStatus.Tick += new System.EventHandler(this.timer_ServiceStatus_Tick);
            // 
            // startServiceToolStripMenuItem
            // 
            this.startServiceToolStripMenuItem.Name = "startServiceToolStripMenuItem";
            this.startServiceToolStripMenuItem.Size = new System.Drawing.Size(164, 24);
            this.startServiceToolStripMenuItem.Text = "Start Service";
            this.startServiceToolStripMenuItem.Click += new System.EventHandler(this.startServiceToolStripMenuItem_Click);
            // 
            // stopServiceToolStripMenuItem
            // 
            this.stopServiceToolStripMenuItem.Name = "stopServiceToolStripMenuItem";
            this.stopServiceToolStripMenuItem.Size = new System.Drawing.Size(164, 24);
            this.stopServiceToolStripMenuItem.Text = "Stop Service";
            this.stopServiceToolStripMenuItem.Click += new System.EventHandler(this.stopServiceToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(161, 6);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(164, 24);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // activationToolStripMenuItem
            // 
            this.activationToolStripMenuItem.Name = "activationToolStripMenuItem";
            this.activationToolStripMenuItem.Size = new System.Drawing.Size(164, 24);
            this.activationToolStripMenuItem.Text = "Activation";
            this.activationToolStripMenuItem.Click += new System.EventHandler(this.activationToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(161, 6);
            // 
            // programLogToolStripMenuItem
            // 
            this.programLogToolStripMenuItem.Name = "programLogToolStripMenuItem";
            this.programLogToolStripMenuItem.Size = new System.Drawing.Size(164, 24);
            this.programLogToolStripMenuItem.Text = "Program Log";
            this.programLogToolStripMenuItem.Click += new System.EventHandler(this.programLogToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(164, 24);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startServiceToolStripMenuItem,
            this.stopServiceToolStripMenuItem,
            this.toolStripSeparator1,
            this.settingsToolStripMenuItem,
            this.activationToolStripMenuItem,
            this.toolStripSeparator2,
            this.programLogToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(165, 160);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipText = "Geutebrueck Alert Porter";
            this.notifyIcon1.BalloonTipTitle = "Geutebrueck Alert Porter";
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Geutebrueck Alert Porter";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(815, 273);
            this.Controls.Add(this.grpBox_ServiceStatus);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_SaveSettings);
            this.Controls.Add(this.groupBox4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_OnLoad);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDw_GCorePortNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBox_ShowPassword)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numListenPort)).EndInit();
            this.grpBox_ServiceStatus.ResumeLayout(false);
            this.grpBox_ServiceStatus.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btn_SaveSettings;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button btn_TestGCoreConn;
        private System.Windows.Forms.Label lbl_TestGCoreResult;
        private System.Windows.Forms.TextBox txtBox_GCorePassword;
        private System.Windows.Forms.TextBox txtBox_GCoreUserName;
        private System.Windows.Forms.TextBox txtBox_GCoreHostName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numListenPort;
        private System.Windows.Forms.CheckBox chkUseHttps;
        private System.Windows.Forms.PictureBox picBox_ShowPassword;
        private System.Windows.Forms.Label lbl_ServiceStatus;
        private System.Windows.Forms.GroupBox grpBox_ServiceStatus;
        private System.Windows.Forms.Timer timer_ServiceStatus;
        private System.Windows.Forms.NumericUpDown numUpDw_GCorePortNum;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ToolStripMenuItem startServiceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopServiceToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem activationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem programLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        /// <summary>
        /// notifyIcon1 is internal, unlike the other fields, so other code in this assembly can
        /// reach the tray icon.
        /// </summary>
        internal System.Windows.Forms.NotifyIcon notifyIcon1;
    }
}
