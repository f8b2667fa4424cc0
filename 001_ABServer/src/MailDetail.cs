/*
 * Holds the fields of one outgoing mail, such as recipients, subject, body, attachments and
 * partner details, starting with empty strings and empty attachment lists. Its one method moves
 * the copy and blind-copy addresses into the main recipient field when that field is blank.
 */
using System;
using System.Collections.Generic;
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ABServer
{
    public class MailDetail
    {
        public mailtypes mailtype = mailtypes.communication;

        public int partnerType;

        public void validateEmailID()
        {
            if (string.IsNullOrWhiteSpace(this.emailAddressTo))
            {
                if (!string.IsNullOrWhiteSpace(this.cc))
                {
                    this.emailAddressTo = this.emailAddressTo + this.cc + ",";
                }
                if (!string.IsNullOrWhiteSpace(this.bcc))
                {
                    this.emailAddressTo = this.emailAddressTo + this.bcc + ",";
                }

                if (!string.IsNullOrWhiteSpace(this.emailAddressTo))
                {
                    // Drops the trailing comma left by the last append.
                    this.emailAddressTo = this.emailAddressTo.Remove(this.emailAddressTo.Length - 1);
                }

                this.emailAddressTo = this.emailAddressTo.Replace(",", ";").Replace(" ", "");


                this.cc = "";
                this.bcc = "";
            }
        }

        public string emailAddressTo = string.Empty;

        public string emailfromDisplayName = string.Empty;

        public string strSubject = string.Empty;

        public string strMessage = string.Empty;

        public List<string> lstAttachmentPaths = new List<string>();

        public List<AttachmentInfo> lstAttachmentData = new List<AttachmentInfo>();

        public string linkpath = string.Empty;

        public string cc = string.Empty;

        public string bcc = string.Empty;

        public string name = string.Empty;

        public string partnerCode = string.Empty;

        public string other_info = string.Empty;

        public string htmlstring = string.Empty;

        public MailDetail() : base()
        {
            lstAttachmentPaths = new List<string>();
            lstAttachmentData = new List<AttachmentInfo>();
        }
    }
}
