namespace ElteRio.Common
{
    using System;

    /// <summary>
    /// Class CDisposable releases objects that may already be null or released.
    /// </summary>
    public static class CDisposable
    {
        /// <summary>
        /// Disposes the given object, if any. A failure while disposing is swallowed, so a
        /// clean-up path goes on with the next object.
        /// </summary>
        /// <param name="_Object">The object to release.</param>
        public static void DisposeSafely(IDisposable _Object)
        {
            if (_Object == null)
            {
                return;
            }

            try
            {
                _Object.Dispose();
            }
            catch
            {
            }
        }
    }
}
