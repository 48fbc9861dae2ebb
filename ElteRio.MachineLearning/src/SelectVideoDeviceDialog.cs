/*
 * Lists DirectShow's video input devices and lets the user pick one; OK copies the chosen
 * CVideoDevice into SelectedVideoDevice and closes with DialogResult.OK. GetVideoInputDevices is
 * static, so it also works without the form. On Load the form keeps the returned list in
 * m_VideoDevices and fills the list box with the same objects in the same order. That shared order
 * is what lets btnOK_Click turn the list box's SelectedIndex back into a device. Cancel closes
 * through the button's DialogResult and leaves SelectedVideoDevice null.
 */
namespace ElteRio.MachineLearning
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows.Forms;

    using ElteRio.Windows.Theme;
    using ElteRio.WhiteLabel;

    /// <summary>
    /// Class SelectVideoDeviceDialog lists the video input devices and lets the user pick one.
    /// </summary>
    public class SelectVideoDeviceDialog : Form
    {
        /// <summary>
        /// CLSID_VideoInputDeviceCategory, the DirectShow category of cameras.
        /// </summary>
        private static Guid VideoInputDeviceCategory = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");

        private StaticTitleBar pnlTitlebar;
        private ListBox lstDevices;
        private TableLayoutPanel tblButtons;
        private ButtonEx btnOK;
        private ButtonEx btnCancel;

        /// <summary>
        /// Load replaces this list. Its indexes match the list box items one to one, because both
        /// are filled from the same list.
        /// </summary>
        private List<CVideoDevice> m_VideoDevices = new List<CVideoDevice>();

        /// <summary>
        /// Gets the device chosen with OK, or null.
        /// </summary>
        public CVideoDevice SelectedVideoDevice { get; private set; }

        public SelectVideoDeviceDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Lists the video input devices in DirectShow's order, each with its friendly name. When
        /// the enumerator can't be created, the list is empty.
        /// </summary>
        public static List<CVideoDevice> GetVideoInputDevices()
        {
            // The list is returned on every path. After a COMException it holds the devices read
            // before the failure.
            List<CVideoDevice> devices = new List<CVideoDevice>();
            object deviceEnum = null;
            IEnumMoniker enumMoniker = null;
            try
            {
                deviceEnum = new CSystemDeviceEnum();
                // S_FALSE with a null enumerator means the category is empty.
                if (((ICreateDevEnum)deviceEnum).CreateClassEnumerator(ref VideoInputDeviceCategory, out enumMoniker, 0) != 0 || enumMoniker == null)
                {
                    return devices;
                }

                // This one-slot buffer makes Next return one moniker per call. The loop ends when
                // Next returns anything but S_OK (0) or hands back a null pointer.
                IntPtr[] monikers = new IntPtr[1];
                while (((IEnumMonikerPointers)enumMoniker).Next(1, monikers, IntPtr.Zero) == 0 && monikers[0] != IntPtr.Zero)
                {
                    // GetObjectForIUnknown gives the runtime wrapper its own reference, so the raw
                    // pointer from Next is released at once. The wrapper itself is released after
                    // the name has been read.
                    IMoniker moniker = (IMoniker)Marshal.GetObjectForIUnknown(monikers[0]);
                    Marshal.Release(monikers[0]);
                    // DeviceIndex is the count before the add, so the first device gets 0 and the
                    // second gets 1, which follows DirectShow's order.
                    devices.Add(new CVideoDevice(devices.Count, ReadFriendlyName(moniker)));
                    Marshal.ReleaseComObject(moniker);
                }
            }
            catch (COMException)
            {
            }
            finally
            {
                // These releases run on every path. That includes the early return for an empty
                // category and a COMException in the middle of the loop.
                if (enumMoniker != null)
                {
                    Marshal.ReleaseComObject(enumMoniker);
                }
                if (deviceEnum != null)
                {
                    Marshal.ReleaseComObject(deviceEnum);
                }
            }
            return devices;
        }

        /// <summary>
        /// Binds the moniker to its property bag and reads FriendlyName; a missing or non-string
        /// value gives an empty string. The bag is released even if Read throws. A failing
        /// BindToStorage throws before the try block and reaches the catch in GetVideoInputDevices.
        /// </summary>
        private static string ReadFriendlyName(IMoniker moniker)
        {
            Guid bagId = typeof(IPropertyBag).GUID;
            object bag;
            moniker.BindToStorage(null, null, ref bagId, out bag);
            try
            {
                object name = null;
                ((IPropertyBag)bag).Read("FriendlyName", ref name, IntPtr.Zero);
                return name as string ?? string.Empty;
            }
            finally
            {
                Marshal.ReleaseComObject(bag);
            }
        }

        /// <summary>
        /// Devices are enumerated again each time the dialog loads. The list box shows each
        /// CVideoDevice through its ToString, which returns the name.
        /// </summary>
        private void SelectVideoDeviceDialog_Load(object sender, EventArgs e)
        {
            this.m_VideoDevices = GetVideoInputDevices();
            this.lstDevices.Items.AddRange(this.m_VideoDevices.ToArray());
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Without a chosen device the dialog stays open.
            if (this.lstDevices.SelectedIndex >= 0)
            {
                // The list box position indexes m_VideoDevices directly. This is valid because
                // Load filled both from the same list in the same order.
                this.SelectedVideoDevice = this.m_VideoDevices[this.lstDevices.SelectedIndex];
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTitlebar = new StaticTitleBar();
            this.lstDevices = new ListBox();
            this.tblButtons = new TableLayoutPanel();
            this.btnOK = new ButtonEx();
            this.btnCancel = new ButtonEx();
            this.tblButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTitlebar
            // 
            this.pnlTitlebar.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitlebar.Dock = DockStyle.Top;
            this.pnlTitlebar.Name = "pnlTitlebar";
            this.pnlTitlebar.Size = new System.Drawing.Size(298, 20);
            this.pnlTitlebar.Title = "Select Video Device";
            // 
            // lstDevices
            // 
            this.lstDevices.Dock = DockStyle.Fill;
            this.lstDevices.Name = "lstDevices";
            this.lstDevices.TabIndex = 0;
            // 
            // tblButtons
            // 
            this.tblButtons.BackColor = System.Drawing.Color.White;
            this.tblButtons.ColumnCount = 3;
            this.tblButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tblButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tblButtons.Controls.Add(this.btnOK, 1, 0);
            this.tblButtons.Controls.Add(this.btnCancel, 2, 0);
            this.tblButtons.Dock = DockStyle.Bottom;
            this.tblButtons.Name = "tblButtons";
            this.tblButtons.RowCount = 1;
            this.tblButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tblButtons.Size = new System.Drawing.Size(298, 25);
            // 
            // btnOK
            // 
            this.btnOK.DisplayText = "OK";
            this.btnOK.Dock = DockStyle.Fill;
            this.btnOK.Margin = new Padding(0);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 1;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.DisplayText = "Cancel";
            this.btnCancel.Dock = DockStyle.Fill;
            this.btnCancel.Margin = new Padding(0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 2;
            // 
            // SelectVideoDeviceDialog
            // 
            this.AcceptButton = this.btnOK;
            this.BackColor = System.Drawing.Color.FromArgb(95, 185, 239);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(300, 160);
            this.Controls.Add(this.lstDevices);
            this.Controls.Add(this.tblButtons);
            this.Controls.Add(this.pnlTitlebar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = WLConstants.SystemIcon;
            this.Name = "SelectVideoDeviceDialog";
            this.Padding = new Padding(1);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Select Video Device";
            this.Load += new EventHandler(this.SelectVideoDeviceDialog_Load);
            this.tblButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
