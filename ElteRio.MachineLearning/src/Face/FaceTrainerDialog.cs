namespace ElteRio.MachineLearning.Face
{
    using System;
    using System.Windows.Forms;

    using ElteRio.Common;
    using ElteRio.Windows.Theme;
    using ElteRio.WhiteLabel;

    /// <summary>
    /// Class FaceTrainerDialog.
    /// Implements the <see cref="System.Windows.Forms.Form" />
    /// </summary>
    /// <seealso cref="System.Windows.Forms.Form" />
    public class FaceTrainerDialog : Form
    {
        /// <summary>
        /// The synchronize locker
        /// </summary>
        private static readonly object SyncLocker = new object();

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The title bar
        /// </summary>
        private StaticTitleBar pnlTitlebar;

        /// <summary>
        /// The video screen
        /// </summary>
        private System.Windows.Forms.PictureBox pnlVideoScreen;

        /// <summary>
        /// The buttons table
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tblButtons;

        /// <summary>
        /// The capture button
        /// </summary>
        private ButtonEx btnCapture;

        /// <summary>
        /// Occurs when [on face detected].
        /// </summary>
        public event FaceDetected OnFaceDetected;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                return this.m_Title;
            }
            set
            {
                // Blank titles are ignored and the old title is kept. If the title bar has no
                // handle yet, Load copies the title onto it.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    this.m_Title = value;
                    if (this.pnlTitlebar != null && this.pnlTitlebar.IsHandleCreated)
                    {
                        this.pnlTitlebar.Title = this.m_Title;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the video device.
        /// </summary>
        /// <value>Index of the video device.</value>
        public int VideoDeviceIndex
        {
            get
            {
                return this.m_VideoDeviceIndex;
            }
            set
            {
                // If this is left negative, Load asks the user to pick a device.
                this.m_VideoDeviceIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the face trainer.
        /// </summary>
        /// <value>The face trainer.</value>
        public CFaceTrainer FaceTrainer
        {
            get
            {
                return this.m_FaceTrainer;
            }
            set
            {
                // Load replaces this with a new trainer when a device is known. Closing the dialog
                // disposes it and sets it to null.
                this.m_FaceTrainer = value;
            }
        }

        /// <summary>
        /// The last face detected
        /// </summary>
        private System.Drawing.Image m_LastFaceDetected = null;

        /// <summary>
        /// The m_face trainer
        /// </summary>
        private CFaceTrainer m_FaceTrainer = null;

        private string m_Title = "Face Detector";

        /// <summary>
        /// -1 means no device has been chosen yet.
        /// </summary>
        private int m_VideoDeviceIndex = -1;

        /// <summary>
        /// Gets the last face detected.
        /// </summary>
        /// <value>The last face detected.</value>
        public System.Drawing.Image LastFaceDetected
        {
            get
            {
                return m_LastFaceDetected;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FaceTrainerDialog"/> class.
        /// </summary>
        public FaceTrainerDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the Load event of the FaceTrainerDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void FaceTrainerDialog_Load(object sender, System.EventArgs e)
        {
            // Skips the camera in the designer.
            if (this.DesignMode)
            {
                return;
            }

            this.pnlTitlebar.Title = this.Title;
            this.Text = this.Title;
            
            // If the user cancels, the index stays -1, no trainer is made, and Capture never gets
            // a face to accept.
            if (this.m_VideoDeviceIndex < 0)
            {
                using (SelectVideoDeviceDialog dlg = new SelectVideoDeviceDialog())
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        this.m_VideoDeviceIndex = dlg.SelectedVideoDevice.DeviceIndex;
                    }
                }
            }

            if (this.m_VideoDeviceIndex >= 0)
            {
                this.m_FaceTrainer = new CFaceTrainer(this.m_VideoDeviceIndex, this.pnlVideoScreen);
                // Faces reach this dialog only through this handler, on each qualifying detector
                // tick.
                this.m_FaceTrainer.OnFaceDetected += this.OnFaceDetected_Handler;
            }

            // In Win32 SetWindowPos terms, -1 is HWND_TOPMOST and 0x0001 | 0x0002 are SWP_NOSIZE |
            // SWP_NOMOVE. Only the z-order changes, and the dialog stays above other windows.
            TopMost = true;
            this.BringToFront();
            CWin32NativeMethods.SetWindowPos(this.Handle, -1, 0, 0, 0, 0, 0x0001 | 0x0002);
        }

        /// <summary>
        /// Handles the FormClosing event of the FaceTrainerDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
        private void FaceTrainerDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Disposing the trainer stops its timer and releases the camera, so no face event
            // arrives after closing.
            if (m_FaceTrainer != null)
            {
                m_FaceTrainer.Dispose();
                m_FaceTrainer = null;
            }
        }

        /// <summary>
        /// Handles the event of the OnFaceDetected.
        /// </summary>
        /// <param name="faceImage">The face image.</param>
        private void OnFaceDetected_Handler(System.Drawing.Image faceImage)
        {
            if (faceImage != null)
            {
                // SyncLocker is static, so this lock is shared by every dialog instance.
                lock (SyncLocker)
                {
                    if (faceImage != null)
                    {
                        // Each detection replaces the stored face, so Capture takes the latest
                        // face seen before the click.
                        this.m_LastFaceDetected = faceImage;
                        if (this.OnFaceDetected != null)
                        {
                            this.OnFaceDetected.Invoke(faceImage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the btnCapture control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnCapture_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modal dialog with OK. Until a face has been detected,
            // the click does nothing.
            lock (FaceTrainerDialog.SyncLocker)
            {
                if (this.LastFaceDetected != null)
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaceTrainerDialog));
            this.pnlVideoScreen = new System.Windows.Forms.PictureBox();
            this.pnlTitlebar = new StaticTitleBar();
            this.tblButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnCapture = new ButtonEx();
            ((System.ComponentModel.ISupportInitialize)(this.pnlVideoScreen)).BeginInit();
            this.tblButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlVideoScreen
            // 
            this.pnlVideoScreen.BackColor = System.Drawing.Color.White;
            this.pnlVideoScreen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlVideoScreen.Location = new System.Drawing.Point(1, 21);
            this.pnlVideoScreen.Name = "pnlVideoScreen";
            this.pnlVideoScreen.Size = new System.Drawing.Size(198, 178);
            this.pnlVideoScreen.TabIndex = 0;
            this.pnlVideoScreen.TabStop = false;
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
            // tblButtons
            // 
            this.tblButtons.BackColor = System.Drawing.Color.White;
            this.tblButtons.ColumnCount = 3;
            this.tblButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tblButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblButtons.Controls.Add(this.btnCapture, 1, 0);
            this.tblButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tblButtons.Location = new System.Drawing.Point(1, 199);
            this.tblButtons.Name = "tblButtons";
            this.tblButtons.RowCount = 1;
            this.tblButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblButtons.Size = new System.Drawing.Size(198, 25);
            this.tblButtons.TabIndex = 3;
            // 
            // btnCapture
            // 
            this.btnCapture.DisplayText = "";
            this.btnCapture.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCapture.Font = new System.Drawing.Font("Tahoma", 9.5F);
            this.btnCapture.Location = new System.Drawing.Point(49, 0);
            this.btnCapture.Margin = new System.Windows.Forms.Padding(0);
            this.btnCapture.Name = "btnCapture";
            this.btnCapture.Size = new System.Drawing.Size(100, 25);
            this.btnCapture.TabIndex = 0;
            this.btnCapture.Text = "Capture";
            this.btnCapture.UseVisualStyleBackColor = true;
            this.btnCapture.Click += new System.EventHandler(this.btnCapture_Click);
            // 
            // FaceTrainerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(95, 185, 239);
            this.ClientSize = new System.Drawing.Size(200, 225);
            this.Controls.Add(this.pnlVideoScreen);
            this.Controls.Add(this.tblButtons);
            this.Controls.Add(this.pnlTitlebar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = WLConstants.SystemIcon;
            this.Name = "FaceTrainerDialog";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VideoPlayerDialog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FaceTrainerDialog_FormClosing);
            this.Load += new System.EventHandler(this.FaceTrainerDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pnlVideoScreen)).EndInit();
            this.tblButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
