namespace ElteRio.MachineLearning.Face
{
    using OpenCvSharp;

    /// <summary>
    /// Class CFaceConstants holds the values that CFaceTrainer and CFaceRecognizer share.
    /// </summary>
    public static class CFaceConstants
    {
        /// <summary>
        /// Every enrolled and queued face is resized to this, so Eigen and Fisher see one size.
        /// </summary>
        public static readonly Size MAX_FRAME_SIZE = new Size(100, 100);

        /// <summary>
        /// Matches a recognizer pass needs. The detector and the recognizer both tick every 100 ms,
        /// so a pass mostly holds a single face.
        /// </summary>
        public const int FACE_MATCH_VERIFY_COUNT = 1;
    }
}
