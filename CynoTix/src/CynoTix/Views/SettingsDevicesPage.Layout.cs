/*
 * Builds the device settings page in code. It has a header with back and add-device buttons, a
 * device list, and three overlays: a dimming layer, firmware-update progress and user association.
 * The page creates its own SettingsDevicesViewModel, makes it the BindingContext and routes its
 * PropertyChanged to OnPropertyChanged. The NavigateCommand buttons pass "Back" or "Newdevice" as
 * parameter. Overlay visibility follows the view model flags BlockUI, DfuUpdating and
 * SubjectslogsSelecting.
 */
namespace CynoTix.Views {
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using CynoTix.ViewComponents;
    using CynoTix.ViewModels;
    using BelriTro.Helpers;
    using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

    public partial class SettingsDevicesPage : ContentPage {

        /// <summary>
        /// Kept as a field so each row template can bind through the list's BindingContext to the
        /// page's view model.
        /// </summary>
        private ListView lstDevices;

        /// <summary>
        /// Children added later are drawn above earlier ones, so the overlays are added after the
        /// list in order to cover it.
        /// </summary>
        private void InitializeComponent() {
            var viewModel = new SettingsDevicesViewModel();
            var main = new AbsoluteLayout();

            Resources = new ResourceDictionary {
                { "SelectedItemToTextConverter", new SelectedItemToTextConverter() },
                { "NegateBoolConverter", new NegateBoolConverter() },
            };
            SetValue(iOSPage.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);
            CompressedLayout.SetIsHeadless(this, true);
            SetDynamicResource(BackgroundColorProperty, "Elevation0BackgroundColor");
            viewModel.PropertyChanged += OnPropertyChanged;
            BindingContext = viewModel;

            // Header
            var header = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutBounds(header, new Rectangle(0, 0, 1, 82));
            AbsoluteLayout.SetLayoutFlags(header, AbsoluteLayoutFlags.WidthProportional);

            var backBtn = new Button {
                Text = "\uF053",
                StyleClass = new List<string> { "FontAwesome" },
                Padding = new Thickness(0),
                FontSize = 25,
                BackgroundColor = Color.Transparent,
                CommandParameter = "Back",
            };
            AbsoluteLayout.SetLayoutBounds(backBtn, new Rectangle(5, 10, 30, 30));
            AbsoluteLayout.SetLayoutFlags(backBtn, AbsoluteLayoutFlags.None);
            backBtn.SetDynamicResource(Button.TextColorProperty, "PrimaryTextColor");
            backBtn.SetBinding(Button.CommandProperty, "NavigateCommand");
            header.Children.Add(backBtn);

            var titleFrame = new Frame {
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false,
                IsClippedToBounds = true,
            };
            AbsoluteLayout.SetLayoutBounds(titleFrame, new Rectangle(40, 10, 60, 60));
            AbsoluteLayout.SetLayoutFlags(titleFrame, AbsoluteLayoutFlags.None);
            titleFrame.SetDynamicResource(BackgroundColorProperty, "Elevation2BackgroundColor");

            var titleLabel = new Label {
                StyleClass = new List<string> { "FontAwesome" },
                Text = "\uF63E",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                FontSize = 40,
                Padding = new Thickness(0),
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "ServiceColor_settings");
            titleFrame.Content = titleLabel;
            header.Children.Add(titleFrame);

            var titleText = new NoPaddingLabel {
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 100, 0),
            };
            AbsoluteLayout.SetLayoutBounds(titleText, new Rectangle(110, 10, 1, 25));
            AbsoluteLayout.SetLayoutFlags(titleText, AbsoluteLayoutFlags.WidthProportional);
            var titleTranslation = new TranslateExtension { UpperCase = true, Text = "settingsmenu_title" };
            titleText.Text = (string)((IMarkupExtension)titleTranslation).ProvideValue(null);
            titleText.FontSize = 20;
            titleText.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            header.Children.Add(titleText);

            var funcBar = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 120, 0),
                VerticalOptions = LayoutOptions.Start,
            };
            AbsoluteLayout.SetLayoutBounds(funcBar, new Rectangle(110, 38, 1, 30));
            AbsoluteLayout.SetLayoutFlags(funcBar, AbsoluteLayoutFlags.WidthProportional);

            var btnNewDevice = new Button {
                StyleClass = new List<string> { "TopBarCommand" },
                CommandParameter = "Newdevice",
            };
            btnNewDevice.SetBinding(Button.CommandProperty, "NavigateCommand");
            btnNewDevice.SetDynamicResource(BackgroundColorProperty, "SuccessColor");
            btnNewDevice.Text = "\uF067";
            funcBar.Children.Add(btnNewDevice);
            header.Children.Add(funcBar);

            var boxView = new BoxView();
            boxView.SetDynamicResource(BackgroundColorProperty, "LineColor");
            AbsoluteLayout.SetLayoutBounds(boxView, new Rectangle(0, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(boxView, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            boxView.Margin = new Thickness(20, 0, 20, 0);
            header.Children.Add(boxView);
            main.Children.Add(header);

            // Devices list
            lstDevices = new ListView {
                Margin = new Thickness(0, 0, 0, 94),
            };
            AbsoluteLayout.SetLayoutBounds(lstDevices, new Rectangle(0, 84, 1, 1));
            AbsoluteLayout.SetLayoutFlags(lstDevices, AbsoluteLayoutFlags.SizeProportional);
            lstDevices.SetBinding(ListView.ItemsSourceProperty, "DevicesList");
            lstDevices.ItemTapped += DevicesList_ItemTapped;
            lstDevices.SelectionMode = ListViewSelectionMode.None;
            lstDevices.HasUnevenRows = true;
            var deviceItemTemplate = new DeviceItemTemplate { root = this };
            var deviceTemplate = new DataTemplate(deviceItemTemplate.LoadDataTemplate);
            deviceItemTemplate.parentValues = new object[] { deviceTemplate, lstDevices, main, this };
            lstDevices.ItemTemplate = deviceTemplate;
            main.Children.Add(lstDevices);

            // Blocking overlay
            var waitView = new BoxView {
                BackgroundColor = Color.Black,
                Opacity = 0.5,
            };
            AbsoluteLayout.SetLayoutBounds(waitView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(waitView, AbsoluteLayoutFlags.All);
            waitView.SetBinding(IsVisibleProperty, "BlockUI");
            main.Children.Add(waitView);

            // Firmware update progress
            var progressFrame = new Frame {
                CornerRadius = 20,
                BackgroundColor = Color.White,
                HasShadow = false,
            };
            AbsoluteLayout.SetLayoutBounds(progressFrame, new Rectangle(0.5, 0.5, 0.8, 120));
            AbsoluteLayout.SetLayoutFlags(progressFrame, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            progressFrame.SetBinding(IsVisibleProperty, "DfuUpdating");

            var progressStack = new StackLayout();
            var titleProgressFrame = new Label {
                Text = "Aggiornamento firmware",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            progressStack.Children.Add(titleProgressFrame);
            var dfuStatus = new Label();
            dfuStatus.SetBinding(Label.TextProperty, "DfuStatus");
            progressStack.Children.Add(dfuStatus);
            var dfuProgress = new ProgressBar();
            dfuProgress.SetBinding(ProgressBar.ProgressProperty, "DfuProgress");
            progressStack.Children.Add(dfuProgress);
            progressFrame.Content = progressStack;
            main.Children.Add(progressFrame);

            // User association
            var waitFrame = new Frame {
                CornerRadius = 20,
            };
            AbsoluteLayout.SetLayoutBounds(waitFrame, new Rectangle(0.5, 0.5, 0.8, 220));
            AbsoluteLayout.SetLayoutFlags(waitFrame, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            waitFrame.SetDynamicResource(BackgroundColorProperty, "Elevation2BackgroundColor");
            waitFrame.HasShadow = false;
            waitFrame.SetBinding(IsVisibleProperty, "SubjectslogsSelecting");

            var waitStack = new StackLayout { Spacing = 10 };
            var selectSubjectslogText = new Label {
                Text = "Associazione utente",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            selectSubjectslogText.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            waitStack.Children.Add(selectSubjectslogText);

            var label = new Label {
                Text = "Seleziona l'utente associato al device. Per aggiungere un nuovo utente utilizza il menu UTENTE / FAMILIARI",
            };
            label.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            waitStack.Children.Add(label);

            var picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, "Subjectslogs");
            picker.ItemDisplayBinding = new Binding("FullName");
            picker.SetBinding(Picker.SelectedItemProperty, "SubjectslogSelected", BindingMode.TwoWay);
            waitStack.Children.Add(picker);

            var btnUndoSelectSubjectslog = new Button {
                StyleClass = new List<string> { "FlatButton" },
                Text = "Annulla",
            };
            btnUndoSelectSubjectslog.SetBinding(Button.CommandProperty, "UndoSelectSubjectslogCommand");
            btnUndoSelectSubjectslog.SetDynamicResource(BackgroundColorProperty, "MutedColor");
            btnUndoSelectSubjectslog.HorizontalOptions = LayoutOptions.Center;
            btnUndoSelectSubjectslog.VerticalOptions = LayoutOptions.EndAndExpand;
            waitStack.Children.Add(btnUndoSelectSubjectslog);
            waitFrame.Content = waitStack;
            main.Children.Add(waitFrame);

            Content = main;
        }

        /// <summary>
        /// Builds one device card: the device's fields, and action buttons bound to the page's view
        /// model commands with the device as parameter.
        /// </summary>
        private sealed class DeviceItemTemplate {
            internal object[] parentValues;
            /// <summary>
            /// Must be set before any row is built, because LoadDataTemplate reads root.lstDevices.
            /// </summary>
            internal SettingsDevicesPage root;

            internal object LoadDataTemplate() {
                var grid = new Grid { Padding = new Thickness(20), ColumnSpacing = 10 };
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                var fields = new[] { ("Nome", "Name1"), ("Stato", "ConnectionStatus"), ("Mac", "MacFormatted"), ("Tipo", "DevicesId"),
                    ("Firmware", "FirmwareId"), ("Lotto prod.", "LotId"), ("Utente", "CurrentSubjectslog.FullName") };
                var row = 0;
                // Each field gets one row: a caption in column 0 and, in column 1, a value bound
                // to the path on the row's device item.
                foreach (var (caption, path) in fields) {
                    var captionLabel = new Label { Text = caption };
                    captionLabel.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");
                    var valueLabel = new Label();
                    valueLabel.SetBinding(Label.TextProperty, path);
                    valueLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                    grid.Children.Add(captionLabel, 0, row);
                    grid.Children.Add(valueLabel, 1, row++);
                }
                var buttons = new[] { ("Utente", "\uF007", "AssociateUserCommand", Color.FromHex("#9b59b6")), ("Connect", "\uE1CD", "ConnectCommand", Color.FromHex("#27ae60")),
                    ("Listen", "\uE1CD", "ListenCommand", Color.Orange), ("Firmware update", "\uF353", "FirmwareUpdateCommand", Color.FromHex("#2980b9")),
                    ("Data Reset", "\uF12D", "DataResetCommand", Color.Orange), ("Remove", "\uF2ED", "DeleteCommand", Color.Red) };
                var column = 0;
                // The buttons fill two columns from the row after the fields, and row advances
                // only after the right column. With seven fields, the six buttons span rows 7, 8
                // and 9.
                foreach (var (text, icon, command, color) in buttons) {
                    var button = new FAIconLabelButton { LabelText = text, FontAwsomeIcon = icon, IconColor = color, LabelTextColor = Color.Gray };
                    // "." passes the row's device item itself as the command parameter.
                    button.SetBinding(FAIconLabelButton.ButtonCommandParameterProperty, ".");
                    // The row's own context is the device, so the command is looked up on the
                    // list's BindingContext, the page view model.
                    button.SetBinding(FAIconLabelButton.ButtonCommandProperty, new Binding("BindingContext." + command, source: root.lstDevices));
                    grid.Children.Add(button, column, row);
                    row += column;
                    column = 1 - column;
                }
                var frame = new Frame { Padding = new Thickness(0), Margin = new Thickness(10), CornerRadius = 20, HasShadow = false, Content = grid };
                frame.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");
                return new ViewCell { View = frame };
            }
        }
    }
}
