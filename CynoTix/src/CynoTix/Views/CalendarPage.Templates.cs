/*
 * Builds the card shown for each lesson appointment in the calendar. CreateLessonTemplate returns
 * a DataTemplate whose factory assembles a subject line and a row of coloured dot markers, with
 * their visibility bound to flags on the appointment. FindConverter supplies the negating
 * converter that lets paired labels show opposite states. AppointmentTemplateLoader runs the
 * template factory to produce each card's content.
 */
using CynoTix.ViewModels;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.BindableProperty;

namespace CynoTix.Views
{
    public partial class CalendarPage : ContentPage
    {
        internal DataTemplate CreateLessonTemplate()
        {
            return new DataTemplate(() =>
            {
                // The converter is looked up each time the factory runs, so every card resolves it
                // from the current resources. A null result means those bindings apply no
                // conversion.
                var negateBool = FindConverter("NegateBoolConverter");

                var layout = new StackLayout
                {
                    Spacing = 2,
                    Padding = new Thickness(5)
                };
                // Dynamic resources make the card colours follow later changes to the resource
                // dictionaries instead of fixing them when the card is created.
                layout.SetDynamicResource(VisualElement.BackgroundColorProperty, "InfoColor");

                var payedSubject = new Label();
                payedSubject.SetBinding(Label.TextProperty, "Subject");
                payedSubject.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
                // Subject is read from the bound object itself, while the flag is read through
                // that object's own BindingContext property.
                payedSubject.SetBinding(VisualElement.IsVisibleProperty, "BindingContext.IsPayed");
                layout.Children.Add(payedSubject);

                // Paired with the label above: same text, but a warning colour and visibility from
                // the negated IsPayed flag, so the two labels show opposite states.
                var unpayedSubject = new Label();
                unpayedSubject.SetBinding(Label.TextProperty, "Subject");
                unpayedSubject.SetDynamicResource(Label.TextColorProperty, "WarningColor");
                unpayedSubject.SetBinding(VisualElement.IsVisibleProperty, "BindingContext.IsPayed", converter: negateBool);
                layout.Children.Add(unpayedSubject);

                // EndAndExpand pushes the marker row to the bottom of the card.
                var markers = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };

                var certificateValid = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = "⬤"
                };
                certificateValid.SetDynamicResource(Label.TextColorProperty, "SuccessColor");
                certificateValid.SetBinding(VisualElement.IsVisibleProperty, "BindingContext.CertificateValid");
                markers.Children.Add(certificateValid);

                var certificateInvalid = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = "⬤"
                };
                certificateInvalid.SetDynamicResource(Label.TextColorProperty, "DangerColor");
                certificateInvalid.SetBinding(VisualElement.IsVisibleProperty, "BindingContext.CertificateValid", converter: negateBool);
                markers.Children.Add(certificateInvalid);

                // EndAndExpand places this dot at the right end of the row, apart from the
                // certificate dots.
                var lastLesson = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Text = "⬤"
                };
                lastLesson.SetDynamicResource(Label.TextColorProperty, "WarningColor");
                lastLesson.SetBinding(VisualElement.IsVisibleProperty, "BindingContext.LastLesson");
                markers.Children.Add(lastLesson);

                layout.Children.Add(markers);
                return layout;
            });
        }

        IValueConverter FindConverter(string key)
        {
            // Page resources are checked first. If the key exists there but holds something other
            // than a converter, the as-cast gives null and application resources are not
            // consulted.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }

        /// <summary>
        /// Appointment template loader of InitializeComponent: each card is built by
        /// CreateLessonTemplate.
        /// </summary>
        private sealed class AppointmentTemplateLoader
        {
            internal object[] parentValues;
            internal CalendarPage root;

            /// <summary>
            /// Builds a new template on each call and runs its factory once, so every appointment
            /// gets its own view tree.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateLessonTemplate().CreateContent();
        }
    }
}
