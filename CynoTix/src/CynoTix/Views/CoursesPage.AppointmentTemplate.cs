/*
 * Builds, in code, the view tree used for one appointment: a vertical stack with a background
 * colour, two text lines, then a horizontal row showing a count in parentheses followed by an
 * operator name. CoursesPage calls LoadAppointmentTemplate, which hands the work to the nested
 * loader. The result is returned untyped as the root StackLayout.
 */
using Xamarin.Forms;

#nullable disable
namespace CynoTix.Views
{
  public partial class CoursesPage : ContentPage
  {
    /// <summary>
    /// A new loader and a new view tree are created on every call, so no view instance is shared
    /// between calls.
    /// </summary>
    private object LoadAppointmentTemplate() => new AppointmentTemplateLoader().LoadDataTemplate();

    private sealed partial class AppointmentTemplateLoader
    {
      internal object LoadDataTemplate()
      {
        StackLayout container = new StackLayout();
        // Only this binding reads a property ("Color") directly from the binding context. Every
        // label path below starts with "BindingContext.", so it is resolved through a
        // BindingContext property of that same source object.
        container.SetBinding(VisualElement.BackgroundColorProperty, "Color");
        container.Spacing = 2.0;
        container.Padding = new Thickness(5.0);

        Label productsLabel = new Label();
        productsLabel.SetBinding(Label.TextProperty, "BindingContext.ProductsName1");
        // A dynamic resource, unlike a fixed colour, keeps the text colour in step if the
        // "PrimaryTextColor" resource value is replaced later.
        productsLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
        productsLabel.FontSize = 10.0;
        container.Children.Add(productsLabel);

        Label operatorFullNameLabel = new Label();
        operatorFullNameLabel.SetBinding(Label.TextProperty, "BindingContext.DisplayOperatorFullName");
        operatorFullNameLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
        operatorFullNameLabel.FontSize = 10.0;
        container.Children.Add(operatorFullNameLabel);

        // Zero spacing keeps the parentheses flush against the count.
        StackLayout detailsRow = new StackLayout()
        {
          Orientation = StackOrientation.Horizontal,
          Spacing = 0.0
        };

        Label openParenthesisLabel = new Label();
        openParenthesisLabel.VerticalOptions = LayoutOptions.Center;
        openParenthesisLabel.FontSize = 10.0;
        openParenthesisLabel.Text = "(";
        openParenthesisLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
        detailsRow.Children.Add(openParenthesisLabel);

        // For example, a count of 3 renders as "(3)", with no gaps.
        Label participantCountLabel = new Label();
        participantCountLabel.VerticalOptions = LayoutOptions.Center;
        participantCountLabel.FontSize = 10.0;
        participantCountLabel.SetBinding(Label.TextProperty, "BindingContext.AvailableParticipantCount");
        participantCountLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
        detailsRow.Children.Add(participantCountLabel);

        Label closeParenthesisLabel = new Label();
        closeParenthesisLabel.VerticalOptions = LayoutOptions.Center;
        closeParenthesisLabel.FontSize = 10.0;
        closeParenthesisLabel.Text = ")";
        closeParenthesisLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
        detailsRow.Children.Add(closeParenthesisLabel);

        Label operatorNameLabel = new Label();
        operatorNameLabel.VerticalOptions = LayoutOptions.Center;
        operatorNameLabel.FontSize = 10.0;
        operatorNameLabel.SetBinding(Label.TextProperty, "BindingContext.DisplayOperatorName");
        operatorNameLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
        // The 5-unit left margin separates the name from ")". StartAndExpand lets this label take
        // the row's remaining width.
        operatorNameLabel.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);
        operatorNameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
        detailsRow.Children.Add(operatorNameLabel);

        container.Children.Add(detailsRow);
        return container;
      }
    }
  }
}
