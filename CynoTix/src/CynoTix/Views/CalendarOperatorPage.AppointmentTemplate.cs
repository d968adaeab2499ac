/*
 * Builds the calendar page and gives its schedule an appointment template made in code, not XAML.
 * Each appointment is drawn as a card whose background comes from the bound object's Color. An
 * operator row shows a name and two icons. A product line sits below that row.
 */
using CynoTix.Models;
using CynoTix.Services;
using CynoTix.ViewComponents;
using CynoTix.ViewModels;
using Plugin.LocalNotification;
using Plugin.SimpleAudioPlayer;
using Syncfusion.SfSchedule.XForms;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarOperatorPage : ContentPage
    {
        public CalendarOperatorPage()
        {
            // InitializeComponent must run first, because it creates the XAML-named schedule
            // field; assigning the template before it would reference a null field.
            InitializeComponent();
            schedule.AppointmentTemplate = CreateAppointmentTemplate();
        }

        private DataTemplate CreateAppointmentTemplate()
        {
            // The factory runs once for each rendered appointment, so every card gets its own
            // control tree and bindings rather than sharing one.
            return new DataTemplate(() =>
            {
                var card = new StackLayout
                {
                    Spacing = 2,
                    Padding = new Thickness(5)
                };
                // Only this path reads a property straight off the bound object; every other path
                // below first goes through that object's BindingContext property.
                card.SetBinding(VisualElement.BackgroundColorProperty, "Color");

                var operatorRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                // When OperatorView is false, the whole row collapses, hiding the name and both
                // icons together.
                operatorRow.SetBinding(VisualElement.IsVisibleProperty, "BindingContext.OperatorView");

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "BindingContext.SubjectslogFullName");
                // A dynamic resource, unlike a one-time lookup, re-applies the colour whenever the
                // PrimaryTextColor resource is replaced at runtime.
                nameLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
                operatorRow.Children.Add(nameLabel);

                var certificateLabel = new Label
                {
                    StyleClass = new List<string> { "FontAwesome" },
                    VerticalOptions = LayoutOptions.Center,
                    Text = "\uF478"
                };
                certificateLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
                // The glyph only appears when CertificateValid is true, so a false value leaves
                // the name alone in the row.
                certificateLabel.SetBinding(VisualElement.IsVisibleProperty, "BindingContext.CertificateValid");
                operatorRow.Children.Add(certificateLabel);

                var lastLessonLabel = new Label
                {
                    StyleClass = new List<string> { "FontAwesome" },
                    VerticalOptions = LayoutOptions.Center,
                    Text = "\uF306"
                };
                lastLessonLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
                lastLessonLabel.SetBinding(VisualElement.IsVisibleProperty, "BindingContext.LastLesson");
                operatorRow.Children.Add(lastLessonLabel);

                card.Children.Add(operatorRow);

                var productLabel = new Label();
                // This label stays visible even when the operator row is hidden.
                productLabel.SetBinding(Label.TextProperty, "BindingContext.ProductsName1");
                productLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
                card.Children.Add(productLabel);

                return card;
            });
        }
    }
}
