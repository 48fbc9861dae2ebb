using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElteRio.Windows.Theme;
using ElteRio.WhiteLabel;

namespace ElteRio.MachineLearning.Face
{
    partial class FaceRecognizerDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaceRecognizerDialog));
            this.pnlVideoScreen = new System.Windows.Forms.PictureBox();
            this.lblFaceName = new System.Windows.Forms.Label();
            this.pnlTitlebar = new StaticTitleBar();
            this.pnlVideoScreen.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlVideoScreen
            // 
            this.pnlVideoScreen.BackColor = System.Drawing.Color.White;
            this.pnlVideoScreen.Controls.Add(this.lblFaceName);
            this.pnlVideoScreen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlVideoScreen.Location = new System.Drawing.Point(1, 21);
            this.pnlVideoScreen.Name = "pnlVideoScreen";
            this.pnlVideoScreen.Size = new System.Drawing.Size(198, 178);
            this.pnlVideoScreen.TabIndex = 0;
            // 
            // lblFaceName
            // 
            this.lblFaceName.AutoEllipsis = true;
            this.lblFaceName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.lblFaceName.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblFaceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFaceName.ForeColor = System.Drawing.Color.White;
            this.lblFaceName.Location = new System.Drawing.Point(0, 158);
            this.lblFaceName.Name = "lblFaceName";
            this.lblFaceName.Size = new System.Drawing.Size(198, 20);
            this.lblFaceName.TabIndex = 0;
            this.lblFaceName.Text = "...";
            this.lblFaceName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblFaceName.Visible = false;
            // 
            // pnlTitlebar
            // 
            this.pnlTitlebar.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitlebar.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitlebar.Location = new System.Drawing.Point(1, 1);
            this.pnlTitlebar.Name = "pnlTitlebar";
            this.pnlTitlebar.Size = new System.Drawing.Size(198, 20);
            this.pnlTitlebar.TabIndex = 2;
            this.pnlTitlebar.Title = null;
            // 
            // FaceRecognizerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(95)))), ((int)(((byte)(185)))), ((int)(((byte)(239)))));
            this.ClientSize = new System.Drawing.Size(200, 200);
            this.Controls.Add(this.pnlVideoScreen);
            this.Controls.Add(this.pnlTitlebar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = WLConstants.SystemIcon;
            this.Name = "FaceRecognizerDialog";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Text = "VideoPlayerDialog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FaceRecognizerDialog_FormClosing);
            this.Load += new System.EventHandler(this.FaceRecognizerDialog_Load);
            this.VisibleChanged += new System.EventHandler(this.FaceRecognizerDialog_VisibleChanged);
            this.pnlVideoScreen.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private PictureBox pnlVideoScreen;
        private StaticTitleBar pnlTitlebar;
        private System.Windows.Forms.Label lblFaceName;
    }
}
