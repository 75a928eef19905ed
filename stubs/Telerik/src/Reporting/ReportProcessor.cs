// Stand-in for the commercial report renderer of the Telerik.Reporting.Processing namespace. It
// renders a report's data plainly: PDF as a text-only document of "Header: value" lines, every other
// format (XLS included) as tab-separated text, one table per data source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Telerik.Reporting.Processing
{
    /// <summary>
    /// A rendered document.
    /// </summary>
    public class RenderingResult
    {
        internal RenderingResult(string documentName, string extension, byte[] documentBytes)
        {
            DocumentName = documentName;
            Extension = extension;
            DocumentBytes = documentBytes;
        }

        public string DocumentName { get; private set; }

        public string Extension { get; private set; }

        public byte[] DocumentBytes { get; private set; }
    }

    /// <summary>
    /// Renders a report to a document format by name ("PDF", "XLS", ...).
    /// </summary>
    public class ReportProcessor
    {
        private const int LINES_PER_PAGE = 70;

        public RenderingResult RenderReport(string format, ReportSource reportSource, Hashtable deviceInfo)
        {
            var report = (reportSource as InstanceReportSource)?.ReportDocument
                ?? throw new ArgumentException("The report source holds no report.", nameof(reportSource));
            var tables = GetTables(report);
            var extension = format.ToLowerInvariant();

            if (extension == "pdf")
            {
                // A table row is wider than the page, so each item is one "Header: value" line per
                // column, with a blank line after it.
                var lines = tables.SelectMany(t => t.Skip(1)
                    .SelectMany(r => t[0].Select((h, c) => h + ": " + r[c]).Concat(new[] { string.Empty }))).ToList();
                return new RenderingResult(report.DocumentName, extension, RenderPdf(lines));
            }

            var text = string.Join("\r\n", tables.SelectMany(t => t.Select(r => string.Join("\t", r)).Concat(new[] { string.Empty })));
            return new RenderingResult(report.DocumentName, extension, Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(text)).ToArray());
        }

        /// <summary>
        /// One table per data source: a header row of property names, then a row per item.
        /// Properties marked [Browsable(false)] are left out.
        /// </summary>
        private static List<List<string[]>> GetTables(Report report)
        {
            var sources = report.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => typeof(ObjectDataSource).IsAssignableFrom(f.FieldType))
                .Select(f => f.GetValue(report))
                .Where(s => s != null)
                .ToList();
            if (report.DataSource != null && !sources.Contains(report.DataSource)) sources.Add(report.DataSource);

            var tables = new List<List<string[]>>();
            foreach (var source in sources)
            {
                var data = source is ObjectDataSource ods ? ods.GetData() : source;
                var items = (data is IEnumerable list && !(data is string) ? list.Cast<object>() : new[] { data })
                    .Where(i => i != null).ToList();
                if (!items.Any()) continue;

                var properties = items[0].GetType().GetProperties()
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsPlain(p.PropertyType)
                        && p.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false)
                    .ToList();
                var table = new List<string[]> { properties.Select(p => p.Name).ToArray() };
                table.AddRange(items.Select(i => properties
                    .Select(p => Convert.ToString(p.GetValue(i), CultureInfo.CurrentCulture)).ToArray()));
                tables.Add(table);
            }
            return tables;
        }

        private static bool IsPlain(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(DateTimeOffset);
        }

        /// <summary>
        /// A PDF 1.4 document of text lines in Courier, LINES_PER_PAGE lines to a Letter page.
        /// </summary>
        private static byte[] RenderPdf(IList<string> lines)
        {
            var pages = Math.Max(1, (lines.Count + LINES_PER_PAGE - 1) / LINES_PER_PAGE);
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, pages).Select(p => (4 + 2 * p) + " 0 R"))
                    + "] /Count " + pages + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>"
            };
            for (var p = 0; p < pages; p++)
            {
                var stream = new StringBuilder("BT /F1 8 Tf 10 TL 36 756 Td");
                foreach (var line in lines.Skip(p * LINES_PER_PAGE).Take(LINES_PER_PAGE))
                {
                    var safe = new string(line.Select(c => c < ' ' ? ' ' : c > '\u00FF' ? '?' : c).ToArray());
                    stream.Append(" (").Append(safe.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*");
                }
                stream.Append(" ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents "
                    + (5 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + stream.Length + " >>\nstream\n" + stream + "\nendstream");
            }

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10")).Append(" 00000 n \n"));
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");

            // Every character is below 256, so Latin-1 gives one byte per character and the offsets hold.
            return Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
        }
    }
}
