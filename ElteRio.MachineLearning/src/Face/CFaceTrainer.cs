namespace ElteRio.MachineLearning.Face
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using OpenCvSharp;
    using OpenCvSharp.Extensions;

    using ElteRio.Common;

    using Timer = System.Windows.Forms.Timer;

    /// <summary>
    /// Class CFaceTrainer provides the facilities on top of OpenSource OpenCV.
    /// </summary>
    public sealed class CFaceTrainer : IDisposable
    {
        /// <summary>
        /// Member m_TimerFaceDetector field
        /// </summary>
        private Timer m_TimerFaceDetector = null;

        /// <summary>
        /// The m_VideoDeviceIndex
        /// </summary>
        private int m_VideoDeviceIndex = -1;

        /// <summary>
        /// Member m_VideoCapture field
        /// </summary>
        private VideoCapture m_VideoCapture = null;

        /// <summary>
        /// Member m_VideoScreen field
        /// </summary>
        private PictureBox m_VideoScreen = null;

        /// <summary>
        /// Member m_FaceDetector field
        /// </summary>
        private CascadeClassifier m_FaceDetector = null;

        /// <summary>
        /// The m_LastDetectedFaceImage
        /// </summary>
        private Mat m_LastDetectedFaceImage = null;

        /// <summary>
        /// Gets or sets the rectangle thickness.
        /// </summary>
        /// <value>The rectangle thickness.</value>
        public int RectangleThickness { get; set; }

        /// <summary>
        /// Event OnFaceDetected
        /// </summary>
        public event FaceDetected OnFaceDetected;

        /// <summary>
        /// Shared locker
        /// </summary>
        private readonly object SyncLocker = new object();

        /// <summary>
        /// Initializes static members of the <see cref="CFaceTrainer"/> class.
        /// </summary>
        static CFaceTrainer()
        {
            // As in CFaceRecognizer, the native library is loaded before the first instance is
            // built.
            CElteRioMachineLearningAssemblyResolver.LoadUnmanagedDll();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CFaceTrainer"/> class.
        /// </summary>
        private CFaceTrainer()
        {
            this.RectangleThickness = 2;

            // The cascade is copied from this assembly to the working directory because
            // CascadeClassifier is given a file path. CFaceRecognizer writes the same file name.
            // If the resource is missing or blank, m_FaceDetector stays null.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ElteRio.MachineLearning.Face.haar.haarcascade_frontalface_default.xml"))
            {
                if (stream != null)
                {
                    string xml_text = "";
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        xml_text = sr.ReadToEnd();
                    }
                    if (!string.IsNullOrWhiteSpace(xml_text))
                    {
                        File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "haarcascade_frontalface_default.xml"), xml_text);
                        Thread.Sleep(250);
                        this.m_FaceDetector = new CascadeClassifier(Path.Combine(Environment.CurrentDirectory, "haarcascade_frontalface_default.xml"));
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CFaceTrainer"/> class.
        /// </summary>
        /// <param name="_VideoDeviceIndex">Index of the video device.</param>
        /// <param name="_VideoScreen">The video screen.</param>
        /// <exception cref="Exception">
        /// </exception>
        public CFaceTrainer(int _VideoDeviceIndex, PictureBox _VideoScreen) : this()
        {
            if (_VideoDeviceIndex < 0)
            {
                throw new Exception("Invalid video device.");
            }

            // Unlike CFaceRecognizer, a screen is required here.
            if (_VideoScreen == null)
            {
                throw new Exception("Invalid video canvas handle.");
            }

            m_VideoDeviceIndex = _VideoDeviceIndex;
            if (_VideoScreen != null)
            {
                m_VideoScreen = _VideoScreen;

                m_VideoScreen.SizeMode = PictureBoxSizeMode.CenterImage;

                // The requested frame is at most 200 by 180 and never larger than the screen.
                int video_width = 200;
                int video_height = 180;

                if (_VideoScreen.Width < video_width)
                {
                    video_width = _VideoScreen.Width;
                }
                if (_VideoScreen.Height < video_height)
                {
                    video_height = _VideoScreen.Height;
                }
                m_VideoCapture = new VideoCapture(m_VideoDeviceIndex);
                m_VideoCapture.Set(VideoCaptureProperties.FrameWidth, video_width);
                m_VideoCapture.Set(VideoCaptureProperties.FrameHeight, video_height);
            }

            // The timer ticks on the UI thread every 100 ms, starting when construction ends.
            this.m_TimerFaceDetector = new Timer() { Enabled = true, Interval = 100 };
            this.m_TimerFaceDetector.Tick += this.TimerFaceDetector_Tick;
        }

        /// <summary>
        /// Gets the face image.
        /// </summary>
        /// <returns>Image.</returns>
        public Image GetFaceImage()
        {
            // Builds a new Bitmap from the last accepted face on each call, or gives null before
            // the first one.
            return this.m_LastDetectedFaceImage?.ToBitmap();
        }

        /// <summary>
        /// Handles the Tick event of the TimerFaceDetector control.
        /// Watches each frame and raises the face detected event for a detected face.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TimerFaceDetector_Tick(object sender, EventArgs e)
        {
            lock (this.SyncLocker)
            {
                Mat _mat_video = new Mat();
                this.m_VideoCapture.Read(_mat_video);

                if (_mat_video.Empty())
                {
                    CDisposable.DisposeSafely(_mat_video);
                    return;
                }

                // These detection values and the size limits below are kept equal to
                // CFaceRecognizer, so enrolled faces are cut and sized like the faces checked
                // later.
                var strongFaces = this.m_FaceDetector.DetectMultiScale(image: _mat_video,
                                                                        scaleFactor: 1.3,
                                                                        minNeighbors: 5,
                                                                        flags: HaarDetectionTypes.ScaleImage | HaarDetectionTypes.DoRoughSearch,
                                                                        minSize: null,
                                                                        maxSize: null);

                if (strongFaces?.Length > 0)
                {
                    if (!_mat_video.Empty())
                    {
                        // Only a frame with exactly one face counts. Frames with several faces
                        // raise nothing.
                        if (strongFaces?.Length == 1)
                        {
                            var face = strongFaces[0];

                            var faceWidth = strongFaces[0].Width;
                            var faceHeight = strongFaces[0].Height;
                            // A face must be 100 to 200 wide and 40 to 180 tall. A 120 by 120 face
                            // passes, but a 90 by 90 face does not.
                            if (faceWidth <= 200 &&
                                faceHeight <= 180 &&
                                faceWidth >= 100 &&
                                faceHeight >= 40)
                            {
                                CDisposable.DisposeSafely(this.m_LastDetectedFaceImage);

                                // Now just pick the first face in the list of strong faces
                                using (Mat _face_image = new Mat(_mat_video, face))
                                {
                                    // This is the same size as the faces queued for recognition, so
                                    // a captured picture matches what Predict later sees.
                                    this.m_LastDetectedFaceImage = _face_image.Resize(CFaceConstants.MAX_FRAME_SIZE);
                                }

                                // The box is drawn after Resize copied the face, so the border
                                // shows on screen but not in the captured face.
                                Cv2.Rectangle(_mat_video, face, new Scalar(0, 255, 0), this.RectangleThickness, LineTypes.Link8, 0);

                                if (this.OnFaceDetected != null)
                                {
                                    // The event is raised on every qualifying tick, from inside
                                    // the lock, with a new Bitmap each time.
                                    this.OnFaceDetected.Invoke(this.m_LastDetectedFaceImage.ToBitmap());
                                }
                            }
                        }
                    }
                }

                if (this.m_VideoScreen != null)
                {
                    // The previous Bitmap is released before a new one is set each tick.
                    CDisposable.DisposeSafely(this.m_VideoScreen.Image);
                    this.m_VideoScreen.Image = _mat_video.ToBitmap();
                }

                CDisposable.DisposeSafely(_mat_video);
            }
        }

        #region IDisposable Implementation

        /// <summary>
        /// Releases the unmanaged resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // The timer stops first, so no tick uses the detector or capture after they are
            // released. Each release has its own try, so one failure does not stop the rest.
            try
            {
                if (m_TimerFaceDetector != null)
                {
                    m_TimerFaceDetector.Enabled = false;
                }
                CDisposable.DisposeSafely(m_TimerFaceDetector);
                m_TimerFaceDetector = null;
            }
            catch { }

            try
            {
                CDisposable.DisposeSafely(m_FaceDetector);
                m_FaceDetector = null;
            }
            catch { }

            try
            {
                CDisposable.DisposeSafely(m_VideoCapture);
                m_VideoCapture = null;
            }
            catch { }

            try
            {
                CDisposable.DisposeSafely(m_LastDetectedFaceImage);
                m_LastDetectedFaceImage = null;
            }
            catch { }
        }

        #endregion
    }
}
