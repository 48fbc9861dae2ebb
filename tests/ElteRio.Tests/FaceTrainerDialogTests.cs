/*
 * Runs FaceTrainerDialog against the test cameras. On camera 0, clicking btnCapture after a
 * detection closes the dialog with OK and a 100-pixel-wide LastFaceDetected. On cameras 2 and 3
 * (no face, a small face), clicking capture leaves the dialog open with nothing detected.
 */
namespace ElteRio.Tests
{
    using System.Windows.Forms;
    using ElteRio.MachineLearning.Face;
    using Xunit;

    public class FaceTrainerDialogTests
    {
        public FaceTrainerDialogTests()
        {
            // xUnit builds a new instance for each test, so the cameras are pointed at the test
            // frames before every test.
            FaceTestSupport.SetUpCameras();
        }

        [Fact]
        public void CaptureClosesWithTheDetectedFace()
        {
            using (FaceTrainerDialog dialog = new FaceTrainerDialog { VideoDeviceIndex = FaceTestSupport.PersonA })
            {
                int detected = 0;
                dialog.OnFaceDetected += image => detected++;
                // ShowDialog blocks in its own message loop, so a Windows Forms Timer drives the
                // dialog from inside it. The timer clicks Capture once a face is detected and
                // disables itself first, so the click happens only once.
                Timer driver = new Timer { Interval = 50, Enabled = true };
                driver.Tick += (s, e) =>
                {
                    if (detected > 0)
                    {
                        driver.Enabled = false;
                        FaceTestSupport.Find<Button>(dialog, "btnCapture").PerformClick();
                    }
                };
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                driver.Dispose();
                Assert.NotNull(dialog.LastFaceDetected);
                // The width of 100 matches CFaceConstants.MAX_FRAME_SIZE, the size every enrolled
                // face is resized to.
                Assert.Equal(100, dialog.LastFaceDetected.Width);
            }
        }

        [Theory]
        [InlineData(FaceTestSupport.NoFace)]
        [InlineData(FaceTestSupport.SmallFace)]
        public void CaptureWithoutAnAcceptedFaceLeavesTheDialogOpen(int device)
        {
            using (FaceTrainerDialog dialog = new FaceTrainerDialog { VideoDeviceIndex = device })
            {
                int detected = 0;
                dialog.OnFaceDetected += image => detected++;
                dialog.Show();
                Assert.True(FaceTestSupport.PumpUntil(() => dialog.FaceTrainer != null));
                // Gives detection 1.5 seconds with a condition that never holds. After that wait,
                // GetFaceImage must still be null for these frames.
                FaceTestSupport.PumpUntil(() => false, 1.5);
                Assert.Null(dialog.FaceTrainer.GetFaceImage());
                FaceTestSupport.Find<Button>(dialog, "btnCapture").PerformClick();
                // A short pump lets the click's effects be processed before DialogResult is read;
                // None means the dialog stayed open.
                FaceTestSupport.PumpUntil(() => false, 0.3);
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Assert.Equal(0, detected);
                Assert.Null(dialog.LastFaceDetected);
                dialog.Close();
            }
        }
    }
}
