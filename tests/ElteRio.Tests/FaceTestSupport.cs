namespace ElteRio.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using ElteRio.MachineLearning.Face;
    using Xunit;

    /// <summary>
    /// Points the stand-in cameras at the test frames and pumps Windows Forms messages, so the
    /// libraries' timers tick.
    /// </summary>
    internal static class FaceTestSupport
    {
        public const int PersonA = 0, PersonB = 1, NoFace = 2, SmallFace = 3;

        private static Image[] m_EnrolledFaces;

        public static readonly Dictionary<int, string> Names = new Dictionary<int, string> { { 1, "Person A" }, { 2, "Person B" } };

        /// <summary>
        /// Points stand-in cameras 0 to 3 at the test frames. Windows Forms starts first: under
        /// Mono it starts GTK 2 for its colours, which aborts once OpenCV's GTK 3 is loaded.
        /// </summary>
        public static void SetUpCameras()
        {
            Application.DoEvents();
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            string[] frames = { "a%d.bmp", "b%d.bmp", "none%d.bmp", "small%d.bmp" };
            for (int i = 0; i < frames.Length; i++)
            {
                Environment.SetEnvironmentVariable("ELTERIO_CAMERA_" + i, Path.Combine(data, frames[i]));
            }
        }

        /// <summary>
        /// The faces of person A and person B, enrolled once from their stand-in cameras.
        /// </summary>
        public static Image[] EnrolledFaces()
        {
            return m_EnrolledFaces ?? (m_EnrolledFaces = new[] { CaptureFace(PersonA), CaptureFace(PersonB) });
        }

        /// <summary>
        /// Pumps messages until the condition holds or the seconds run out; returns the condition.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, double seconds = 10)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Enrols the face on the given stand-in camera through CFaceTrainer.
        /// </summary>
        public static Image CaptureFace(int device)
        {
            SetUpCameras();
            Image face = null;
            using (PictureBox screen = new PictureBox { Width = 198, Height = 178 })
            using (CFaceTrainer trainer = new CFaceTrainer(device, screen))
            {
                trainer.OnFaceDetected += image => face = image;
                Assert.True(PumpUntil(() => face != null));
            }
            return face;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }
    }
}
