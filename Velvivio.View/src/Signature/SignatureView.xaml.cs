/*
 * Code-behind for the signature capture page. Initialize passes the customer name to the view
 * model. On validation, the pad's strokes are rendered to a cropped PNG stream, which the view
 * model receives together with the pad's blank flag.
 */
using System;

using Velvivio.Model.View;
using Velvivio.Toolkit.Helper;
using Velvivio.ViewModel.Signature;

using SignaturePad.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Signature
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureView : ContentPage, ISignatureView
    {
        private readonly ISignatureViewModel _signatureViewModel;

        #region Constructor

        public SignatureView(ISignatureViewModel signatureViewModel)
        {
            InitializeComponent();

            _signatureViewModel = signatureViewModel;

            BindingContext = _signatureViewModel;
        }

        #endregion

        #region Public methods

        public void Initialize(string customerName)
        {
            _signatureViewModel.Initialize(customerName);
        }

        #endregion

        #region Handles methods

        private async void OnValidate(object sender, EventArgs e)
        {
            // Picks one of two target sizes, 85×42.5 or 170×85; both have a 2:1 aspect ratio.
            var imageSize = DeviceHelper.OnPlatform(new Size(85 , 42.5), new Size(170, 85));

            // Black strokes of width 1 on an image cropped to the drawn area, scaled to the chosen
            // size.
            var signatureSettings = new ImageConstructionSettings
            {
                DesiredSizeOrScale = new SizeOrScale(imageSize),
                ShouldCrop = true,
                StrokeColor = Color.Black,
                StrokeWidth = 1f,
            };

            // The image is produced even when the pad is blank; the IsBlank flag passed next lets
            // the view model decide how to handle an empty signature.
            var image = await PadView.GetImageStreamAsync(SignatureImageFormat.Png, signatureSettings);

            await _signatureViewModel.Validate(PadView.IsBlank, image);
        }

        #endregion
    }
}
