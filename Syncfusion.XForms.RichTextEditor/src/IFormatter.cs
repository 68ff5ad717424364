/*
 * Declares the editing, formatting, toolbar, font and cursor commands that a platform
 * implementation carries out on a native editor view. Every member returns void and takes that
 * view as an untyped object first, so each implementation must cast it to its own view type.
 * Colors, sizes, fonts and content travel as plain strings or numbers in whatever form the
 * implementation reads. Any value a caller needs back, such as a scroll height, does not come
 * through these calls.
 */
using System.Security;
using Xamarin.Forms;

namespace Syncfusion.XForms.RichTextEditor
{
    [SecuritySafeCritical]
    interface IFormatter
    {
        [SecuritySafeCritical]
        void LoadData(object nativeObject, string data);

        [SecuritySafeCritical]
        void ToggleBold(object nativeObject);

        [SecuritySafeCritical]
        void ToggleItalic(object nativeObject);

        [SecuritySafeCritical]
        void ToggleUnderline(object nativeObject);

        [SecuritySafeCritical]
        void ToggleStrikethrough(object nativeObject);

        [SecuritySafeCritical]
        void ToggleNumberedList(object nativeObject);

        [SecuritySafeCritical]
        void ToggleBulletList(object nativeObject);

        /// <summary>
        /// Takes the format as a string rather than the ParagraphFormat enum, so callers must turn
        /// that value into text before calling.
        /// </summary>
        [SecuritySafeCritical]
        void SetParagraphFormat(object nativeObject, string heading);
        [SecuritySafeCritical]
        void ClearFormat(object nativeObject);

        /// <summary>
        /// The size arrives as a string here, while SetDefaultFontSize takes a double.
        /// </summary>
        [SecuritySafeCritical]
        void SetFontSize(object nativeObject, string fontSize);
        [SecuritySafeCritical]
        void SetFontColor(object nativeObject, string color);

        /// <summary>
        /// Height and width are strings, and the isBase64 flag tells the implementation how to
        /// treat the first argument whatever its name suggests.
        /// </summary>
        [SecuritySafeCritical]
        void InsertImageSource(object nativeObject, string base64String, string height, string width, bool isBase64);

        [SecuritySafeCritical]
        void HighlightColor(object nativeObject, string color);

        [SecuritySafeCritical]
        void AlignLeft(object nativeObject);

        [SecuritySafeCritical]
        void AlignCenter(object nativeObject);

        [SecuritySafeCritical]
        void AlignRight(object nativeObject);

        [SecuritySafeCritical]
        void AlignFull(object nativeObject);

        [SecuritySafeCritical]
        void IncreaseIndent(object nativeObject);

        [SecuritySafeCritical]
        void DecreaseIndent(object nativeObject);

        void Focus(object nativeObject);

        void Unfocus(object nativeObject);

        void PlaceHolder(object nativeObject, string data);

        void Undo(object nativeObject);

        void Redo(object nativeObject);

        void EnableRTL(object nativeObject, bool data);

        void InsertHyperlink(object nativeObject, string url, string text);

        void EditHyperlink(object nativeObject, string url, string text);

        void ReadOnly(object nativeObject, bool data);

        void BackgroundColor(object nativeObject, string color);

        void PreserveRange(object nativeObject);

        void RemoveHyperlink(object nativeObject);

        /// <summary>
        /// Returns void, so a caller gets no height from this call itself.
        /// </summary>
        [SecuritySafeCritical]
        void GetScrollHeight(object nativeObject);

        [SecuritySafeCritical]
        void ShowToolbar(object nativeObject, bool newValue);

        [SecuritySafeCritical]
        void HideToolbar(object nativeObject, bool newValue);

        [SecuritySafeCritical]
        void SetMinimumHeight(object nativeObject, double webViewHeight);

        /// <summary>
        /// Sends the font data as a string along with its name; ApplyFont takes only a name.
        /// </summary>
        void SetFont(object nativeObject, string fontName, string fontStream);

        void ApplyFont(object nativeObject, string fontName);

        void SetDefaultFont(object nativeObject, string fontName, string fontStream);

        /// <summary>
        /// The only member tied to a Xamarin.Forms type, which is why that namespace is imported.
        /// </summary>
        void SetContentPadding(object nativeObject, Thickness thickness);

        void SetDefaultFontColor(object nativeObject, string fontColor);

        /// <summary>
        /// Unlike SetFontSize, the default size is a double.
        /// </summary>
        void SetDefaultFontSize(object nativeObject, double fontSize);

        void SetPlaceHolderFontColor(object nativeObject, string color);

        void SetPlaceHolderFontFamily(object nativeObject, string fontfamily, string fontStream);

        void SetPlaceHolderFontSize(object nativeObject, double fontsize);

        void SetToolbarSettings(object nativeObject);

        void SelectRange(object nativeObject);

        [SecuritySafeCritical]
        void InsertText(object nativeObject, string text);

        void SetToolbarPosition(object nativeObject);

        void ToggleSuperScript(object nativeObject);

        void ToggleSubScript(object nativeObject);
        /// <summary>
        /// The position is passed as a string, not a number.
        /// </summary>
        void SetCursorPosition(object nativeObject, string cursorPosition);
        void UpdateToolbar(object nativeObject);
        void UpdateToolbarItems(object nativeObject);
        /// <summary>
        /// Takes the WordWrap enum, so only BreakWord or Normal can be requested.
        /// </summary>
        void UpdateWordWrapMode(object nativeObject, WordWrap wordWrap);

        void EnableSystemKeyboard(object nativeObject, bool newValue);

        void MoveCursorToStart(object nativeObject);

        void MoveCursorToEnd(object nativeObject);

        void EnableScroll(object nativeObject, bool newValue);
    }
}
