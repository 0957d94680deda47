// Part of the Outlook stand-in host: what Outlook's installer registers on Windows. The stand-in
// classes are entered in Mono's CLSID table for the CLSIDs the add-in activates, and the MIME
// converter writes a stand-in mail as an RFC 822 message.
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using OutlookAddInApp4LegalV._1._0._0;

namespace OutlookHost
{
    public static class StandInCom
    {
        public static void Register()
        {
            OutlookStandIn.RegisterComClasses();
            OutlookStandIn.RegisterClsid(MAPIMethods.CLSID_IConverterSession, typeof(MimeConverter));
            OutlookStandIn.MapiObjectFactory = mail => new MapiMessage(mail);
        }
    }

    /// <summary>The MAPI message behind a stand-in mail (what MailItem.MAPIOBJECT gives).</summary>
    public class MapiMessage : MAPIMethods.IMessage
    {
        public MapiMessage(MailItem mail)
        {
            Mail = mail;
        }

        public MailItem Mail { get; }
    }

    /// <summary>Outlook's MIME converter: writes a mail as an RFC 822 message into a stream.</summary>
    public class MimeConverter : MAPIMethods.IConverterSession
    {
        public uint SetAdrBook(IntPtr pab) => 0;
        public uint SetEncoding(MAPIMethods.ENCODINGTYPE et) => 0;
        public uint PlaceHolder1() => 0;
        public uint MIMEToMAPI(IStream pstm, MAPIMethods.IMessage pmsg, string pszSrcSrv, uint ulFlags) => 0x80004001;
        public uint PlaceHolder2() => 0;
        public uint PlaceHolder3() => 0;
        public uint PlaceHolder4() => 0;
        public uint SetTextWrapping(bool fWrapText, uint ulWrapWidth) => 0;
        public uint SetSaveFormat(MAPIMethods.MIMESAVETYPE mstSaveFormat) => 0;
        public uint PlaceHolder5() => 0;
        public uint SetCharset(bool fApply, IntPtr hcharset, int csetapplytype) => 0;

        public uint MAPIToMIMEStm(MAPIMethods.IMessage pmsg, IStream pstm, MAPIMethods.MAPITOMIMEFLAGS ulFlags)
        {
            byte[] message = Encoding.UTF8.GetBytes(OutlookStandIn.ToRfc822(((MapiMessage)pmsg).Mail));
            pstm.Write(message, message.Length, IntPtr.Zero);
            return 0;
        }
    }
}
