/*
 * Chooses the list item template by view model type. Event thumbnails get EventTemplate,
 * intervention thumbnails get InterventionTemplate, and any other item gets an empty template.
 */
using Velvivio.ViewModel.Event;
using Velvivio.ViewModel.Intervention;

using Xamarin.Forms;

namespace Velvivio.View.Template
{
    public class ScheduledTaskTemplateSelector : DataTemplateSelector
    {
        public DataTemplate InterventionTemplate { get; set; }
        public DataTemplate EventTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The fallback returns a new empty DataTemplate rather than null, so unknown items
            // render as nothing instead of failing.
            return item switch
            {
                EventThumbnailViewModel eventThumbnailViewModel => EventTemplate,
                InterventionThumbnailViewModel interventionThumbnailViewModel => InterventionTemplate,
                _ => new DataTemplate()
            };
        }
    }
}
