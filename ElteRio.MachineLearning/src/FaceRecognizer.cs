using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ElteRio.MachineLearning
{
    #region Wrapper Class for ICreateDevEnum
    /// <summary>
    /// DirectShow's system device enumerator. The GUID must match the COM interface id exactly.
    /// </summary>
    [ComImport, Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICreateDevEnum
    {
        /// <summary>
        /// With PreserveSig the HRESULT is returned, not thrown. S_FALSE means the category is
        /// empty and the enumerator is null.
        /// </summary>
        [PreserveSig]
        int CreateClassEnumerator([In] ref Guid type, [Out] out System.Runtime.InteropServices.ComTypes.IEnumMoniker enumMoniker, [In] int flags);
    }
    #endregion

    #region Wrapper Class for the System Device Enumerator
    /// <summary>
    /// DirectShow's System Device Enumerator (CLSID_SystemDeviceEnum). Creating it with new asks
    /// COM for the object behind ICreateDevEnum.
    /// </summary>
    [ComImport, Guid("62BE5D10-60EB-11D0-BD3B-00A0C911CE86")]
    internal class CSystemDeviceEnum
    {
    }

    /// <summary>
    /// IEnumMoniker under its own IID, with Next handing back raw pointers: Mono does not marshal
    /// an [Out] array of interfaces back, raw pointers work on Mono and on .NET alike.
    /// </summary>
    [ComImport, Guid("00000102-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumMonikerPointers
    {
        [PreserveSig]
        int Next([In] int celt, [Out] IntPtr[] rgelt, [In] IntPtr pceltFetched);
    }
    #endregion

    #region Wrapper Class for IPropertyBag
    /// <summary>
    /// Reads per-device values such as a capture device's friendly name.
    /// </summary>
    [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPropertyBag
    {
        [PreserveSig]
        int Read([In, MarshalAs(UnmanagedType.LPWStr)] string propertyName, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object pVar, [In] IntPtr pErrorLog);

        [PreserveSig]
        int Write([In, MarshalAs(UnmanagedType.LPWStr)] string propertyName, [In, MarshalAs(UnmanagedType.Struct)] ref object pVar);
    }
    #endregion
}

namespace ElteRio.MachineLearning.Face
{
    public enum enRecognitionAlgorithm
    {
        Eigen,
        Fisher,
        LBPH
    }

    public delegate void FaceDetected(Image FaceImage);
    public delegate void FaceNotRecognized();
    public delegate void FaceRecognized(int FaceId, string FaceName, Image FaceImage);
}
