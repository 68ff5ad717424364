/*
 * Turns the text of a tapped action sheet button back into an ActionSheetEnum value. A static
 * dictionary keyed by resource strings is filled once in the static constructor and only read
 * afterwards. Convert, an extension on a nullable string, looks up that text. It returns Null when
 * there is no text, Unknown when the text has no entry, and otherwise the mapped value. Callers
 * can therefore tell a dismissed sheet from an unrecognised label.
 */
using System.Collections.Generic;
using Velvivio.Toolkit.Extensions;
using AppResources = Velvivio.Resource.AppResources;

namespace Velvivio.Toolkit.ActionSheet
{
    public static class ActionSheetHelper
    {
        /// <summary>
        /// Keys are the strings the resources return when the static constructor runs. If those
        /// strings later change, for example after a culture switch, the keys stay as they were and
        /// new labels come back as Unknown. The default string comparer is used, so a label that
        /// differs only in case or by a trailing space is not found.
        /// </summary>
        private static readonly IDictionary<string, ActionSheetEnum> Actions;

        /// <summary>
        /// Runs once, before the first call to Convert. No code writes to Actions after this, so
        /// Convert only ever reads the finished map.
        /// </summary>
        static ActionSheetHelper()
        {
            // The initializer adds each entry, so two resources with the same text throw during
            // static construction. After that, every use of this class fails. The update and
            // delete labels of items, attachments, custom fields and equipment (and Update only of
            // the synchronisation) map to Update or Delete, the values the view models compare, so
            // the result names the verb but not the thing acted on.
            Actions = new Dictionary<string, ActionSheetEnum>
            {
                { AppResources.ActionCancel, ActionSheetEnum.Cancel },
                { AppResources.ActionNothing, ActionSheetEnum.Nothing },
                { AppResources.ActionCreateEvent, ActionSheetEnum.CreateEvent },
                { AppResources.ActionCreateIntervention, ActionSheetEnum.CreateIntervention },
                { AppResources.ActionUpdateItem, ActionSheetEnum.Update },
                { AppResources.ActionUpdateTravelPackage, ActionSheetEnum.Update },
                { AppResources.ActionUpdateServiceDelivery, ActionSheetEnum.Update },
                { AppResources.ActionUpdatePart, ActionSheetEnum.Update },
                { AppResources.ActionUpdateLaborPrice, ActionSheetEnum.Update },
                { AppResources.ActionUpdateDiscount, ActionSheetEnum.Update },
                { AppResources.ActionUpdateComment, ActionSheetEnum.Update },
                { AppResources.ActionDeleteItem, ActionSheetEnum.Delete },
                { AppResources.ActionDeleteTravelPackage, ActionSheetEnum.Delete },
                { AppResources.ActionDeleteServiceDelivery, ActionSheetEnum.Delete },
                { AppResources.ActionDeletePart, ActionSheetEnum.Delete },
                { AppResources.ActionDeleteLaborPrice, ActionSheetEnum.Delete },
                { AppResources.ActionDeleteDiscount, ActionSheetEnum.Delete },
                { AppResources.ActionDeleteComment, ActionSheetEnum.Delete },
                { AppResources.ActionEndOfAppointment, ActionSheetEnum.EndOfAppointment },
                { AppResources.ActionScheduleAppointment, ActionSheetEnum.ScheduleAppointment },
                { AppResources.ActionUpdateAppointment, ActionSheetEnum.UpdateAppointment },
                { AppResources.ActionScheduleNewAppointment, ActionSheetEnum.ScheduleNewAppointment },
                { AppResources.ActionValidationByClient, ActionSheetEnum.ValidationByClient },
                { AppResources.ActionValidationByRepairman, ActionSheetEnum.ValidationByRepairman },
                { AppResources.ActionCreateInvoice, ActionSheetEnum.CreateInvoice },
                { AppResources.ActionTransferToInvoice, ActionSheetEnum.TransferToInvoice },
                { AppResources.ActionEditInvoice, ActionSheetEnum.EditInvoice },
                { AppResources.ActionShowInvoice, ActionSheetEnum.ShowInvoice },
                { AppResources.ActionValidateInvoicePayment, ActionSheetEnum.ValidateInvoicePayment },
                { AppResources.ActionValidateInvoiceWithCheck, ActionSheetEnum.ValidateWithCheck },
                { AppResources.ActionValidateInvoiceWithCash, ActionSheetEnum.ValidateWithCash },
                { AppResources.ActionValidateInvoiceWithCreditCard, ActionSheetEnum.ValidateWithCreditCard },
                { AppResources.ActionSummary, ActionSheetEnum.Summary },
                { AppResources.ActionCustomerCard, ActionSheetEnum.CustomerCard },
                { AppResources.ActionStartAnAppointment, ActionSheetEnum.StartAnAppointment },
                { AppResources.ActionStartTheAppointment, ActionSheetEnum.StartTheAppointment },
                { AppResources.ActionCancelIntervention, ActionSheetEnum.CancelIntervention },
                { AppResources.ActionCancelAppointment, ActionSheetEnum.CancelAppointment },
                { AppResources.ActionCancelAppointments, ActionSheetEnum.CancelAppointments },
                { AppResources.ActionEndOfIntervention, ActionSheetEnum.EndOfIntervention },
                { AppResources.ActionSuspendAppointment, ActionSheetEnum.SuspendAppointment },
                { AppResources.ActionResumeAppointment, ActionSheetEnum.ResumeAppointment },
                { AppResources.ActionUpdateOnly, ActionSheetEnum.Update },
                { AppResources.ActionReset, ActionSheetEnum.Reset },
                { AppResources.ActionPart, ActionSheetEnum.AddPartItem },
                { AppResources.ActionLaborPrice, ActionSheetEnum.AddLaborPriceItem },
                { AppResources.ActionTravelPackage, ActionSheetEnum.AddTravelPackageItem },
                { AppResources.ActionServiceDelivery, ActionSheetEnum.AddServiceDeliveryItem },
                { AppResources.ActionComment, ActionSheetEnum.AddCommentItem },
                { AppResources.ActionDiscount, ActionSheetEnum.AddDiscountItem },
                { AppResources.ActionCreateInterventionReport, ActionSheetEnum.CreateInterventionReport },
                { AppResources.ActionEditInterventionReport, ActionSheetEnum.EditInterventionReport },
                { AppResources.ActionShowInterventionReport, ActionSheetEnum.ShowInterventionReport },
                { AppResources.ActionShowEquipment, ActionSheetEnum.ShowEquipment },
                { AppResources.ActionDuplicateEquipment, ActionSheetEnum.DuplicateEquipment },
                { AppResources.ActionDeleteEquipment, ActionSheetEnum.Delete },
                { AppResources.ActionUnlinkEquipment, ActionSheetEnum.UnlinkEquipment },
                { AppResources.ActionShowAttachment, ActionSheetEnum.ShowAttachment },
                { AppResources.ActionUpdateAttachment, ActionSheetEnum.Update },
                { AppResources.ActionEditAttachmentContent, ActionSheetEnum.EditAttachmentContent },
                { AppResources.ActionDeleteAttachment, ActionSheetEnum.Delete },
                { AppResources.ActionUpdateCustomFieldValue, ActionSheetEnum.Update },
                { AppResources.ActionDeleteCustomFieldValue, ActionSheetEnum.Delete },
                { AppResources.ActionEndEvent, ActionSheetEnum.EndEvent },
                { AppResources.ActionCommentEvent, ActionSheetEnum.CommentEvent },
                { AppResources.ActionCancelEvent, ActionSheetEnum.CancelEvent },
                { AppResources.ActionFromPhotoGallery, ActionSheetEnum.PickFileFromPhotoGalery },
                { AppResources.ActionFromFileExplorer, ActionSheetEnum.PickFileFromFileExplorer },
            };
        }

        /// <summary>
        /// Lets a view model write chosen.Convert() directly on the string returned by an action
        /// sheet. The result is one of three kinds: Null for no text, Unknown for text with no
        /// entry, or the mapped value.
        /// </summary>
        public static ActionSheetEnum Convert(this string? action)
        {
            // Checked before the lookup because Dictionary.TryGetValue throws
            // ArgumentNullException on a null key. A dismissed sheet that yields null therefore
            // maps to Null instead of failing.
            if(action.IsNullOrEmpty())
                return ActionSheetEnum.Null;

            // Any text that is not a key, such as a label built elsewhere or in another language,
            // maps to Unknown rather than throwing.
            if (!Actions.TryGetValue(action, out ActionSheetEnum result))
                return ActionSheetEnum.Unknown;

            return result;
        }
    }
}
