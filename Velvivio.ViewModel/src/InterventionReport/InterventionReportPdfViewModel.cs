using System;
using System.Threading.Tasks;
using Velvivio.Resource;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.InterventionReport;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.XamarinForms.PdfViewer;

namespace Velvivio.ViewModel.InterventionReport
{
    /// <summary>
    /// Shows the PDF of an intervention report, downloaded from the server. While requests are
    /// still queued offline, the server copy may be out of date, so the PDF is not shown.
    /// </summary>
    public class InterventionReportPdfViewModel : ViewModelBase, IInterventionReportPdfViewModel
    {
        private readonly IInterventionReportService _interventionReportService;
        private readonly INetworkRequestCacheService _networkRequestCacheService;
        private readonly IUserMessageManager _userMessageManager;

        private bool _isLoading = true;

        public InterventionReportPdfViewModel(IInterventionReportService interventionReportService,
                                              INetworkRequestCacheService networkRequestCacheService,
                                              IUserMessageManager userMessageManager)
        {
            _interventionReportService = interventionReportService;
            _networkRequestCacheService = networkRequestCacheService;
            _userMessageManager = userMessageManager;
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// A Left result means there is nothing to show: the report is still queued, or the
        /// download failed; the user has been told why.
        /// </summary>
        public async Task<IRight<DocumentSource>> Initialize(Guid interventionReportId)
        {
            IsLoading = true;

            try
            {
                if (await _networkRequestCacheService.IsInterventionReportExist(interventionReportId).RunOnThread())
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport, AppResources.DisplayInterventionReportNotAvailable, AppResources.Ok);
                    return Either.Left<DocumentSource>();
                }

                var contentResult = await _interventionReportService.DownloadPdf(interventionReportId).RunOnThread();

                if (!contentResult.IsRight)
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableGetInterventionReport);
                    return Either.Left<DocumentSource>();
                }

                // Parsing runs inside Task.Run so the import does not block the caller.
                return Either.Right<DocumentSource>(await Task.Run(() => new FixedDocumentSource(new PdfFormatProvider().Import(contentResult.R))));
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
