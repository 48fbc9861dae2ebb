namespace ElteRio.MachineLearning
{
    using System.IO;
    using OpenCvSharp.Internal;

    /// <summary>
    /// Class CElteRioMachineLearningAssemblyResolver makes sure the native OpenCV library loads.
    /// </summary>
    public static class CElteRioMachineLearningAssemblyResolver
    {
        /// <summary>
        /// Loads the native OpenCvSharpExtern library from beside this assembly and calls into it
        /// once, so a missing library fails here with OpenCvSharp's explanation and not at the
        /// first OpenCV object.
        /// </summary>
        public static void LoadUnmanagedDll()
        {
            string directory = Path.GetDirectoryName(typeof(CElteRioMachineLearningAssemblyResolver).Assembly.Location);
            NativeMethods.LoadLibraries(new[] { directory });
            NativeMethods.TryPInvoke();
        }
    }
}
