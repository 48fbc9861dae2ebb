/*
 * Hosts FaceRecognizerDialog as a child of a shown form and reads camera 1, which shows person B.
 * After training on both enrolled faces, it checks that OnFaceRecognized fires exactly once and
 * that lblFaceName shows the name.
 */
namespace ElteRio.Tests
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using ElteRio.MachineLearning.Face;
    using Xunit;

    public class FaceRecognizerDialogTests
    {
        [Fact]
        public void HostedDialogNamesThePersonOnCameraOnce()
        {
            Image[] faces = FaceTestSupport.EnrolledFaces();
            using (Form host = new Form { Width = 800, Height = 600 })
            using (FaceRecognizerDialog dialog = new FaceRecognizerDialog { VideoDeviceIndex = FaceTestSupport.PersonB, ContinueRecognizing = true })
            {
                List<string> recognized = new List<string>();
                dialog.OnFaceRecognized += (faceId, name, image) => recognized.Add(faceId + " " + name);
                host.Show();
                // Windows Forms refuses to add a top-level form to another control's Controls, so
                // TopLevel is cleared before the add.
                dialog.TopLevel = false;
                host.Controls.Add(dialog);
                dialog.Show();
                dialog.Train(new List<int> { 1, 2 }, FaceTestSupport.Names, new List<Image>(faces));

                Assert.True(FaceTestSupport.PumpUntil(() => recognized.Count > 0));
                // Pumps for one more second with a condition that never holds. Any second
                // recognition would then land in the list before the single-entry check.
                FaceTestSupport.PumpUntil(() => false, 1);
                Assert.Equal(new[] { "2 Person B" }, recognized);
                Label nameLabel = FaceTestSupport.Find<Label>(dialog, "lblFaceName");
                Assert.True(nameLabel.Visible);
                Assert.Equal("Person B", nameLabel.Text);
                dialog.Close();
            }
        }
    }
}
