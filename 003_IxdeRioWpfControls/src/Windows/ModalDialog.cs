/*
 * Shows a borderless, topmost, centered message window whose look comes from a control template,
 * and returns the pressed button as a MessageBoxResult. ShowMessage seeds a static result, builds
 * the dialog with the requested button set and image, and blocks in ShowDialog. When the template
 * is applied, OnApplyTemplate finds the icon and the four button parts, hooks each button to one
 * click handler, collapses all buttons, and then shows the requested icon and buttons. A click
 * stores its matching result in the static field and closes the window, which lets ShowMessage
 * return that value.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using IxdeRio.Wpf.Controls.Common;

#endregion

namespace IxdeRio.Wpf.Controls.Windows;

/// <summary>
/// The template must name all five parts as listed, because OnApplyTemplate uses each one without a
/// null check.
/// </summary>
[TemplatePart(Name = "PART_BtnYes", Type = typeof(Button))]
[TemplatePart(Name = "PART_Icon", Type = typeof(Bitmap))]
[TemplatePart(Name = "PART_BtnNo", Type = typeof(Button))]
[TemplatePart(Name = "PART_BtnCancel", Type = typeof(Button))]
[TemplatePart(Name = "PART_BtnOk", Type = typeof(Button))]
public class ModalDialog : Window
{
    #pragma warning disable IDE1006
    /// <summary>
    /// Each PropertyName constant is the name registered for its dependency property, and ClassName
    /// also serves as the default Caption.
    /// </summary>
    public const string ClassName = "ModalDialog";
    public const string CaptionPropertyName = "Caption";
    public const string MessagePropertyName = "Message";
    public const string QuestionIconPropertyName = "QuestionIcon";
    public const string InformationIconPropertyName = "InformationIcon";
    public const string WarningIconPropertyName = "WarningIcon";
    public const string ErrorIconPropertyName = "ErrorIcon";
    public const string ButtonsStylePropertyName = "ButtonsStyle";
    public const string HeaderBackgroundPropertyName = "HeaderBackground";
    public const string FooterBackgroundPropertyName = "FooterBackground";
    public const string ShadowColorPropertyName = "ShadowColor";

    /// <summary>
    /// ShowMessage always assigns Caption, even a null one, so this default only shows on a dialog
    /// built through the constructor.
    /// </summary>
    public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            CaptionPropertyName,
            typeof(string),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(ClassName));

    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            MessagePropertyName,
            typeof(string),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(null));

    /// <summary>
    /// The four icon properties default to null; if one is never set, requesting its image leaves
    /// the icon part empty.
    /// </summary>
    public static readonly DependencyProperty QuestionIconProperty = DependencyProperty.Register(
            QuestionIconPropertyName,
            typeof(BitmapSource),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty InformationIconProperty = DependencyProperty.Register(
            InformationIconPropertyName,
            typeof(BitmapSource),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty WarningIconProperty = DependencyProperty.Register(
            WarningIconPropertyName,
            typeof(BitmapSource),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty ErrorIconProperty = DependencyProperty.Register(
            ErrorIconPropertyName,
            typeof(BitmapSource),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty ButtonsStyleProperty = DependencyProperty.Register(
            ButtonsStylePropertyName,
            typeof(Style),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register(
            HeaderBackgroundPropertyName,
            typeof(Brush),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(Brushes.Transparent));

    public static readonly DependencyProperty FooterBackgroundProperty = DependencyProperty.Register(
            FooterBackgroundPropertyName,
            typeof(Brush),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(Brushes.Transparent));

    /// <summary>
    /// Because Color is a value type and the default is Black, GetValue always yields a Color, so
    /// ShadowColor casts directly instead of using as.
    /// </summary>
    public static readonly DependencyProperty ShadowColorProperty = DependencyProperty.Register(
            ShadowColorPropertyName,
            typeof(Color),
            typeof(ModalDialog),
            new FrameworkPropertyMetadata(Colors.Black));
    #pragma warning restore IDE1006

    public string Caption
    {
        get => GetValue(CaptionProperty) as string;
        set => SetValue(CaptionProperty, value);
    }

    public string Message
    {
        get => GetValue(MessageProperty) as string;
        set => SetValue(MessageProperty, value);
    }

    public BitmapSource QuestionIcon
    {
        get => GetValue(QuestionIconProperty) as BitmapSource;
        set => SetValue(QuestionIconProperty, value);
    }

    public BitmapSource InformationIcon
    {
        get => GetValue(InformationIconProperty) as BitmapSource;
        set => SetValue(InformationIconProperty, value);
    }

    public BitmapSource WarningIcon
    {
        get => GetValue(WarningIconProperty) as BitmapSource;
        set => SetValue(WarningIconProperty, value);
    }

    public BitmapSource ErrorIcon
    {
        get => GetValue(ErrorIconProperty) as BitmapSource;
        set => SetValue(ErrorIconProperty, value);
    }

    public Style ButtonsStyle
    {
        get => GetValue(ButtonsStyleProperty) as Style;
        set => SetValue(ButtonsStyleProperty, value);
    }

    public Brush HeaderBackground
    {
        get => GetValue(HeaderBackgroundProperty) as Brush;
        set => SetValue(HeaderBackgroundProperty, value);
    }

    public Brush FooterBackground
    {
        get => GetValue(FooterBackgroundProperty) as Brush;
        set => SetValue(FooterBackgroundProperty, value);
    }

    public Color ShadowColor
    {
        get => (Color)GetValue(ShadowColorProperty);
        set => SetValue(ShadowColorProperty, value);
    }

    /// <summary>
    /// Template parts stay null until OnApplyTemplate runs; the helper methods below touch them and
    /// must not run earlier.
    /// </summary>
    private Bitmap PART_Icon;

    private Button PART_BtnOk;
    private Button PART_BtnYes;
    private Button PART_BtnNo;
    private Button PART_BtnCancel;

    /// <summary>
    /// The constructor stores these because the template parts do not exist yet; OnApplyTemplate
    /// applies them once they do.
    /// </summary>
    private MessageBoxButton visibleButtons;
    private MessageBoxImage displayedImage;

    /// <summary>
    /// A static field shared by every ModalDialog: ShowMessage writes its fallback before showing,
    /// a button click overwrites it, and ShowMessage reads it after ShowDialog returns.
    /// </summary>
    private static MessageBoxResult result;

    /// <summary>
    /// WPF only accepts AllowsTransparency set to true together with WindowStyle.None, so these two
    /// settings go together.
    /// </summary>
    public ModalDialog(MessageBoxButton buttons, MessageBoxImage image)
    {
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;
        Topmost = true;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        WindowState = WindowState.Normal;
        WindowStyle = WindowStyle.None;
        Foreground = Brushes.Black;

        visibleButtons = buttons;
        displayedImage = image;
    }

    /// <summary>
    /// Points the default style key at this type, so WPF uses the theme style keyed by ModalDialog
    /// rather than the plain Window style.
    /// </summary>
    static ModalDialog()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ModalDialog),
                new FrameworkPropertyMetadata(typeof(ModalDialog)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // GetTemplateChild gives null for a missing name, and as gives null for a wrong type;
        // either way the Click subscriptions below throw.
        PART_Icon = GetTemplateChild("PART_Icon") as Bitmap;

        PART_BtnOk = GetTemplateChild("PART_BtnOk") as Button;
        PART_BtnYes = GetTemplateChild("PART_BtnYes") as Button;
        PART_BtnNo = GetTemplateChild("PART_BtnNo") as Button;
        PART_BtnCancel = GetTemplateChild("PART_BtnCancel") as Button;

        PART_BtnOk.Click += OnDialogButtonClick;
        PART_BtnYes.Click += OnDialogButtonClick;
        PART_BtnNo.Click += OnDialogButtonClick;
        PART_BtnCancel.Click += OnDialogButtonClick;

        // Buttons are collapsed first because ShowRequestedButtons only ever makes buttons visible
        // and never hides any.
        HideAllDialogButtons();

        ShowRequestedImage(displayedImage);
        ShowRequestedButtons(visibleButtons);
    }

    /// <summary>
    /// Matches the sender by reference against the four parts; any other sender leaves result
    /// unchanged. Close ends the modal ShowDialog loop, so ShowMessage then returns result.
    /// </summary>
    protected void OnDialogButtonClick(object sender, RoutedEventArgs e)
    {
        if (sender == PART_BtnOk)
            result = MessageBoxResult.OK;
        else if (sender == PART_BtnYes)
            result = MessageBoxResult.Yes;
        else if (sender == PART_BtnNo)
            result = MessageBoxResult.No;
        else if (sender == PART_BtnCancel)
            result = MessageBoxResult.Cancel;

        Close();
    }

    /// <summary>
    /// For example, with YesNoCancel and a click on Yes, result starts as Cancel, the handler
    /// changes it to Yes, and Yes is returned.
    /// </summary>
    public static MessageBoxResult ShowMessage(
        string caption,
        string message,
        MessageBoxButton buttons = MessageBoxButton.OK,
        MessageBoxImage image = MessageBoxImage.None)
    {
        // Closed without a button: the offered answer that confirms nothing.
        result = buttons == MessageBoxButton.OK ? MessageBoxResult.OK : buttons == MessageBoxButton.YesNo ? MessageBoxResult.No : MessageBoxResult.Cancel;

        ModalDialog dialog = new ModalDialog(buttons, image) { Caption = caption, Message = message };
        // ShowDialog blocks until the window closes; the template, and with it the button wiring,
        // is applied while the window is being shown.
        dialog.ShowDialog();

        return result;
    }

    /// <summary>
    /// Collapsed removes the buttons from layout as well as from view, so the visible ones take up
    /// only their own space.
    /// </summary>
    private void HideAllDialogButtons()
    {
        PART_BtnOk.Visibility = Visibility.Collapsed;
        PART_BtnYes.Visibility = Visibility.Collapsed;
        PART_BtnNo.Visibility = Visibility.Collapsed;
        PART_BtnCancel.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// MessageBoxImage aliases share values: Information equals Asterisk, Warning equals
    /// Exclamation, and Error and Stop equal Hand. So MessageBoxImage.Error reaches the Hand case
    /// and shows ErrorIcon.
    /// </summary>
    private void ShowRequestedImage(MessageBoxImage image)
    {
        bool redraw = true;

        // The icon is cleared and updated before the switch, so no earlier image stays behind even
        // when the request is None.
        PART_Icon.Source = null;
        PART_Icon.Update();

        switch (image)
        {
            case MessageBoxImage.Question:

                PART_Icon.Source = QuestionIcon;

                break;

            case MessageBoxImage.Asterisk:

                PART_Icon.Source = InformationIcon;

                break;

            case MessageBoxImage.Exclamation:

                PART_Icon.Source = WarningIcon;

                break;

            case MessageBoxImage.Hand:

                PART_Icon.Source = ErrorIcon;

                break;

            // None, or any value outside the four cases, leaves Source null and skips the second
            // Update.
            default: redraw = false; break;
        }

        if (redraw)
            PART_Icon.Update();
    }

    /// <summary>
    /// There is no default case, so an unrecognized value leaves all four buttons collapsed. Only
    /// OK and Cancel buttons can appear together with OK, and Yes and No only with each other.
    /// </summary>
    private void ShowRequestedButtons(MessageBoxButton buttons)
    {
        switch (buttons)
        {
            case MessageBoxButton.OK:

                PART_BtnOk.Visibility = Visibility.Visible;

                break;

            case MessageBoxButton.OKCancel:

                PART_BtnOk.Visibility = Visibility.Visible;
                PART_BtnCancel.Visibility = Visibility.Visible;

                break;

            case MessageBoxButton.YesNo:

                PART_BtnYes.Visibility = Visibility.Visible;
                PART_BtnNo.Visibility = Visibility.Visible;

                break;

            case MessageBoxButton.YesNoCancel:

                PART_BtnYes.Visibility = Visibility.Visible;
                PART_BtnNo.Visibility = Visibility.Visible;
                PART_BtnCancel.Visibility = Visibility.Visible;

                break;
        }
    }
}
