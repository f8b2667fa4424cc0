/*
 * AddDigitalSignature loads the signing key and certificate chain from the PFX, then has
 * BuildUpdate append new and rewritten PDF objects, with fixed-width zero placeholders for the
 * byte range and the signature. It then patches the real byte range into place, signs every byte
 * except the signature's hex string, and writes the hex into the placeholder without moving any
 * byte. The whole file is handled as a Latin-1 string, so each character index equals a byte
 * offset. Ref, ObjectText, ObjectDictionary and Dictionary read the raw PDF text through the
 * object offsets that BuildUpdate collects from the cross-reference tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509.Store;

namespace Integration
{
    /// <summary>
    /// Signs a PDF with the company's certificate (a PFX file): the signature is added as an
    /// incremental update, so the original bytes stay as they were and are covered by a detached
    /// PKCS#7 (CMS, SHA-256) signature, shown as a box on the last page with the signer, the time
    /// and the place. PDFs whose cross-reference is a stream, or that already carry a form, are
    /// not signed.
    /// </summary>
    public static class Digital_sign
    {
        /// <summary>
        /// Bytes kept for the DER signature; the placeholder holds twice as many hex digits, 32768
        /// zeros, and a larger signature is refused.
        /// </summary>
        const int SignatureSpace = 16384;
        /// <summary>
        /// Latin-1 maps each byte 0 to 255 to one character and back, so string positions are byte
        /// offsets and a round trip leaves the bytes unchanged.
        /// </summary>
        static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        public static IntegrationRetObject AddDigitalSignature(string pdf_file_path, string signed_pdf_file_path, string pfx_file_path, string pfx_password,
            double x_location, double y_location, double height, double width, string location)
        {
            try
            {
                if (!File.Exists(pdf_file_path))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "PDF not found: " + pdf_file_path);
                if (!File.Exists(pfx_file_path))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Certificate not found: " + pfx_file_path);

                Pkcs12Store store;
                using (FileStream fs = File.OpenRead(pfx_file_path))
                    store = new Pkcs12Store(fs, (pfx_password ?? "").ToCharArray());
                // The first alias that holds a private key is used, and the first certificate of
                // its chain is taken as the signer.
                string alias = store.Aliases.Cast<string>().FirstOrDefault(a => store.IsKeyEntry(a));
                if (alias == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "The certificate file holds no private key");
                AsymmetricKeyParameter key = store.GetKey(alias).Key;
                X509CertificateEntry[] chain = store.GetCertificateChain(alias);
                Org.BouncyCastle.X509.X509Certificate cert = chain[0].Certificate;
                // The signer name is the subject's first CN, or the whole subject name when there
                // is no CN.
                string signer = cert.SubjectDN.GetValueList(Org.BouncyCastle.Asn1.X509.X509Name.CN).Cast<object>().Select(o => o.ToString()).FirstOrDefault() ?? cert.SubjectDN.ToString();

                byte[] original = File.ReadAllBytes(pdf_file_path);
                string pdf = Latin1.GetString(original);
                string error;
                // A width or height of zero or less falls back to 200 by 50.
                byte[] signedPdf = BuildUpdate(pdf, signer, location, x_location, y_location, width <= 0 ? 200 : width, height <= 0 ? 50 : height, out error);
                if (signedPdf == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, error);

                string signedText = Latin1.GetString(signedPdf);
                // The signature object is appended after the root and page, and no later object
                // holds "/Contents <", so the last match is its placeholder. contentsStart points
                // at '<', and contentsEnd is just past '>': with '<' at 1000, it is 1000 + 32768 +
                // 2 = 33770.
                int contentsStart = signedText.LastIndexOf("/Contents <", StringComparison.Ordinal) + "/Contents ".Length;
                int contentsEnd = contentsStart + SignatureSpace * 2 + 2;
                // The range covers everything except the hex string and its brackets: for a
                // 40000-byte file this gives [0 1000 33770 6230].
                string byteRange = "[0 " + contentsStart + " " + contentsEnd + " " + (signedPdf.Length - contentsEnd) + "]";
                int rangeAt = signedText.LastIndexOf("/ByteRange [", StringComparison.Ordinal) + "/ByteRange ".Length;
                int rangeLength = signedText.IndexOf(']', rangeAt) - rangeAt + 1;
                // The text is padded with spaces to the placeholder's own length, so no byte
                // shifts and contentsStart stays valid; the ten-digit zero fields leave room for
                // offsets of up to ten digits.
                byte[] range = Latin1.GetBytes(byteRange.PadRight(rangeLength));
                Array.Copy(range, 0, signedPdf, rangeAt, range.Length);

                // These bytes are copied after the byte range is patched, so the signature also
                // covers the final byte range.
                byte[] covered = new byte[signedPdf.Length - (contentsEnd - contentsStart)];
                Array.Copy(signedPdf, 0, covered, 0, contentsStart);
                Array.Copy(signedPdf, contentsEnd, covered, contentsStart, signedPdf.Length - contentsEnd);

                CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
                generator.AddSigner(key, cert, CmsSignedGenerator.DigestSha256);
                generator.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(chain.Select(c => c.Certificate).ToList())));
                // Passing false leaves the content out of the CMS structure, which makes the
                // signature detached.
                byte[] pkcs7 = generator.Generate(new CmsProcessableByteArray(covered), false).ContentInfo.GetDerEncoded();
                if (pkcs7.Length > SignatureSpace)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Signature larger than the space kept for it");
                // The DER bytes become upper-case hex written after '<'; any zeros left over stay
                // inside the string as padding.
                byte[] hex = Latin1.GetBytes(BitConverter.ToString(pkcs7).Replace("-", ""));
                Array.Copy(hex, 0, signedPdf, contentsStart + 1, hex.Length);

                File.WriteAllBytes(signed_pdf_file_path, signedPdf);
                return new IntegrationRetObject(IntegrationReturnCode.Ok, "Signed by " + signer);
            }
            catch (Exception ex)
            {
                // Failures are logged to the log file with the DigitalSign_ prefix, and the error
                // is returned rather than thrown.
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, "Signing " + pdf_file_path, "DigitalSign_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Digital signature: " + ex.Message);
            }
        }

        /// <summary>
        /// The PDF with an incremental update that adds the signature field (its value with
        /// zeroed placeholders for ByteRange and Contents), its widget on the last page and the
        /// form in the catalog.
        /// </summary>
        static byte[] BuildUpdate(string pdf, string signer, string location, double x, double y, double w, double h, out string error)
        {
            error = null;
            // The number after the last "startxref" is the offset of the newest cross-reference
            // section.
            int startxref = pdf.LastIndexOf("startxref", StringComparison.Ordinal);
            if (startxref < 0)
            {
                error = "Not a PDF (no startxref)";
                return null;
            }
            // The digits after "startxref", which is nine characters long, give that offset.
            int lastXref = int.Parse(Regex.Match(pdf.Substring(startxref + 9), @"\d+").Value);

            // Object offsets from the newest cross-reference section back to the oldest; the
            // newest offset of an object wins.
            Dictionary<int, int> offsets = new Dictionary<int, int>();
            string trailer = null;
            int xref = lastXref;
            // Each pass reads one section and follows its trailer's /Prev; the walk ends when no
            // /Prev is present.
            while (xref > 0)
            {
                // Only classic tables that begin with "xref" are parsed here.
                if (string.CompareOrdinal(pdf, xref, "xref", 0, 4) != 0)
                {
                    error = "PDF with a cross-reference stream is not signed";
                    return null;
                }
                int trailerAt = pdf.IndexOf("trailer", xref, StringComparison.Ordinal);
                // The entries lie between "xref" and the next "trailer".
                string[] lines = pdf.Substring(xref + 4, trailerAt - xref - 4).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                int number = 0;
                foreach (string line in lines)
                {
                    string[] parts = line.Trim().Split(' ');
                    // A two-field line is a subsection header, "first count", and each longer line
                    // is an entry numbered up from first. For example, "5 2" followed by two
                    // entries gives objects 5 and 6.
                    if (parts.Length == 2)
                        number = int.Parse(parts[0]);
                    else if (parts.Length >= 3)
                    {
                        // Because the newest section is read first, an object number that is
                        // already present keeps its newer offset; free entries only advance the
                        // number.
                        if (parts[2] == "n" && !offsets.ContainsKey(number))
                            offsets[number] = int.Parse(parts[0]);
                        number++;
                    }
                }
                string thisTrailer = Dictionary(pdf, pdf.IndexOf("<<", trailerAt, StringComparison.Ordinal));
                // The newest trailer supplies Size, Root, Info and ID for the update.
                if (trailer == null)
                    trailer = thisTrailer;
                Match prev = Regex.Match(thisTrailer, @"/Prev\s+(\d+)");
                xref = prev.Success ? int.Parse(prev.Groups[1].Value) : 0;
            }

            // New objects take the numbers Size to Size+3, and the new trailer's Size is Size+4.
            int size = int.Parse(Regex.Match(trailer, @"/Size\s+(\d+)").Groups[1].Value);
            int root = Ref(trailer, "Root");
            string rootDict = ObjectDictionary(pdf, offsets, root);
            // A catalog that already has /AcroForm is refused, because the update writes a new
            // form of its own.
            if (rootDict.Contains("/AcroForm"))
            {
                error = "PDF with a form is not signed";
                return null;
            }

            // The last page: the last kid of each page tree node, down to a leaf.
            int node = Ref(rootDict, "Pages");
            string nodeDict = ObjectDictionary(pdf, offsets, node);
            // While the node is a /Pages tree node, the walk steps to the last reference in its
            // /Kids, so a leaf page ends the loop.
            while (Regex.IsMatch(nodeDict, @"/Type\s*/Pages\b"))
            {
                MatchCollection kids = Regex.Matches(Regex.Match(nodeDict, @"/Kids\s*\[([^\]]*)\]").Groups[1].Value, @"(\d+)\s+\d+\s+R");
                node = int.Parse(kids[kids.Count - 1].Groups[1].Value);
                nodeDict = ObjectDictionary(pdf, offsets, node);
            }
            int page = node;
            string pageDict = nodeDict;

            int sig = size, widget = size + 1, appearance = size + 2, font = size + 3;
            string annots = "";
            // Existing annotations, held either inline or in an indirect array object, are moved
            // into a new inline /Annots with the widget added at the end.
            Match inline = Regex.Match(pageDict, @"/Annots\s*\[([^\]]*)\]");
            Match indirect = Regex.Match(pageDict, @"/Annots\s+(\d+)\s+\d+\s+R");
            if (inline.Success)
            {
                annots = inline.Groups[1].Value;
                pageDict = pageDict.Remove(inline.Index, inline.Length);
            }
            else if (indirect.Success)
            {
                string annotsObject = ObjectText(pdf, offsets, int.Parse(indirect.Groups[1].Value));
                annots = annotsObject.Substring(annotsObject.IndexOf('[') + 1, annotsObject.LastIndexOf(']') - annotsObject.IndexOf('[') - 1);
                // Only the reference is removed from the page; the old array object is left as it
                // was.
                pageDict = pageDict.Remove(indirect.Index, indirect.Length);
            }
            // New entries are added before the dictionary's final ">>".
            pageDict = pageDict.Substring(0, pageDict.LastIndexOf(">>", StringComparison.Ordinal)) + " /Annots [" + annots.Trim() + " " + widget + " 0 R] >>";
            // The widget is the form's only field, and /SigFlags 3 marks the document as signed
            // and to be changed only by appending.
            rootDict = rootDict.Substring(0, rootDict.LastIndexOf(">>", StringComparison.Ordinal)) + " /AcroForm << /Fields [" + widget + " 0 R] /SigFlags 3 >> >>";

            DateTime now = DateTime.Now;
            TimeSpan zone = TimeZoneInfo.Local.GetUtcOffset(now);
            // PDF date form D:YYYYMMDDHHmmss+HH'mm'; an offset of +05:30 gives "+05'30'".
            string pdfDate = "D:" + now.ToString("yyyyMMddHHmmss") + (zone < TimeSpan.Zero ? "-" : "+") + zone.ToString("hh") + "'" + zone.ToString("mm") + "'";
            string stream = "q 0.9 0.95 1 rg 0 0 " + Num(w) + " " + Num(h) + " re f Q BT 0 0 0 rg /F1 8 Tf 4 " + Num(h - 12) + " Td (" + Escape("Digitally signed by " + signer) + ") Tj 0 -11 Td ("
                + Escape("Date: " + now.ToString("dd.MM.yyyy HH:mm:ss")) + ") Tj 0 -11 Td (" + Escape("Location: " + location) + ") Tj ET";

            // The sorted order writes objects by number. The root and the page keep their old
            // numbers, so the new cross-reference entries take the place of their earlier
            // versions.
            SortedDictionary<int, string> objects = new SortedDictionary<int, string>
            {
                { root, rootDict },
                { page, pageDict },
                { sig, "<< /Type /Sig /Filter /Adobe.PPKLite /SubFilter /adbe.pkcs7.detached /ByteRange [0 0000000000 0000000000 0000000000] /Contents <"
                    + new string('0', SignatureSpace * 2) + "> /M (" + pdfDate + ") /Name (" + Escape(signer) + ") /Location (" + Escape(location) + ") /Reason (Digitally signed) >>" },
                { widget, "<< /Type /Annot /Subtype /Widget /FT /Sig /T (Signature" + sig + ") /V " + sig + " 0 R /F 132 /P " + page + " 0 R /Rect [" + Num(x) + " " + Num(y) + " " + Num(x + w) + " " + Num(y + h)
                    + "] /AP << /N " + appearance + " 0 R >> >>" },
                { appearance, "<< /Type /XObject /Subtype /Form /BBox [0 0 " + Num(w) + " " + Num(h) + "] /Resources << /Font << /F1 " + font + " 0 R >> >> /Length " + stream.Length + " >>\nstream\n" + stream + "\nendstream" },
                { font, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" }
            };

            StringBuilder update = new StringBuilder(pdf);
            // A final newline makes sure the first new object starts on a line of its own.
            if (!pdf.EndsWith("\n"))
                update.Append('\n');
            Dictionary<int, int> newOffsets = new Dictionary<int, int>();
            foreach (KeyValuePair<int, string> o in objects)
            {
                // The builder's length at this point is the object's byte offset in the output.
                newOffsets[o.Key] = update.Length;
                update.Append(o.Key).Append(" 0 obj\n").Append(o.Value).Append("\nendobj\n");
            }
            int newXref = update.Length;
            // Object 0 is the usual free entry, and each new object gets a one-entry subsection
            // because the numbers are not contiguous. Offsets are written as ten digits with
            // generation 00000.
            update.Append("xref\n0 1\n0000000000 65535 f \n");
            foreach (KeyValuePair<int, int> o in newOffsets)
                update.Append(o.Key).Append(" 1\n").Append(o.Value.ToString("D10")).Append(" 00000 n \n");
            // /Prev links to the previous section, so readers still find the unchanged objects;
            // /Info and /ID are carried over when present.
            update.Append("trailer\n<< /Size ").Append(size + 4).Append(" /Root ").Append(root).Append(" 0 R /Prev ").Append(lastXref);
            Match info = Regex.Match(trailer, @"/Info\s+\d+\s+\d+\s+R");
            if (info.Success)
                update.Append(' ').Append(info.Value);
            Match id = Regex.Match(trailer, @"/ID\s*\[[^\]]*\]");
            if (id.Success)
                update.Append(' ').Append(id.Value);
            update.Append(" >>\nstartxref\n").Append(newXref).Append("\n%%EOF\n");
            return Latin1.GetBytes(update.ToString());
        }

        static int Ref(string dict, string name)
        {
            // This finds the first indirect reference "/name n g R"; when there is none, int.Parse
            // gets an empty string and throws FormatException.
            return int.Parse(Regex.Match(dict, "/" + name + @"\s+(\d+)\s+\d+\s+R").Groups[1].Value);
        }

        static string ObjectText(string pdf, Dictionary<int, int> offsets, int number)
        {
            // An object number missing from the table throws KeyNotFoundException.
            int at = offsets[number];
            // The body runs from just after "obj" to "endobj", with whitespace trimmed.
            int body = pdf.IndexOf("obj", at, StringComparison.Ordinal) + 3;
            return pdf.Substring(body, pdf.IndexOf("endobj", body, StringComparison.Ordinal) - body).Trim();
        }

        static string ObjectDictionary(string pdf, Dictionary<int, int> offsets, int number)
        {
            int at = offsets[number];
            return Dictionary(pdf, pdf.IndexOf("<<", at, StringComparison.Ordinal));
        }

        /// <summary>
        /// The dictionary that starts at start, up to its matching "&gt;&gt;", stepping over
        /// nested dictionaries and strings.
        /// </summary>
        static string Dictionary(string pdf, int start)
        {
            int depth = 0;
            // The loop stops one character early so that pdf[i + 1] stays in range.
            for (int i = start; i < pdf.Length - 1; i++)
            {
                char c = pdf[i];
                // Literal strings are skipped with balanced parentheses and backslash escapes, so
                // "<<" or ">>" inside text is not counted.
                if (c == '(')
                {
                    int nest = 0;
                    for (; i < pdf.Length; i++)
                    {
                        if (pdf[i] == '\\') { i++; continue; }
                        if (pdf[i] == '(') nest++;
                        else if (pdf[i] == ')' && --nest == 0) break;
                    }
                }
                else if (c == '<' && pdf[i + 1] == '<') { depth++; i++; }
                else if (c == '<') i = pdf.IndexOf('>', i);
                else if (c == '>' && pdf[i + 1] == '>')
                {
                    depth--;
                    i++;
                    if (depth == 0)
                        return pdf.Substring(start, i + 1 - start);
                }
            }
            throw new FormatException("Unterminated dictionary at " + start);
        }

        static string Num(double value)
        {
            // Values are rounded to two decimals and written in the invariant culture, so the
            // decimal point is always '.'.
            return Math.Round(value, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text ?? "")
            {
                // Backslashes and parentheses are escaped, and characters below 32 or above 255
                // become '?'.
                if (c == '\\' || c == '(' || c == ')')
                    sb.Append('\\').Append(c);
                else if (c < 32 || c > 255)
                    sb.Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
