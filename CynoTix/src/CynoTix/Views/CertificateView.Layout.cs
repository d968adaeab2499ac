/*
 * Builds the certificate form entirely in code: capture buttons, a preview of the selected
 * document, a type picker, a start date, notes, a compliance checkbox and cancel/save buttons, all
 * inside a scroll view. A new CertificateViewModel becomes the binding context, and the controls
 * bind to its paths. Capture and preview sections bind visibility to the same
 * Certificateslog.FileName through opposite converters, so only one section shows at a time. The
 * helper factories set colours as dynamic resources, so theme changes reach controls already
 * built.
 */
using CynoTix.ViewModels;
using BelriTro.Helpers;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    /// <summary>
    /// View per i certificati
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CertificateView : ContentView
    {
        public CertificateView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Converters are created once and shared by the resource dictionary and the bindings
        /// below.
        /// </summary>
        private void InitializeComponent()
        {
            var fileImageConverter = new FileImageConverter();
            var isNullOrEmptyToBoolConverter = new IsNullOrEmptyToBoolConverter();
            var isNullOrEmptyToBoolNegateConverter = new IsNullOrEmptyToBoolNegateConverter();
            var selectedItemToTextConverter = new SelectedItemToTextConverter();

            Resources = new ResourceDictionary
            {
                { "FileImageConverter", fileImageConverter },
                { "IsNullOrEmptyToBoolConverter", isNullOrEmptyToBoolConverter },
                { "IsNullOrEmptyToBoolNegateConverter", isNullOrEmptyToBoolNegateConverter },
                { "SelectedItemToTextConverter", selectedItemToTextConverter }
            };

            var certificateViewModel = new CertificateViewModel();
            certificateViewModel.PropertyChanged += OnPropertyChanged;
            BindingContext = certificateViewModel;

            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var mainLayout = new StackLayout();

            // Intestazione
            var titleLabel = new Label
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 100, 0),
                Text = "Documento",
                FontSize = 20
            };
            AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(110, 10, 1, 25));
            AbsoluteLayout.SetLayoutFlags(titleLabel, AbsoluteLayoutFlags.WidthProportional);
            titleLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            mainLayout.Children.Add(titleLabel);

            var separator = new BoxView { HeightRequest = 1 };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryTextColor");
            mainLayout.Children.Add(separator);

            // Acquisizione del documento
            var takePictureLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 5),
                Spacing = 10
            };
            takePictureLayout.SetBinding(VisualElement.IsVisibleProperty, "Certificateslog.FileName", converter: isNullOrEmptyToBoolNegateConverter);
            takePictureLayout.Children.Add(CreateTopBarButton("TakePictureCommand", "InfoColor", "\uF030"));
            takePictureLayout.Children.Add(CreateCaptionLabel("Scatta una foto al documento"));
            mainLayout.Children.Add(takePictureLayout);

            var deviceBrowserLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            deviceBrowserLayout.SetBinding(VisualElement.IsVisibleProperty, "Certificateslog.FileName", converter: isNullOrEmptyToBoolNegateConverter);
            deviceBrowserLayout.Children.Add(CreateTopBarButton("DeviceBrowserCommand", "InfoColor", "\uF07C"));
            deviceBrowserLayout.Children.Add(CreateCaptionLabel("Cerca un file sul device"));
            mainLayout.Children.Add(deviceBrowserLayout);

            mainLayout.Children.Add(CreateErrorLabel("FileError", smallFontSize, selectedItemToTextConverter, isNullOrEmptyToBoolConverter));

            // Documento selezionato
            var fileLayout = new StackLayout { Margin = new Thickness(0, 20, 0, 0) };
            fileLayout.SetBinding(VisualElement.IsVisibleProperty, "Certificateslog.FileName", converter: isNullOrEmptyToBoolConverter);

            var localImage = new Image { Aspect = Aspect.AspectFit, HeightRequest = 120 };
            localImage.SetBinding(VisualElement.IsVisibleProperty, "Certificateslog.LocalImage", converter: isNullOrEmptyToBoolConverter);
            localImage.SetBinding(Image.SourceProperty, "Certificateslog.LocalImage", converter: fileImageConverter);
            fileLayout.Children.Add(localImage);

            var remoteImage = new Image { Aspect = Aspect.AspectFit, HeightRequest = 120 };
            remoteImage.SetBinding(VisualElement.IsVisibleProperty, "Certificateslog.RemoteImage", converter: isNullOrEmptyToBoolConverter);
            remoteImage.SetBinding(Image.SourceProperty, "Certificateslog.RemoteImage");
            var remoteImageTap = new TapGestureRecognizer();
            remoteImageTap.SetBinding(TapGestureRecognizer.CommandProperty, "RemoteImageTappedCommand");
            remoteImage.GestureRecognizers.Add(remoteImageTap);
            fileLayout.Children.Add(remoteImage);

            var fileNameLabel = new Label();
            fileNameLabel.SetBinding(Label.TextProperty, "Certificateslog.FileName");
            fileNameLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            fileLayout.Children.Add(fileNameLabel);

            var openFileLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            openFileLayout.Children.Add(CreateTopBarButton("OpenFileCommand", "InfoColor", "\uF08E"));
            openFileLayout.Children.Add(CreateCaptionLabel("Apri documento"));
            fileLayout.Children.Add(openFileLayout);

            var removeFileLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            removeFileLayout.Children.Add(CreateTopBarButton("RemoveFileCommand", "DangerColor", "\uF2ED"));
            removeFileLayout.Children.Add(CreateCaptionLabel("Rimuovi documento selezionato"));
            fileLayout.Children.Add(removeFileLayout);

            mainLayout.Children.Add(fileLayout);

            // Tipo referto
            var documentTypeLabel = CreateFieldLabel("Tipo referto *", smallFontSize);
            documentTypeLabel.Margin = new Thickness(0, 20, 0, 0);
            mainLayout.Children.Add(documentTypeLabel);

            var documentTypePicker = new Picker
            {
                Title = "Tipo referto",
                ItemDisplayBinding = new Binding("Name1")
            };
            documentTypePicker.SetBinding(Picker.SelectedItemProperty, "SelectedCertificateslogType", BindingMode.TwoWay);
            documentTypePicker.SetBinding(Picker.ItemsSourceProperty, "CertificateslogTypes");
            mainLayout.Children.Add(documentTypePicker);

            mainLayout.Children.Add(CreateErrorLabel("DocumentTypeError", smallFontSize, selectedItemToTextConverter, isNullOrEmptyToBoolConverter));

            // Data decorrenza
            mainLayout.Children.Add(CreateFieldLabel("Data decorrenza *", smallFontSize));

            var startDatePicker = new DatePicker();
            startDatePicker.SetBinding(DatePicker.DateProperty, "Certificateslog.StartDate", BindingMode.TwoWay);
            mainLayout.Children.Add(startDatePicker);

            mainLayout.Children.Add(CreateErrorLabel("DateError", smallFontSize, selectedItemToTextConverter, isNullOrEmptyToBoolConverter));

            // Note
            mainLayout.Children.Add(CreateFieldLabel("Note", smallFontSize));

            var notesEditor = new Editor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                Placeholder = "Note"
            };
            notesEditor.SetBinding(Editor.TextProperty, "Certificateslog.Notes1", BindingMode.TwoWay);
            mainLayout.Children.Add(notesEditor);

            // Conformità
            mainLayout.Children.Add(CreateFieldLabel("Conformità", smallFontSize));

            var complianceLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            var complianceCheckBox = new CheckBox { VerticalOptions = LayoutOptions.Center };
            complianceCheckBox.SetBinding(CheckBox.IsCheckedProperty, "Certificateslog.Compliance", BindingMode.TwoWay);
            complianceLayout.Children.Add(complianceCheckBox);

            var complianceLabel = new Label { Text = "Dichiaro che il documento inviato è conforme all'originale" };
            complianceLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            complianceLayout.Children.Add(complianceLabel);
            mainLayout.Children.Add(complianceLayout);

            mainLayout.Children.Add(CreateErrorLabel("ComplianceError", smallFontSize, selectedItemToTextConverter, isNullOrEmptyToBoolConverter));

            // Pulsanti
            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            var cancelButton = new Button
            {
                StyleClass = new List<string> { "FlatButton" },
                Text = "Annulla",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                CommandParameter = "ClosePopup"
            };
            cancelButton.SetBinding(Button.CommandProperty, "NavigateCommand");
            cancelButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "UndoColor");
            buttonsLayout.Children.Add(cancelButton);

            var saveButton = new Button
            {
                StyleClass = new List<string> { "FlatButton" },
                Text = "Salva"
            };
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            saveButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "SuccessColor");
            buttonsLayout.Children.Add(saveButton);

            mainLayout.Children.Add(buttonsLayout);

            Content = new ScrollView { Content = mainLayout };
        }

        private static Button CreateTopBarButton(string commandPath, string colorKey, string glyph)
        {
            var button = new Button
            {
                StyleClass = new List<string> { "TopBarCommand" },
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                Text = glyph
            };
            // The path resolves against the inherited BindingContext, so commandPath must name a
            // command on the view model.
            button.SetBinding(Button.CommandProperty, commandPath);
            button.SetDynamicResource(VisualElement.BackgroundColorProperty, colorKey);
            return button;
        }

        private static Label CreateCaptionLabel(string text)
        {
            var label = new Label
            {
                Text = text,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            return label;
        }

        private static Label CreateFieldLabel(string text, double fontSize)
        {
            var label = new Label
            {
                Text = text,
                FontSize = fontSize
            };
            label.SetDynamicResource(Label.TextColorProperty, "ServiceColor_certificates");
            return label;
        }

        private static Label CreateErrorLabel(string errorPath, double fontSize, IValueConverter textConverter, IValueConverter visibilityConverter)
        {
            var label = new Label { FontSize = fontSize };
            label.SetDynamicResource(Label.TextColorProperty, "DangerColor");
            // The text and the visibility both bind to errorPath, each through its own converter,
            // so one error property drives both.
            label.SetBinding(Label.TextProperty, new Binding(errorPath, converter: textConverter, converterParameter: "validation_error"));
            label.SetBinding(VisualElement.IsVisibleProperty, errorPath, converter: visibilityConverter);
            return label;
        }
    }
}
