/*
 * XAML markup extension that turns a resource name into an ImageSource read from the assembly
 * holding AppResources. ContentProperty lets the name be given without writing Source=, and a null
 * name yields null.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Velvivio.Resource;

namespace Velvivio.Toolkit.Extensions
{
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Source == null 
                    ? null 
                    : ImageSource.FromResource(Source, typeof(AppResources));
        }
    }
}
