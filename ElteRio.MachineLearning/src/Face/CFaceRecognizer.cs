namespace ElteRio.MachineLearning.Face
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;

    using OpenCvSharp;
    using OpenCvSharp.Extensions;
    using OpenCvSharp.Face;

    using ElteRio.Common;

    using Timer = System.Windows.Forms.Timer;

    /// <summary>
    /// Class CFaceRecognizer provides the facilities on top of OpenSource OpenCV.
    /// </summary>
    public class CFaceRecognizer : IDisposable
    {
        /// <summary>
        /// Member m_TimerFaceDetector field
        /// </summary>
        private Timer m_TimerFaceDetector = null;

        /// <summary>
        /// The m_TimerFaceRecognizer
        /// </summary>
        private Timer m_TimerFaceRecognizer = null;

        /// <summary>
        /// Member m_VideoDeviceIndex field
        /// </summary>
        private int m_VideoDeviceIndex = -1;

        /// <summary>
        /// The m_VideoScreen
        /// </summary>
        private PictureBox m_VideoScreen = null;

        /// <summary>
        /// The m_VideoCapture
        /// </summary>
        private VideoCapture m_VideoCapture = null;

        /// <summary>
        /// The m_FaceDetector
        /// </summary>
        private CascadeClassifier m_FaceDetector = null;

        /// <summary>
        /// Member m_FaceRecognizer field
        /// </summary>
        private FaceRecognizer m_FaceRecognizer = null;

        /// <summary>
        /// Member m_LastMatchedFaceId field
        /// </summary>
        private int m_LastMatchedFaceId = -1;

        /// <summary>
        /// Member m_LastMatchedFaceImage field
        /// </summary>
        private Mat m_LastMatchedFaceImage = null;

        /// <summary>
        /// Member m_LastDetectedFaceImage field
        /// </summary>
        private Mat m_LastDetectedFaceImage = null;

        /// <summary>
        /// Member m_RecognitionAlgorithm field
        /// </summary>
        private enRecognitionAlgorithm m_RecognitionAlgorithm = enRecognitionAlgorithm.LBPH;

        /// <summary>
        /// Member m_FaceIdList field
        /// </summary>
        private List<int> m_FaceIdList = new List<int>();

        /// <summary>
        /// Member m_FaceNameList field
        /// </summary>
        private Dictionary<int, string> m_FaceNameList = new Dictionary<int, string>();

        /// <summary>
        /// Member m_FaceImagesList field
        /// </summary>
        private List<System.Drawing.Image> m_FaceImagesList = new List<System.Drawing.Image>();

        /// <summary>
        /// The m_GrayScaleFaceImagesList
        /// </summary>
        private List<Tuple<int, Mat>> m_GrayScaleFaceImagesList = new List<Tuple<int, Mat>>();

        /// <summary>
        /// The m_ContinueRecognizing
        /// </summary>
        public bool m_ContinueRecognizing = false;

        /// <summary>
        /// The m_DetectedFacesQueue
        /// </summary>
        public Queue<Mat> m_DetectedFacesQueue = new Queue<Mat>();

        /// <summary>
        /// Gets or sets the rectangle thickness.
        /// </summary>
        /// <value>The rectangle thickness.</value>
        public int RectangleThickness { get; set; }

        /// <summary>
        /// Shared locker
        /// </summary>
        private readonly object SyncLocker = new object();

        /// <summary>
        /// Occurs when [on face recognized].
        /// </summary>
        public event FaceRecognized OnFaceRecognized;

        /// <summary>
        /// Occurs when [on face not recognized].
        /// </summary>
        public event FaceNotRecognized OnFaceNotRecognized;

        /// <summary>
        /// Property RecognitionAlgorithm is a getter property to return the 
        /// recognition algorithm set during the initialization of the facial recognition.
        /// </summary>
        public enRecognitionAlgorithm RecognitionAlgorithm
        {
            get
            {
                return this.m_RecognitionAlgorithm;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [continue recognizing].
        /// </summary>
        /// <value><c>true</c> if [continue recognizing]; otherwise, <c>false</c>.</value>
        public bool ContinueRecognizing
        {
            get
            {
                return m_ContinueRecognizing;
            }
            set
            {
                m_ContinueRecognizing = value;
            }
        }

        /// <summary>
        /// Gets the face identifier list.
        /// </summary>
        /// <value>The face identifier list.</value>
        public List<int> FaceIdList
        {
            get
            {
                // Returns the list given to the last successful Train, or an empty one after a
                // rejected call.
                return m_FaceIdList;
            }
        }

        /// <summary>
        /// Gets or sets the face name list.
        /// </summary>
        /// <value>The face name list.</value>
        public Dictionary<int, string> FaceNameList
        {
            get
            {
                return this.m_FaceNameList;
            }
            set
            {
                this.m_FaceNameList = value;
            }
        }

        /// <summary>
        /// Gets the face images list.
        /// </summary>
        /// <value>The face images list.</value>
        public List<Image> FaceImagesList
        {
            get
            {
                return m_FaceImagesList;
            }
        }

        /// <summary>
        /// Gets the gray scale face images list.
        /// </summary>
        /// <value>The gray scale face images list.</value>
        public List<Tuple<int, Mat>> GrayScaleFaceImagesList
        {
            get
            {
                // Holds only the pairs actually trained, so it can be shorter than FaceIdList when
                // an image converted empty.
                return this.m_GrayScaleFaceImagesList;
            }
        }

        /// <summary>
        /// Initializes static members of the <see cref="CFaceRecognizer"/> class.
        /// </summary>
        static CFaceRecognizer()
        {
            // A static constructor runs before the first instance is built, so the native OpenCV
            // library is loaded before any OpenCvSharp object below is created.
            CElteRioMachineLearningAssemblyResolver.LoadUnmanagedDll();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CFaceRecognizer"/> class.
        /// </summary>
        private CFaceRecognizer()
        {
            this.RectangleThickness = 2;

            // CascadeClassifier is given a file path here, so the cascade embedded in this
            // assembly is first written to the working directory. If the resource is missing or
            // blank, m_FaceDetector stays null.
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
                        // The file is overwritten on every construction, at whatever
                        // Environment.CurrentDirectory is at that moment.
                        File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "haarcascade_frontalface_default.xml"), xml_text);
                        Thread.Sleep(250);
                        this.m_FaceDetector = new CascadeClassifier(Path.Combine(Environment.CurrentDirectory, "haarcascade_frontalface_default.xml"));
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CFaceRecognizer"/> class.
        /// </summary>
        /// <param name="_VideoDeviceIndex">Index of the video device.</param>
        /// <param name="_VideoScreen">The video screen.</param>
        /// <param name="_RecognitionAlgorithm"></param>
        /// <exception cref="System.Exception">
        /// </exception>
        public CFaceRecognizer(int _VideoDeviceIndex, PictureBox _VideoScreen, enRecognitionAlgorithm _RecognitionAlgorithm = enRecognitionAlgorithm.LBPH) : this()
        {
            if (_VideoDeviceIndex < 0)
            {
                throw new Exception("Invalid video device.");
            }

            m_VideoDeviceIndex = _VideoDeviceIndex;
            this.m_RecognitionAlgorithm = _RecognitionAlgorithm;

            // Any value other than Eigen or Fisher falls through to LBPH. With a threshold of
            // Double.MaxValue, no prediction is turned into -1 for being too far, so a trained
            // model always names its closest label. For Eigen and Fisher, 0 components keeps all
            // of them.
            switch (this.m_RecognitionAlgorithm)
            {
                case enRecognitionAlgorithm.Eigen:
                    this.m_FaceRecognizer = EigenFaceRecognizer.Create(0, Double.MaxValue);
                    break;
                case enRecognitionAlgorithm.Fisher:
                    this.m_FaceRecognizer = FisherFaceRecognizer.Create(0, Double.MaxValue);
                    break;
                default:
                    // LBPH arguments are radius 1, 8 neighbours and an 8 by 8 grid of cells.
                    this.m_FaceRecognizer = LBPHFaceRecognizer.Create(1, 8, 8, 8, Double.MaxValue);
                    break;
            }

            // The camera is opened only when a screen is given; with no screen, m_VideoCapture
            // stays null.
            if (_VideoScreen != null)
            {
                this.m_VideoScreen = _VideoScreen;
                
                this.m_VideoScreen.SizeMode = PictureBoxSizeMode.CenterImage;

                // The requested frame is at most 200 by 180 and never larger than the screen. A
                // 198 by 178 box asks for 198 by 178. The camera may still deliver another size.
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

            // Windows Forms timers tick on the UI thread, so the detector and recognizer ticks
            // never run at the same time. Both start as soon as the constructor returns.
            m_TimerFaceDetector = new Timer() { Enabled = true, Interval = 100 };
            m_TimerFaceDetector.Tick += TimerFaceDetector_Tick;

            m_TimerFaceRecognizer = new Timer() { Enabled = true, Interval = 100 };
            m_TimerFaceRecognizer.Tick += TimerFaceRecognizer_Tick;
        }

        /// <summary>
        /// Trains the specified face identifier.
        /// </summary>
        /// <param name="_FaceIdList">The face identifier.</param>
        /// <param name="_FaceNameList">The face name.</param>
        /// <param name="_FaceImagesList">The face images list.</param>
        public void Train(List<int> _FaceIdList, Dictionary<int, string> _FaceNameList, List<Image> _FaceImagesList)
        {
            // Ids and images pair by index, so both lists must be non-empty and the same length.
            // Otherwise the lists are emptied and the recognizer keeps whatever model it already
            // had. The caller's lists are stored as they are, not copied. Both ways the grayscale
            // copies of an earlier call are replaced, so they are released first.
            foreach (Tuple<int, Mat> _gray_face in this.m_GrayScaleFaceImagesList)
            {
                CDisposable.DisposeSafely(_gray_face.Item2);
            }

            if (_FaceIdList != null && _FaceIdList.Count > 0 && _FaceImagesList != null && _FaceImagesList.Count > 0 && _FaceIdList.Count == _FaceImagesList.Count)
            {
                m_FaceIdList = _FaceIdList;
                m_FaceNameList = _FaceNameList;
                m_FaceImagesList = _FaceImagesList;

                this.m_GrayScaleFaceImagesList = new List<Tuple<int, Mat>>();

                for (int i = 0, n = m_FaceImagesList.Count; i < n; i++)
                {
                    // Copying into a new Bitmap gives a 32-bit ARGB image, so ToMat yields the
                    // four channels that BGRA2GRAY expects.
                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(this.m_FaceImagesList[i]))
                    {
                        using (Mat src = bitmap.ToMat())
                        {
                            // An image that converts empty is dropped together with its id, so ids
                            // and Mats stay paired.
                            if (!src.Empty())
                            {
                                Mat gray = new Mat();

                                Cv2.CvtColor(src, gray, ColorConversionCodes.BGRA2GRAY);

                                if (!gray.Empty())
                                {
                                    this.m_GrayScaleFaceImagesList.Add(new Tuple<int, Mat>(this.m_FaceIdList[i], gray));
                                }
                            }
                        }
                    }
                }

                // Train discards any earlier model and learns only these pairs. Eigen and Fisher
                // need every image the same size, and Fisher also needs at least two distinct ids.
                m_FaceRecognizer.Train(m_GrayScaleFaceImagesList.Select((t) => { return t.Item2; }), 
                                       m_GrayScaleFaceImagesList.Select((t) => { return t.Item1; }));
            }
            else
            {
                this.m_FaceIdList = new List<int>();
                this.m_FaceImagesList = new List<Image>();
                this.m_GrayScaleFaceImagesList = new List<Tuple<int, Mat>>();
            }
        }

        /// <summary>
        /// Handles the Tick event of the TimerFaceDetector control.
        /// Watches each frame and stores the detected face in the face detector queue.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TimerFaceDetector_Tick(object sender, EventArgs e)
        {
            lock (SyncLocker)
            {
                Mat _mat_video = new Mat();
                this.m_VideoCapture?.Read(_mat_video);

                // When no frame is read, or there is no camera because no screen was given, the
                // previous picture stays on the screen.
                if (_mat_video.Empty())
                {
                    CDisposable.DisposeSafely(_mat_video);
                    return;
                }

                // The search window grows by 30 percent per step. A candidate is kept only if at
                // least five overlapping windows found it. These values and the size limits below
                // are kept equal to CFaceTrainer, so enrolled and checked faces are cut the same
                // way.
                var strongFaces = this.m_FaceDetector.DetectMultiScale(image: _mat_video,
                                                                        scaleFactor: 1.3,
                                                                        minNeighbors: 5,
                                                                        flags: HaarDetectionTypes.ScaleImage | HaarDetectionTypes.DoRoughSearch,
                                                                        minSize: null,
                                                                        maxSize: null);

                // Only a frame with exactly one face is used. No face, several faces or a null
                // result queue nothing and draw no box.
                if (strongFaces?.Length == 1)
                {
                    var face = strongFaces[0];

                    var faceWidth = strongFaces[0].Width;
                    var faceHeight = strongFaces[0].Height;
                    // Accepted faces are 100 to 200 pixels wide and 40 to 180 tall, and the upper
                    // bounds match the largest requested frame. A 120 by 120 face passes, but a 90
                    // by 90 face does not.
                    if (faceWidth <= 200 &&
                        faceHeight <= 180 &&
                        faceWidth >= 100 &&
                        faceHeight >= 40)
                    {
                        CDisposable.DisposeSafely(this.m_LastDetectedFaceImage);

                        // Now just pick the first face in the list of strong faces
                        using (Mat _face_image = new Mat(_mat_video, face))
                        {
                            // Resizing to CFaceConstants.MAX_FRAME_SIZE gives every queued face one
                            // size, which Eigen and Fisher prediction need.
                            this.m_LastDetectedFaceImage = _face_image.Resize(CFaceConstants.MAX_FRAME_SIZE);
                        }

                        // The queue holds its own copy, released when a pass clears the queue, so
                        // releasing the last face on the next tick leaves the queued one usable.
                        this.m_DetectedFacesQueue.Enqueue(this.m_LastDetectedFaceImage.Clone());

                        // The box is drawn after Resize has copied the face out, so the green
                        // border shows only on screen and never in the queued face.
                        Cv2.Rectangle(_mat_video, face, new Scalar(0, 255, 0), this.RectangleThickness, LineTypes.Link8, 0);
                    }
                }

                // A new Bitmap is made every tick, so the previous one is released before it is
                // replaced.
                if (this.m_VideoScreen != null)
                {
                    CDisposable.DisposeSafely(this.m_VideoScreen.Image);
                    this.m_VideoScreen.Image = _mat_video.ToBitmap();
                }

                CDisposable.DisposeSafely(_mat_video);
            }
        }

        /// <summary>
        /// Handles the Tick event of the TimerFaceRecognizer control.
        /// Takes previously detected faces from the detector queue, passes to the recognizer 
        /// and if enough faces matched then we consider it as a sucessfull recognization.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TimerFaceRecognizer_Tick(object sender, EventArgs e)
        {
            // Detection does not check this flag, so faces keep queuing while it is off, and the
            // first pass after it is turned on sees all of them.
            if (!this.ContinueRecognizing)
            {
                return;
            }

            // Until a model is trained, the queue is left untouched.
            if (this.m_FaceRecognizer == null || this.m_FaceRecognizer.Empty)
            {
                return;
            }

            this.m_LastMatchedFaceId = -1;
            this.m_LastMatchedFaceImage = null;

            if (this.m_DetectedFacesQueue.Count >= 1)
            {
                int match_count = 0;
                // The first positive id counts once. Each later face with that same id counts
                // twice, and any other id counts once. For ids 3, 3, 5 the count is 1 + 2 + 1 = 4,
                // and id 3 is reported with the first face's image. Negative predictions are not
                // counted, so face ids should be zero or more.
                foreach (Mat _detected_face_image in this.m_DetectedFacesQueue)
                {
                    if (_detected_face_image == null || _detected_face_image.IsDisposed || _detected_face_image.Empty())
                    {
                        continue;
                    }

                    Mat gray = new Mat();

                    Cv2.CvtColor(_detected_face_image, gray, ColorConversionCodes.BGRA2GRAY);

                    if (gray == null || gray.IsDisposed || gray.Empty())
                    {
                        continue;
                    }
                    
                    int predict = this.m_FaceRecognizer.Predict(gray);
                    CDisposable.DisposeSafely(gray);
                    if (predict >= 0)
                    {
                        match_count++;

                        if (this.m_LastMatchedFaceId < 0)
                        {
                            this.m_LastMatchedFaceId = predict;
                            this.m_LastMatchedFaceImage = _detected_face_image;
                        }
                        else if (this.m_LastMatchedFaceId == predict)
                        {
                            match_count++;
                        }
                    }
                }

                // The reported id is the first one matched, even when faces of other ids helped
                // reach the count.
                if (match_count >= CFaceConstants.FACE_MATCH_VERIFY_COUNT)
                {
                    if (this.OnFaceRecognized != null)
                    {
                        // An id with no name is still reported, with an empty name. Each raise
                        // builds a new Bitmap.
                        if (this.m_FaceNameList.ContainsKey(this.m_LastMatchedFaceId))
                        {
                            this.OnFaceRecognized.Invoke(this.m_LastMatchedFaceId, 
                                                         this.m_FaceNameList[this.m_LastMatchedFaceId],
                                                         this.m_LastMatchedFaceImage.ToBitmap());
                        }
                        else
                        {
                            this.OnFaceRecognized.Invoke(this.m_LastMatchedFaceId, 
                                                        string.Empty,
                                                        this.m_LastMatchedFaceImage.ToBitmap());
                        }
                    }
                }
                else
                {
                    if (this.OnFaceNotRecognized != null)
                    {
                        this.OnFaceNotRecognized.Invoke();
                    }
                }

                // The queue is emptied after every evaluated pass, whatever the outcome, so each
                // decision uses only the faces queued since the previous one. The faces are released
                // here, after the last use of the matched one.
                this.ClearDetectedFacesQueue();
            }
        }

        /// <summary>
        /// Releases the queued faces and empties the queue.
        /// </summary>
        private void ClearDetectedFacesQueue()
        {
            foreach (Mat _detected_face_image in this.m_DetectedFacesQueue)
            {
                CDisposable.DisposeSafely(_detected_face_image);
            }
            this.m_DetectedFacesQueue.Clear();
        }

        #region IDisposable Implementation

        /// <summary>
        /// Releases the unmanaged resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // The timers stop first, so no tick can touch the recognizer, detector or capture
            // after they are released. Each release has its own try, so one failure does not stop
            // the rest.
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
                if (m_TimerFaceRecognizer != null)
                {
                    m_TimerFaceRecognizer.Enabled = false;
                }
                CDisposable.DisposeSafely(m_TimerFaceRecognizer);
                m_TimerFaceRecognizer = null;
            }
            catch { }

            try
            {
                CDisposable.DisposeSafely(m_FaceRecognizer);
                m_FaceRecognizer = null;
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
                ClearDetectedFacesQueue();
            }
            catch { }
        }

        #endregion
    }
}
