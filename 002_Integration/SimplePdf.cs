using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Integration
{
    /// <summary>
    /// Writes a one-page PDF of plain text lines (Helvetica, A4), for documents this library
    /// hands out as files, such as the e-way bill sent to a party by mail.
    /// </summary>
    internal static class SimplePdf
    {
        internal static byte[] Create(string title, IList<string> lines)
        {
            StringBuilder content = new StringBuilder();
            content.Append("BT /F1 14 Tf 50 800 Td (").Append(Escape(title)).Append(") Tj ET\n");
            int y = 770;
            foreach (string line in lines)
            {
                if (y < 40)
                    break;
                content.Append("BT /F1 10 Tf 50 ").Append(y).Append(" Td (").Append(Escape(line)).Append(") Tj ET\n");
                y -= 16;
            }
            string stream = content.ToString();

            string[] objects = {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + Encoding.ASCII.GetByteCount(stream) + " >>\nstream\n" + stream + "endstream" };

            MemoryStream ms = new MemoryStream();
            List<long> offsets = new List<long>();
            Write(ms, "%PDF-1.4\n");
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(ms.Position);
                Write(ms, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = ms.Position;
            StringBuilder tail = new StringBuilder();
            tail.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (long offset in offsets)
                tail.Append(offset.ToString("D10")).Append(" 00000 n \n");
            tail.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            Write(ms, tail.ToString());
            return ms.ToArray();
        }

        static void Write(Stream s, string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            s.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Text as a PDF string literal: the three special characters escaped and anything
        /// outside printable ASCII replaced, since the standard font has no other glyphs.
        /// </summary>
        static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (c == '\\' || c == '(' || c == ')')
                    sb.Append('\\').Append(c);
                else if (c < 32 || c > 126)
                    sb.Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
