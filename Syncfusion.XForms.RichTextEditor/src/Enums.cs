using System;

namespace Syncfusion.XForms.RichTextEditor
{
    /// <summary>
    /// To determine the WordWrap options.
    /// </summary>
    public enum WordWrap
    {
        /// <summary>
        /// To Set the wordwrap as Break Word.
        /// </summary>
        BreakWord,

        /// <summary>
        /// To Set the wordwrap as Normal.
        /// </summary>
        Normal
    }

    /// <summary>
    /// To determine the Auto size operation of SfRichTextEditor like TextChanges, Disabled.
    /// </summary>
    public enum AutoSizeOption
    {
        /// <summary>
        /// To set the auto size as disable.
        /// </summary>
        Disabled,
        /// <summary>
        /// To set the auto size as text changes.
        /// </summary>
        TextChanges,
    }

    /// <summary>
    /// To determine the Scroll operation of SfRichTextEditor like vertical and none.
    /// </summary>
    public enum ScrollOrientation
    {
        /// <summary>
        /// To set the as the scroll Vertical.
        /// </summary>
        Vertical,
        /// <summary>
        /// To set the scroll as none.
        /// </summary>
        None,
    }

    /// <summary>
    /// To determine the Toolbar position of SfRichTextEditor like bottom and top.
    /// </summary>
    public enum ToolbarPosition
    {
        /// <summary>
        /// To set the position of toolbar as bottom.
        /// </summary>
        Bottom,
        /// <summary>
        /// To set the position of toolbar as top.
        /// </summary>
        Top
    }

    /// <summary>
    /// To determine the customization of Editor with library stylesheets.
    /// </summary>
    public enum StyleSheetType
    {
        /// <summary>
        /// To set the mode of editor as default.
        /// </summary>
        Default,
        /// <summary>
        /// To set the mode of editor as internal.
        /// </summary>
        Internal,
    }

    /// <summary>
    /// To determine the Enter key operation of SfRichTextEditor.
    /// </summary>
    public enum EnterKey
    {
        /// <summary>
        /// To set the mode as paragraph.
        /// </summary>
        Paragraph,
        /// <summary>
        /// To set the mode as div.
        /// </summary>
        Div,
    }

    /// <summary>
    /// To determine the Image save operation of SfRichTextEditor.
    /// </summary>
    public enum ImageSaveOption
    {
        /// <summary>
        /// To set the mode as default.
        /// </summary>
        Default,
        /// <summary>
        /// To set the mode as base64.
        /// </summary>
        Base64,
    }
    /// <summary>
    /// Member order fixes the underlying values, Heading1 = 0 through Paragraph = 6, so reordering
    /// changes any stored or compared integer.
    /// </summary>
    internal enum ParagraphFormat
    {
        Heading1,
        Heading2,
        Heading3,
        Heading4,
        Code,
        Quotation,
        Paragraph
    }
    /// <summary>
    /// Flags values combine with bitwise OR, so each member after All must be a distinct power of
    /// two; the order listed does not follow the bit order (Strikethrough is 32, FontColor is 8).
    /// </summary>
    [Flags]
    public enum ToolbarOptions
    {
        /// <summary>
        /// All is zero, so it cannot be detected with HasFlag or a bitwise AND, since any value
        /// contains zero; code must compare against All directly.
        /// </summary>
        All = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        /// <summary>
        /// Strikethrough takes bit 32 while FontColor and HighlightColor take 8 and 16, so the
        /// numeric order differs from the order shown.
        /// </summary>
        Strikethrough = 32,
        FontColor = 8,
        HighlightColor = 16,
        FontSize = 64,
        Alignment = 128,
        ParagraphFormat = 256,
        IncreaseIndent = 512,
        DecreaseIndent = 1024,
        ClearFormat = 2048,
        BulletList = 4096,
        NumberList = 8192,
        Hyperlink = 16384,
        Undo = 32768,
        Redo = 65536,
        InsertImage = 131072,
        Font = 262144,
        /// <summary>
        /// Bold | Italic | SuperScript gives 1 + 2 + 524288 = 524291.
        /// </summary>
        SuperScript=524288,
        SubScript=1048576,

    }
}
