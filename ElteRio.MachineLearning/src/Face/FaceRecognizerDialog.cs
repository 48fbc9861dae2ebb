/*
 * Shows a camera feed in a 200x200 borderless window at the bottom-right of the primary screen and
 * announces recognized faces. On Load it resolves a video device, asking the user when none was
 * set. It then builds a CFaceRecognizer that draws into pnlVideoScreen using LBPH and subscribes
 * to its recognition event. Each new face id shows the name label, stamps and starts a timer, and
 * forwards the event to OnFaceRecognized subscribers. The timer hides the label once more than 5
 * seconds have passed, and closing the form disposes the recognizer.
 */
using ElteRio.Common;
using ElteRio.Windows.Theme;
using ElteRio.WhiteLabel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ElteRio.MachineLearning.Face
{
    public partial class FaceRecognizerDialog : Form
    {
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Extended window style flags combined into CreateParams below.
        /// </summary>
        const int WS_EX_NOACTIVATE = 0x8000000;
        const int WS_EX_TOPMOST = 0x00000008;
        const int WS_EX_WINDOWEDGE = 0x00000100;
        const int WS_CHILD = 0x40000000;
        const Int32 WS_EX_TOOLWINDOW = 0x00000080;

        /// <summary>
        /// Recomputed from the primary screen's working area on every read. On a 1920x1040 working
        /// area this gives (1720, 840).
        /// </summary>
        public Point LocationPoint
        {
            // The 200-pixel offsets match the 200x200 ClientSize set by the designer, so the
            // window sits flush against the working area's bottom-right corner.
            get 
			{
			    return new Point(Screen.PrimaryScreen.WorkingArea.Width - 200, Screen.PrimaryScreen.WorkingArea.Height - 200);
			}
            set 
			{ 
			
			}
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var Params = base.CreateParams;
                // Style is assigned rather than OR'd, so every style bit from the base class is
                // replaced by WS_CHILD alone.
                Params.Style = WS_CHILD;

                {
                    // Tool window, topmost and no-activate extended styles are added on top of the
                    // base extended style, and the initial position comes from LocationPoint.
                    Params.ExStyle |= WS_EX_WINDOWEDGE | WS_EX_TOOLWINDOW | WS_EX_TOPMOST | WS_EX_NOACTIVATE;
                    Params.X = LocationPoint.X;
                    Params.Y = LocationPoint.Y;
                }
                return Params;
            }
        }

        public event FaceRecognized OnFaceRecognized;

        public string Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                // Null, empty or whitespace values are ignored, so the previous title stays.
                if (string.IsNullOrWhiteSpace(value) == false)
                {
                    m_Title = value;

                    // The title bar is updated only once its handle exists; before that, Load
                    // copies Title into it.
                    if (pnlTitlebar != null &&
                        pnlTitlebar.IsHandleCreated == true)
                    {
                        pnlTitlebar.Title = m_Title;
                    }
                }
            }
        }
        public int VideoDeviceIndex
        {
            get
            {
                return m_VideoDeviceIndex;
            }
            set
            {
                m_VideoDeviceIndex = value;
            }
        }

        public CFaceRecognizer FaceRecognizer
        {
            get
            {
                return m_FaceRecognizer;
            }
            set
            {
                m_FaceRecognizer = value;
            }
        }
        public bool ContinueRecognizing
        {
            get
            {
                return m_ContinueRecognizing;
            }
            set
            {
                m_ContinueRecognizing = value;

                // Forwarded only when a recognizer exists; Load copies the stored value into a
                // recognizer it creates later.
                if (m_FaceRecognizer != null)
                {
                    m_FaceRecognizer.ContinueRecognizing = value;
                }
            }
        }

        private DateTime m_TimerEnabledAt = DateTime.Now;
        /// <summary>
        /// Static, so the last id is shared by every instance of the dialog; -1 means no face is
        /// currently shown.
        /// </summary>
        private static int LastRecognizedFaceId = -1;

        private Timer m_Timer;
        private CFaceRecognizer m_FaceRecognizer;
        private string m_Title = "Face Recognizer";
        public bool m_ContinueRecognizing = false;
        /// <summary>
        /// A negative index means no device is chosen yet, which makes Load show the device
        /// selection dialog.
        /// </summary>
        private int m_VideoDeviceIndex = -1;

        public FaceRecognizerDialog()
        {
            InitializeComponent();
        }

        private void FaceRecognizerDialog_Load(object sender, EventArgs e)
        {
            if (this.DesignMode == true)
                return;

            pnlTitlebar.Title = Title;
            this.Text = Title;
            if (m_VideoDeviceIndex < 0)
            {
                using (SelectVideoDeviceDialog Dlg = new SelectVideoDeviceDialog())
                {
                    if (Dlg.ShowDialog() == DialogResult.OK)
                        m_VideoDeviceIndex = Dlg.SelectedVideoDevice.DeviceIndex;
                }
            }

            // If the user cancels the selection dialog, the index stays negative and no recognizer
            // is created.
            if (m_VideoDeviceIndex >= 0)
            {
                m_FaceRecognizer = new CFaceRecognizer(m_VideoDeviceIndex, pnlVideoScreen, enRecognitionAlgorithm.LBPH);
                m_FaceRecognizer.ContinueRecognizing = m_ContinueRecognizing;
                m_FaceRecognizer.OnFaceRecognized += new FaceRecognized(OnFaceRecognized_Handler);
            }

            // Created disabled; only OnFaceRecognized_Handler enables it.
            m_Timer = new Timer() { Enabled = false };
            m_Timer.Tick += new EventHandler(Timer_Tick);
        }
        private void FaceRecognizerDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_FaceRecognizer != null)
            {
                m_FaceRecognizer.Dispose();
                m_FaceRecognizer = null;
            }
        }

        private void FaceRecognizerDialog_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == true)
            {
                Location = LocationPoint;
                Location = LocationPoint;
            }
        }
        private void OnFaceRecognized_Handler(int FaceId, string FaceName, Image FaceImage)
        {
            // The same id reported again is ignored until Timer_Tick resets the last id. For
            // example, id 7 reported at 0 s and again at 2 s is shown once, and can be shown again
            // only after the label is hidden.
            if (LastRecognizedFaceId == FaceId)
                return;

            LastRecognizedFaceId = FaceId;
            if (string.IsNullOrWhiteSpace(FaceName) == false)
            {
                lblFaceName.Text = FaceName;
            }
            else
            {
                // Faces without a usable name are labelled with their numeric id.
                lblFaceName.Text = FaceId.ToString();
            }
            lblFaceName.Visible = true;
            m_Timer.Enabled = true;
            // The timestamp restarts with each new face, so the 5-second window counts from the
            // latest recognition.
            m_TimerEnabledAt = DateTime.Now;

            if (OnFaceRecognized != null)
                OnFaceRecognized(FaceId, FaceName, FaceImage);
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Elapsed wall-clock time is checked instead of counting ticks, so the hide happens on
            // the first tick after 5 seconds have passed.
            if ((DateTime.Now - m_TimerEnabledAt).TotalSeconds > 5)
            {
                LastRecognizedFaceId = -1;
                lblFaceName.Visible = false;
                m_Timer.Enabled = false;
            }
        }
        public void Train(List<int> _FaceIdList, Dictionary<int, string> _FaceNameList, List<Image> _FaceImagesList)
        {
            // Calls the recognizer directly, so Load must already have created it, which needs a
            // video device index of 0 or more.
            m_FaceRecognizer.Train(_FaceIdList, _FaceNameList, _FaceImagesList);
        }
    }
}
