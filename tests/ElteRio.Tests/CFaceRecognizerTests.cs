/*
 * Drives CFaceRecognizer with the faces that FaceTestSupport enrols from cameras 0 and 1. Each
 * test pumps Windows Forms messages until an event fires or the wait runs out. The tests cover:
 * naming the person on camera under each algorithm; emptying both lists on a count mismatch;
 * recognising queued faces with no screen; keeping faces queued before a pass undisposed; and
 * reporting only OnFaceNotRecognized for negative ids.
 */
namespace ElteRio.Tests
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using ElteRio.MachineLearning.Face;
    using OpenCvSharp.Extensions;
    using Xunit;

    public class CFaceRecognizerTests
    {
        /// <summary>
        /// EnrolledFaces caches the images in a static field, so enrolment runs once per test run.
        /// Each Train gets its own List copy of the array.
        /// </summary>
        private readonly Image[] faces = FaceTestSupport.EnrolledFaces();

        [Theory]
        [InlineData(enRecognitionAlgorithm.Eigen)]
        [InlineData(enRecognitionAlgorithm.Fisher)]
        [InlineData(enRecognitionAlgorithm.LBPH)]
        public void NamesThePersonOnCamera(enRecognitionAlgorithm algorithm)
        {
            // Camera id - 1 shows person id: id 1 opens camera 0 (PersonA) and id 2 opens camera 1
            // (PersonB), so the expected text is the id followed by Names[id].
            foreach (int id in new[] { 1, 2 })
            {
                using (PictureBox screen = new PictureBox { Width = 198, Height = 178 })
                using (CFaceRecognizer recognizer = new CFaceRecognizer(id - 1, screen, algorithm))
                {
                    string recognized = null;
                    // PumpUntil stops at the first non-null value and pumps nothing afterwards, so
                    // the assertion reads the first recognition.
                    recognizer.OnFaceRecognized += (faceId, name, image) => recognized = faceId + " " + name;
                    // Ids 1 and 2 pair with faces[0] and faces[1] by position, and Names maps them
                    // to Person A and Person B.
                    recognizer.Train(new List<int> { 1, 2 }, FaceTestSupport.Names, new List<Image>(this.faces));
                    recognizer.ContinueRecognizing = true;
                    Assert.True(FaceTestSupport.PumpUntil(() => recognized != null));
                    Assert.Equal(id + " " + FaceTestSupport.Names[id], recognized);
                }
            }
        }

        [Fact]
        public void TrainEmptiesTheListsWhenIdsAndImagesDiffer()
        {
            using (CFaceRecognizer recognizer = new CFaceRecognizer(FaceTestSupport.PersonA, null))
            {
                recognizer.Train(new List<int> { 1, 2 }, FaceTestSupport.Names, new List<Image>(this.faces));
                Assert.Equal(2, recognizer.FaceIdList.Count);
                // Two ids with one image: the count mismatch leaves FaceIdList and FaceImagesList
                // empty, although the previous call had filled them with two entries.
                recognizer.Train(new List<int> { 1, 2 }, FaceTestSupport.Names, new List<Image> { this.faces[0] });
                Assert.Empty(recognizer.FaceIdList);
                Assert.Empty(recognizer.FaceImagesList);
            }
        }

        [Fact]
        public void WithoutAScreenTheQueuedFacesAreRecognized()
        {
            using (CFaceRecognizer recognizer = new CFaceRecognizer(FaceTestSupport.PersonA, null))
            {
                string recognized = null;
                recognizer.OnFaceRecognized += (faceId, name, image) => recognized = faceId + " " + name;
                recognizer.Train(new List<int> { 1, 2 }, FaceTestSupport.Names, new List<Image>(this.faces));
                // Person B's enrolled Bitmap is converted to a Mat and queued by hand, so the
                // expected result is id 2 with B's name.
                recognizer.m_DetectedFacesQueue.Enqueue(((Bitmap)this.faces[1]).ToMat());
                recognizer.ContinueRecognizing = true;
                Assert.True(FaceTestSupport.PumpUntil(() => recognized != null));
                Assert.Equal("2 Person B", recognized);
            }
        }

        [Fact]
        public void FacesQueuedBeforeAPassStayUsable()
        {
            using (PictureBox screen = new PictureBox { Width = 198, Height = 178 })
            using (CFaceRecognizer recognizer = new CFaceRecognizer(FaceTestSupport.PersonA, screen))
            {
                // No Train call is made and ContinueRecognizing stays unset. The test only waits
                // for two faces from camera 0 to queue and checks that none of them is disposed.
                Assert.True(FaceTestSupport.PumpUntil(() => recognizer.m_DetectedFacesQueue.Count >= 2));
                Assert.DoesNotContain(recognizer.m_DetectedFacesQueue, face => face.IsDisposed);
            }
        }

        [Fact]
        public void NegativeIdsAreNotRecognized()
        {
            using (PictureBox screen = new PictureBox { Width = 198, Height = 178 })
            using (CFaceRecognizer recognizer = new CFaceRecognizer(FaceTestSupport.PersonA, screen))
            {
                bool recognized = false, notRecognized = false;
                recognizer.OnFaceRecognized += (faceId, name, image) => recognized = true;
                recognizer.OnFaceNotRecognized += () => notRecognized = true;
                // Real faces carry the ids -1 and -2. Waiting for notRecognized first makes sure a
                // pass has run before the test checks that OnFaceRecognized never fired.
                recognizer.Train(new List<int> { -1, -2 }, FaceTestSupport.Names, new List<Image>(this.faces));
                recognizer.ContinueRecognizing = true;
                Assert.True(FaceTestSupport.PumpUntil(() => notRecognized));
                Assert.False(recognized);
            }
        }
    }
}
