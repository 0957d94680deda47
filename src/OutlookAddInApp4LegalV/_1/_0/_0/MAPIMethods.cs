/*
 * Declares the COM interop for turning a MAPI message into MIME text through Outlook's converter
 * session. CLSID_IConverterSession names the COM class to create, and that object is then used
 * through IConverterSession. Its setters take the enum values declared here, and MAPIToMIMEStm
 * then writes an IMessage into an IStream. Each enum carries only the one value these calls need.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Outlook's MIME converter (IConverterSession), which writes a MAPI message as an RFC 822 stream.
    /// </summary>
    public class MAPIMethods
    {
        public static readonly Guid CLSID_IConverterSession = new Guid("4e3a7680-b77a-11d0-9da5-00c04fd65685");

        public enum ENCODINGTYPE
        {
            IET_BINARY = 0
        }

        public enum MIMESAVETYPE
        {
            SAVE_RFC1521 = 1
        }

        [Flags]
        public enum MAPITOMIMEFLAGS
        {
            CCSF_SMTP = 0x0002
        }

        /// <summary>
        /// MAPI's IMessage; only passed through to the converter.
        /// </summary>
        [ComImport, Guid("00020307-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IMessage
        {
        }

        /// <summary>
        /// Methods in the converter's vtable order; each returns its HRESULT.
        /// </summary>
        [ComImport, Guid("4b401570-b77b-11d0-9da5-00c04fd65685"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IConverterSession
        {
            /// <summary>
            /// PreserveSig returns the HRESULT as it is instead of throwing. A failure, which has
            /// the high bit set (0x80000000 or above as a uint), therefore reaches the caller only
            /// as this return value.
            /// </summary>
            [PreserveSig]
            uint SetAdrBook(IntPtr pab);

            [PreserveSig]
            uint SetEncoding(ENCODINGTYPE et);

            /// <summary>
            /// The PlaceHolder slots exist only to keep every later method at its vtable position.
            /// The interface is IUnknown-based and bound by order, so deleting or moving a slot
            /// makes the calls after it land on the wrong native method.
            /// </summary>
            [PreserveSig]
            uint PlaceHolder1();

            [PreserveSig]
            uint MIMEToMAPI(IStream pstm, IMessage pmsg, [MarshalAs(UnmanagedType.LPStr)] string pszSrcSrv, uint ulFlags);

            [PreserveSig]
            uint MAPIToMIMEStm(IMessage pmsg, IStream pstm, MAPITOMIMEFLAGS ulFlags);

            [PreserveSig]
            uint PlaceHolder2();

            [PreserveSig]
            uint PlaceHolder3();

            [PreserveSig]
            uint PlaceHolder4();

            [PreserveSig]
            uint SetTextWrapping([MarshalAs(UnmanagedType.Bool)] bool fWrapText, uint ulWrapWidth);

            [PreserveSig]
            uint SetSaveFormat(MIMESAVETYPE mstSaveFormat);

            [PreserveSig]
            uint PlaceHolder5();

            [PreserveSig]
            uint SetCharset([MarshalAs(UnmanagedType.Bool)] bool fApply, IntPtr hcharset, int csetapplytype);
        }
    }
}
