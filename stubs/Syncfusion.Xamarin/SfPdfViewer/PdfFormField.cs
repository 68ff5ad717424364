// Stand-in for Syncfusion SfPdfViewer's form handling: reads and fills the AcroForm text and check box fields of a PDF through PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace Syncfusion.SfPdfViewer.XForms
{
    /// <summary>
    /// One fillable field of the loaded document, with the value the user has given it.
    /// </summary>
    internal class PdfFormField
    {
        private const int ReadOnlyFlag = 1;
        private const int RadioFlag = 1 << 15;
        private const int PushButtonFlag = 1 << 16;

        public string Name { get; private set; }

        public bool IsCheckBox { get; private set; }

        public bool IsReadOnly { get; private set; }

        public string Text { get; set; }

        public bool IsChecked { get; set; }

        /// <summary>
        /// Zero-based indexes of the pages that show the field.
        /// </summary>
        public ISet<int> Pages { get; } = new HashSet<int>();

        /// <summary>
        /// The text and check box fields of a PDF, in document order.
        /// </summary>
        public static IList<PdfFormField> Read(byte[] content)
        {
            using (var document = PdfReader.Open(new MemoryStream(content), PdfDocumentOpenMode.Modify))
            {
                var pageOf = PageIndexes(document);
                return Terminals(document)
                    .Select(x => Create(x.Name, x.Field, pageOf))
                    .Where(x => x != null)
                    .ToList();
            }
        }

        /// <summary>
        /// A copy of the PDF with the given field values written in. Viewers are asked to redraw
        /// the fields from their values.
        /// </summary>
        public static byte[] Write(byte[] content, IEnumerable<PdfFormField> fields)
        {
            using (var document = PdfReader.Open(new MemoryStream(content), PdfDocumentOpenMode.Modify))
            {
                var byName = Terminals(document).ToDictionary(x => x.Name, x => x.Field);
                foreach (var field in fields)
                {
                    if (field.IsReadOnly || !byName.TryGetValue(field.Name, out var dictionary))
                        continue;

                    if (field.IsCheckBox)
                        WriteCheckBox(dictionary, field.IsChecked);
                    else
                        dictionary.Elements["/V"] = new PdfString(field.Text ?? string.Empty, PdfStringEncoding.Unicode);
                }

                if (document.AcroForm != null)
                    document.AcroForm.Elements["/NeedAppearances"] = new PdfBoolean(true);

                var output = new MemoryStream();
                document.Save(output, false);
                return output.ToArray();
            }
        }

        private static PdfFormField Create(string name, PdfDictionary dictionary, IDictionary<PdfObjectID, int> pageOf)
        {
            var type = Inherited(dictionary, "/FT") as PdfName;
            var flags = (Inherited(dictionary, "/Ff") as PdfInteger)?.Value ?? 0;
            var value = Inherited(dictionary, "/V");

            var field = new PdfFormField { Name = name, IsReadOnly = (flags & ReadOnlyFlag) != 0 };
            if (type?.Value == "/Tx")
            {
                field.Text = (value as PdfString)?.Value ?? string.Empty;
            }
            else if (type?.Value == "/Btn" && (flags & (RadioFlag | PushButtonFlag)) == 0)
            {
                field.IsCheckBox = true;
                field.IsChecked = value is PdfName state && state.Value != "/Off";
            }
            else
            {
                // Radio buttons, push buttons, choice fields and signature fields are dropped
                // here, so they can be neither shown nor filled, unlike Syncfusion SfPdfViewer,
                // which also fills radio button, combo box and list box fields.
                return null;
            }

            foreach (var widget in Widgets(dictionary))
            {
                if (pageOf.TryGetValue(widget.ObjectID, out var page))
                    field.Pages.Add(page);
            }
            if (field.Pages.Count == 0)
                field.Pages.Add(0);

            return field;
        }

        private static void WriteCheckBox(PdfDictionary dictionary, bool isChecked)
        {
            var widgets = Widgets(dictionary).Select(x => x.Value).OfType<PdfDictionary>().ToList();
            if (widgets.Count == 0)
                widgets.Add(dictionary);

            var onState = widgets
                .Select(x => x.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N"))
                .Where(x => x != null)
                .SelectMany(x => x.Elements.Keys)
                .FirstOrDefault(x => x != "/Off") ?? "/Yes";
            var state = isChecked ? onState : "/Off";

            dictionary.Elements["/V"] = new PdfName(state);
            foreach (var widget in widgets)
                widget.Elements["/AS"] = new PdfName(state);
        }

        /// <summary>
        /// Fully qualified names and dictionaries of the fields that carry a value: the fields
        /// whose kids, if any, are widgets rather than named fields.
        /// </summary>
        private static IEnumerable<(string Name, PdfDictionary Field)> Terminals(PdfDocument document)
        {
            var fields = document.AcroForm?.Elements.GetArray("/Fields");
            return fields == null ? Enumerable.Empty<(string, PdfDictionary)>() : Terminals(fields, null);
        }

        private static IEnumerable<(string Name, PdfDictionary Field)> Terminals(PdfArray fields, string prefix)
        {
            foreach (var item in fields.Elements)
            {
                if (!(Resolve(item) is PdfDictionary field))
                    continue;

                var partial = field.Elements.GetString("/T");
                var name = string.IsNullOrEmpty(prefix) ? partial : string.IsNullOrEmpty(partial) ? prefix : prefix + "." + partial;
                var kids = field.Elements.GetArray("/Kids");
                var namedKids = kids != null && kids.Elements.Any(x => Resolve(x) is PdfDictionary kid && kid.Elements.ContainsKey("/T"));

                if (namedKids)
                {
                    foreach (var terminal in Terminals(kids, name))
                        yield return terminal;
                }
                else if (!string.IsNullOrEmpty(name))
                {
                    yield return (name, field);
                }
            }
        }

        /// <summary>
        /// The widget annotations of a terminal field: its kids, or the field itself when field
        /// and widget are merged.
        /// </summary>
        private static IEnumerable<PdfReference> Widgets(PdfDictionary field)
        {
            var kids = field.Elements.GetArray("/Kids");
            if (kids != null)
                return kids.Elements.OfType<PdfReference>();
            return field.Reference != null ? new[] { field.Reference } : Enumerable.Empty<PdfReference>();
        }

        private static IDictionary<PdfObjectID, int> PageIndexes(PdfDocument document)
        {
            var pageOf = new Dictionary<PdfObjectID, int>();
            for (var i = 0; i < document.Pages.Count; i++)
            {
                var annotations = document.Pages[i].Elements.GetArray("/Annots");
                if (annotations == null)
                    continue;

                foreach (var annotation in annotations.Elements.OfType<PdfReference>())
                    pageOf[annotation.ObjectID] = i;
            }
            return pageOf;
        }

        private static PdfItem Inherited(PdfDictionary dictionary, string key)
        {
            for (var current = dictionary; current != null; current = current.Elements.GetDictionary("/Parent"))
            {
                var value = Resolve(current.Elements[key]);
                if (value != null)
                    return value;
            }
            return null;
        }

        private static PdfItem Resolve(PdfItem item) => item is PdfReference reference ? reference.Value : item;
    }
}
