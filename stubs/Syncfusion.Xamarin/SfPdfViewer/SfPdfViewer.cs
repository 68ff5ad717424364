// Stand-in for Syncfusion SfPdfViewer (Syncfusion.SfPdfViewer.XForms): a plain Xamarin.Forms ContentView listing the form fields of the loaded PDF as entries and check boxes; reading and saving go through PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : ContentView, IDisposable
    {
        private readonly object _lock = new object();
        private readonly StackLayout _fieldsLayout = new StackLayout();
        private byte[] _content;
        private IList<PdfFormField> _fields = new List<PdfFormField>();
        private readonly Dictionary<PdfFormField, View> _fieldViews = new Dictionary<PdfFormField, View>();

        public SfPdfViewer()
        {
            Content = new ScrollView { Content = _fieldsLayout };
        }

        public event EventHandler DocumentLoaded;

        public event EventHandler<FormFieldValueChangedEventArgs> FormFieldValueChanged;

        /// <summary>
        /// Keeps the document's bytes, reads its fields and shows them. DocumentLoaded is raised on
        /// the main thread once the fields are shown. A stream that is not a PDF throws.
        /// </summary>
        public void LoadDocument(Stream stream)
        {
            var memory = new MemoryStream();
            if (stream.CanSeek)
                stream.Position = 0;
            stream.CopyTo(memory);
            var content = memory.ToArray();
            var fields = PdfFormField.Read(content);

            lock (_lock)
            {
                _content = content;
                _fields = fields;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                ShowFields(fields);
                DocumentLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Unload()
        {
            lock (_lock)
            {
                _content = null;
                _fields = new List<PdfFormField>();
            }
            ShowFields(new List<PdfFormField>());
        }

        public void Dispose()
        {
            Unload();
        }

        /// <summary>
        /// Empties the fields shown on the page at the given zero-based index; each emptied field
        /// raises FormFieldValueChanged.
        /// </summary>
        public void ClearFormData(int pageIndex)
        {
            foreach (var pair in _fieldViews.Where(x => x.Key.Pages.Contains(pageIndex) && !x.Key.IsReadOnly).ToList())
            {
                if (pair.Value is Entry entry)
                    entry.Text = string.Empty;
                else if (pair.Value is CheckBox checkBox)
                    checkBox.IsChecked = false;
            }
        }

        /// <summary>
        /// The loaded PDF with the current field values written in, positioned at 0; Stream.Null
        /// when no document is loaded.
        /// </summary>
        public Stream SaveDocument()
        {
            byte[] content;
            List<PdfFormField> fields;
            lock (_lock)
            {
                if (_content == null)
                    return Stream.Null;
                content = _content;
                fields = _fields.ToList();
            }

            return new MemoryStream(PdfFormField.Write(content, fields));
        }

        /// <summary>
        /// One label and one input per field; the input's AutomationId is the field's full name.
        /// </summary>
        private void ShowFields(IList<PdfFormField> fields)
        {
            _fieldViews.Clear();
            _fieldsLayout.Children.Clear();

            foreach (var field in fields)
            {
                View input;
                if (field.IsCheckBox)
                {
                    var checkBox = new CheckBox { IsChecked = field.IsChecked, IsEnabled = !field.IsReadOnly };
                    checkBox.CheckedChanged += (sender, e) => OnValueChanged(field, () => field.IsChecked = e.Value);
                    input = checkBox;
                }
                else
                {
                    var entry = new Entry { Text = field.Text, Placeholder = field.Name, IsReadOnly = field.IsReadOnly };
                    entry.TextChanged += (sender, e) => OnValueChanged(field, () => field.Text = e.NewTextValue);
                    input = entry;
                }

                input.AutomationId = field.Name;
                _fieldViews[field] = input;
                _fieldsLayout.Children.Add(new Label { Text = field.Name });
                _fieldsLayout.Children.Add(input);
            }
        }

        private void OnValueChanged(PdfFormField field, Action change)
        {
            lock (_lock)
            {
                change();
            }
            FormFieldValueChanged?.Invoke(this, new FormFieldValueChangedEventArgs());
        }
    }
}
