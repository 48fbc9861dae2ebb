/*
 * Opens FaceTrainerDialog without a device index and works the SelectVideoDeviceDialog that
 * appears, using a Timer. One test picks the second listed device and checks that it reaches the
 * trainer. The other cancels and checks that the trainer is left with no camera.
 */
namespace ElteRio.Tests
{
    using System.Linq;
    using System.Windows.Forms;
    using ElteRio.MachineLearning;
    using ElteRio.MachineLearning.Face;
    using Xunit;

    public class SelectVideoDeviceDialogTests
    {
        public SelectVideoDeviceDialogTests()
        {
            FaceTestSupport.SetUpCameras();
        }

        /// <summary>
        /// Returns null while no select dialog is open.
        /// </summary>
        private static SelectVideoDeviceDialog OpenSelectDialog()
        {
            return Application.OpenForms.OfType<SelectVideoDeviceDialog>().FirstOrDefault();
        }

        [Fact]
        public void TheChosenDeviceReachesTheTrainer()
        {
            using (FaceTrainerDialog trainer = new FaceTrainerDialog())
            {
                string[] listed = null;
                bool closedWithoutChoice = false;
                // Each tick works the select dialog if it is open. Otherwise, once the trainer
                // holds a face, the tick clicks Capture and stops the timer. The timer ticks
                // inside whichever modal loop is running.
                Timer driver = new Timer { Interval = 50, Enabled = true };
                driver.Tick += (s, e) =>
                {
                    SelectVideoDeviceDialog select = OpenSelectDialog();
                    if (select != null)
                    {
                        ListBox devices = FaceTestSupport.Find<ListBox>(select, "lstDevices");
                        listed = devices.Items.Cast<object>().Select(item => item.ToString()).ToArray();
                        // The first OK comes with nothing selected, so the dialog must stay open
                        // with DialogResult still None.
                        FaceTestSupport.Find<Button>(select, "btnOK").PerformClick();
                        closedWithoutChoice = select.DialogResult != DialogResult.None;
                        // Index 1 is the second of the four cameras that SetUpCameras sets, the
                        // one showing person B's frames.
                        devices.SelectedIndex = 1;
                        FaceTestSupport.Find<Button>(select, "btnOK").PerformClick();
                    }
                    else if (trainer.LastFaceDetected != null)
                    {
                        driver.Enabled = false;
                        FaceTestSupport.Find<Button>(trainer, "btnCapture").PerformClick();
                    }
                };
                Assert.Equal(DialogResult.OK, trainer.ShowDialog());
                driver.Dispose();

                // SetUpCameras sets four cameras, and the second device's name carries its frame
                // pattern.
                Assert.Equal(4, listed.Length);
                Assert.Contains("b%d.bmp", listed[1]);
                Assert.False(closedWithoutChoice);
                Assert.Equal(FaceTestSupport.PersonB, trainer.VideoDeviceIndex);
                Assert.NotNull(trainer.LastFaceDetected);
            }
        }

        [Fact]
        public void CancelLeavesTheTrainerWithoutCamera()
        {
            using (FaceTrainerDialog trainer = new FaceTrainerDialog())
            {
                Timer driver = new Timer { Interval = 50, Enabled = true };
                driver.Tick += (s, e) =>
                {
                    SelectVideoDeviceDialog select = OpenSelectDialog();
                    if (select != null)
                    {
                        driver.Enabled = false;
                        FaceTestSupport.Find<Button>(select, "btnCancel").PerformClick();
                    }
                };
                // The driver is disposed as soon as Show returns. It can therefore only cancel a
                // select dialog that opens, and runs its own loop, before Show returns.
                trainer.Show();
                driver.Dispose();
                FaceTestSupport.PumpUntil(() => false, 0.5);

                // After a cancel the trainer keeps -1 as its index and has no FaceTrainer and no
                // face.
                Assert.Equal(-1, trainer.VideoDeviceIndex);
                Assert.Null(trainer.FaceTrainer);
                Assert.Null(trainer.LastFaceDetected);
                trainer.Close();
            }
        }
    }
}
