/*
 * Builds the detail card for one part. The routine returned by Initialization stores the part,
 * formats its three prices with the currency symbol from the shared Context, and prepares its
 * notes. It then decides from the connected user's authorized actions whether invoice data may be
 * shown. Finally it builds a list of local picture file paths, saving any picture whose file is
 * missing and keeping it only if the save succeeds. IsAnyPicture and PictureCountLabel are
 * computed from Pictures, so they are announced by hand after the list is replaced.
 * OpenPictureCommand reads Part, so it relies on Initialization having run first.
 */
using Velvivio.ViewModel.Part.Search;

namespace Velvivio.ViewModel.Part
{
    using Velvivio.Model.Part;
    using Velvivio.Model.Settings.CurrencyType;
    using Velvivio.Model.User;
    using Velvivio.Model.View;
    using Velvivio.Resource;
    using Velvivio.Service;
    using Velvivio.Service.Catalog;
    using Velvivio.Service.User;
    using Velvivio.Toolkit;
    using Velvivio.Toolkit.Command;
    using Velvivio.Toolkit.Extensions;
    using Velvivio.Toolkit.Helper;
    using Velvivio.Toolkit.Logging;
    using Velvivio.Toolkit.ViewModel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

        public class PartCardViewModel : ViewModelBase, IPartCardViewModel
    {
        #region UI Command
        public IAsyncCommand OpenPictureCommand { get; set; }
        #endregion

        #region Attributes
        private readonly IUserService _userService;
        private readonly ILauncherService _launcherService;
        private readonly ICatalogPicturesService _catalogPicturesService;

        private bool _isActionRunning;
        private IPart _part;
        private bool _hasInvoiceRights;
        private string _buyingPrice;
        private string _publicPrice;
        private string _ecoTax;
        private string _notes;
        private IList<string> _pictures;
        #endregion

        #region Constructor
        public PartCardViewModel(IUserService userService, ILauncherService launcherService, ICatalogPicturesService catalogPicturesService)
        {
            _userService = userService;
            _launcherService = launcherService;
            _catalogPicturesService = catalogPicturesService;

            // Starting with an empty list lets IsAnyPicture and PictureCountLabel read Count
            // before initialization without meeting a null list.
            Pictures = new List<string>();

            _isActionRunning = false;

            OpenPictureCommand = new AsyncCommand(OpenPicture);
        }
        #endregion

        #region Properties
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set { _isActionRunning = value; RaisePropertyChanged(nameof(IsActionRunning)); }
        }
        public bool HasInvoiceRights
        {
            get => _hasInvoiceRights;
            set { _hasInvoiceRights = value; RaisePropertyChanged(nameof(HasInvoiceRights)); }
        }
        public IPart Part
        {
            get => _part;
            set { _part = value; RaisePropertyChanged(nameof(Part)); }
        }
        public string BuyingPrice
        {
            get => _buyingPrice;
            set { _buyingPrice = value; RaisePropertyChanged(nameof(BuyingPrice)); }
        }
        public string PublicPrice
        {
            get => _publicPrice;
            set { _publicPrice = value; RaisePropertyChanged(nameof(PublicPrice)); }
        }
        public string EcoTax
        {
            get => _ecoTax;
            set { _ecoTax = value; RaisePropertyChanged(nameof(EcoTax)); }
        }
        public string Notes
        {
            get => _notes;
            set { _notes = value; RaisePropertyChanged(nameof(Notes)); }
        }
        public IList<string> Pictures
        {
            get => _pictures;
            private set { _pictures = value; RaisePropertyChanged(nameof(Pictures)); }
        }

        /// <summary>
        /// Has no backing field, so bindings learn of a change only when it is raised explicitly,
        /// as Initialization does after assigning Pictures.
        /// </summary>
        public bool IsAnyPicture => Pictures.Count > 0;

        /// <summary>
        /// A count of 0 or 1 uses the singular form: 0 gives "0 photo", 1 gives "1 photo", 3 gives
        /// "3 photos".
        /// </summary>
        public string PictureCountLabel =>
            Pictures.Count <= 1 ? $"{Pictures.Count} photo" : $"{Pictures.Count} photos";
        #endregion

        #region Methods
        /// <summary>
        /// Returns a pre-init wrapper rather than running the work immediately; the routine returns
        /// true whether or not the user and picture lookups succeed.
        /// </summary>
        public CustomInitialization Initialization(IPart part) =>
            CustomInitialization.CreatePreInit(async () =>
            {
                Part = part;

                // Each price string is formatted once, using the currency type Context.Instance
                // holds at the time this routine runs.
                BuyingPrice = part.BuyingPrice.ToHumanReadable(Context.Instance.CurrencyType.ToSymbol());
                PublicPrice = part.PublicPrice.ToHumanReadable(Context.Instance.CurrencyType.ToSymbol());
                EcoTax = part.EcoTax.ToHumanReadable(Context.Instance.CurrencyType.ToSymbol());

                Notes = part.Notes.EnsureValidHtml();

                // Retrieve the connected user to check if he has invoice rights
                // If he does, show invoice related data
                var resultConnectedUser = await _userService.GetConnectedUser().RunOnThread();
                // IsRight marks a successful lookup and R holds the user; a failed lookup denies
                // invoice rights.
                if (resultConnectedUser.IsRight)
                {
                    HasInvoiceRights = resultConnectedUser.R.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.ViewInvoices);
                }
                else
                {
                    HasInvoiceRights = false;
                }

                // Retrieve pictures from cache
                var resultPictures = await _catalogPicturesService.GetPartPicturesByPartId(part.Id).RunOnThread();

                var picturePaths = new List<string>();
                // With no pictures, Pictures is left as it was and no notifications are raised for
                // the derived properties.
                if (resultPictures.Any())
                {
                    // Sort and display picture by default, then other
                    var defaultPicture = resultPictures.FirstOrDefault(p => p.IsDefault);

                    string filePath;
                    if (defaultPicture != null)
                    {
                        // The local path is computed first. The picture is saved only when that
                        // file is absent, and its path is listed only if the save reports IsRight,
                        // so a failed save leaves the picture out without any error.
                        filePath = _catalogPicturesService.GetPartPictureFileInfo(defaultPicture).FullName;
                        if (!IOHelper.IsFileExists(filePath))
                        {
                            var resultPicture = await _catalogPicturesService.SavePartPicture(defaultPicture).RunOnThread();
                            if (resultPicture.IsRight)
                            {
                                picturePaths.Add(filePath);
                            }
                        }
                        else
                        {
                            picturePaths.Add(filePath);
                        }
                        // Removing the default keeps the loop below from listing it twice; this
                        // changes the collection the service returned. For example, A, B
                        // (default), C yields B, A, C.
                        resultPictures.Remove(defaultPicture);
                    }

                    foreach (var picture in resultPictures)
                    {
                        filePath = _catalogPicturesService.GetPartPictureFileInfo(picture).FullName;
                        if (!IOHelper.IsFileExists(filePath))
                        {
                            var resultPicture = await _catalogPicturesService.SavePartPicture(picture).RunOnThread();
                            if (resultPicture.IsRight)
                            {
                                picturePaths.Add(filePath);
                            }
                        }
                        else
                        {
                            picturePaths.Add(filePath);
                        }
                    }

                    // Assigning a new list raises Pictures itself; the two computed properties
                    // need their own notifications.
                    Pictures = picturePaths;
                    RaisePropertyChanged(nameof(IsAnyPicture));
                    RaisePropertyChanged(nameof(PictureCountLabel));
                }

                return true;
            });

        #region Commands
        public async Task OpenPicture(object path)
        {
            // The command parameter arrives as an object and is cast to the picture path; the
            // part's designation is passed along with it.
            await _launcherService.OpenAsync(Part.Designation, (string)path);
        }
        #endregion

        #endregion
    }
}
