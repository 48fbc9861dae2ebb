/*
 * Lists the cache backend the factory gives for each store, runs one enrolment dialog per
 * command-line name, then hosts a recogniser inside a window that fills the working area. The
 * successful enrolments reach the recogniser through three lists kept in step by index: the ids,
 * the names keyed by those ids, and the captured faces. Training waits until the host window is
 * shown.
 */
namespace ElteRio.Example
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    using ElteRio.Caching;
    using ElteRio.MachineLearning.Face;

    /// <summary>
    /// A host program for both libraries: lists the cache backends, enrols one face for each name
    /// on the command line, then recognises them live in a window the size of the working area.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            foreach (enCacheStore store in Enum.GetValues(typeof(enCacheStore)))
            {
                IAppCache cache = CAppCacheFactory.CreateCache(store);
                Console.WriteLine("{0}: {1}", store, cache == null ? "none" : cache.GetType().Name);
            }

            List<int> ids = new List<int>();
            Dictionary<int, string> names = new Dictionary<int, string>();
            List<Image> faces = new List<Image>();
            int videoDeviceIndex = -1;
            foreach (string name in args)
            {
                using (FaceTrainerDialog trainer = new FaceTrainerDialog { Title = "Enrol " + name })
                {
                    // Without a chosen camera there is nothing to capture: the dialog closes again.
                    trainer.Shown += (sender, e) => { if (trainer.FaceTrainer == null) trainer.Close(); };
                    if (trainer.ShowDialog() == DialogResult.OK)
                    {
                        // After Add, ids.Count equals the new id, so the name is keyed to it: the
                        // first success adds 1 and sets names[1]. A cancelled name adds nothing,
                        // so the ids stay 1, 2, 3 without gaps.
                        ids.Add(ids.Count + 1);
                        names[ids.Count] = name;
                        faces.Add(trainer.LastFaceDetected);
                        // The camera of the last successful dialog is the one used for
                        // recognition; if no name was enrolled, it stays -1.
                        videoDeviceIndex = trainer.VideoDeviceIndex;
                    }
                }
            }

            using (Form host = new Form { Text = "ElteRio example", StartPosition = FormStartPosition.Manual, Bounds = Screen.PrimaryScreen.WorkingArea, AutoScroll = true })
            {
                // TopLevel must be false before one Form can be added to another control's
                // Controls, because Windows Forms rejects a top-level control there.
                FaceRecognizerDialog recognizer = new FaceRecognizerDialog { TopLevel = false, VideoDeviceIndex = videoDeviceIndex };
                recognizer.OnFaceRecognized += (id, name, image) => Console.WriteLine("Recognized {0}: {1}", id, name);
                host.Controls.Add(recognizer);
                host.Shown += (sender, e) =>
                {
                    recognizer.Show();
                    if (recognizer.FaceRecognizer != null)
                    {
                        recognizer.Train(ids, names, faces);
                        recognizer.ContinueRecognizing = true;
                    }
                };
                Application.Run(host);
            }
        }
    }
}
