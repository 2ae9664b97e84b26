/*
 * Holds the PART_ names that control templates give to named elements; each constant's value is
 * spelled exactly like its own identifier.
 */
namespace IxdeRio.Wpf.Controls;

internal static class Constants
{
    /// <summary>
    /// These are plain strings, so an x:Name in a template has to match one character for
    /// character, case included.
    /// </summary>
    public const string PART_tbText = "PART_tbText";

    public const string PART_autoCompletionItemsPopup = "PART_autoCompletionItemsPopup";
    public const string PART_autoCompletionItemsList = "PART_autoCompletionItemsList";

    public const string PART_Bitmap = "PART_Bitmap";
    public const string PART_ContainerBorder = "PART_ContainerBorder";
    public const string PART_LayoutGrid = "PART_LayoutGrid";
    public const string PART_ContentGrid = "PART_ContentGrid";
    public const string PART_UserInteractionLayer = "PART_UserInteractionLayer";
    public const string PART_LineNumbersLayerContainer = "PART_LineNumbersLayerContainer";
    public const string PART_LineNumbersLayer = "PART_LineNumbersLayer";
    public const string PART_TextLayer = "PART_TextLayer";
    public const string PART_ErrorsLayer = "PART_ErrorsLayer";
    public const string PART_SelectionLayer = "PART_SelectionLayer";
    public const string PART_ScrollViewer = "PART_ScrollViewer";
}
