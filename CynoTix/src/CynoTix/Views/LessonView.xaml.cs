using System.ComponentModel;
using IxreLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    /// <summary>
    /// Represents a view component for displaying lesson details and schedules in an advanced monitoring application.
    /// </summary>
    /// <remarks>LessonView is a specialized Frame that integrates lesson data with a view model and
    /// provides a tabular display of lesson schedules, including their statuses and assigned operators. The component
    /// supports dynamic updates in response to property changes, such as navigation events or changes in the list of
    /// lesson schedules. The visual layout is defined in XAML and binds to the associated LessonViewModel for data
    /// management and updates.</remarks>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonView : Xamarin.Forms.Frame
    {
        /// <summary>
        /// Initializes a new instance of the LessonView class with the specified lesson log and prepares the view for
        /// display.
        /// </summary>
        /// <param name="lessonslog">The lesson log containing information about a lesson, including its schedules and related details.</param>
        public LessonView(Lessonslog lessonslog)
        {
            // InitializeComponent creates the LessonViewModel declared in XAML and attaches
            // OnPropertyChanged, so the cast below only works after this call and the view model's
            // notifications can already reach this view when Lessonslog is assigned.
            InitializeComponent();
            ((CynoTix.ViewModels.LessonViewModel)this.BindingContext).Lessonslog = lessonslog;
        }

        /// <summary>
        /// Creates the header row for the lesson schedules grid, displaying labels for date and time, operator, and
        /// status.
        /// </summary>
        /// <remarks>This method initializes the first row of the grid with column labels. It should be
        /// called before adding any lesson schedule data to ensure proper alignment and readability of the grid
        /// contents.</remarks>
        private void CreateGridHeader()
        {
            var lblDateTime = new Label
            {
                Text = "Data / ora"
            };
            // The header labels use the lessons service colour as a dynamic resource so they match
            // the separator line and the remaining-lessons caption in XAML.
            lblDateTime.SetDynamicResource(Label.TextColorProperty, "ServiceColor_lessons");
            grdLessonSchedulesContainer.Children.Add(lblDateTime, 0, 0);

            var lblOperator = new Label
            {
                Text = "Operatore"
            };
            lblOperator.SetDynamicResource(Label.TextColorProperty, "ServiceColor_lessons");
            grdLessonSchedulesContainer.Children.Add(lblOperator, 1, 0);

            var lblStatus = new Label
            {
                Text = "Stato"
            };
            lblStatus.SetDynamicResource(Label.TextColorProperty, "ServiceColor_lessons");
            grdLessonSchedulesContainer.Children.Add(lblStatus, 2, 0);
        }

        /// <summary>
        /// Adds a row to the grid displaying details of a single lesson schedule, including its status, date and time,
        /// and operator name.
        /// </summary>
        /// <remarks>The status label and background color in the grid reflect the most relevant stage of
        /// the lesson schedule: execution takes precedence over scheduling, which in turn takes precedence over
        /// request. If the schedule does not contain any valid date, the row is not added.</remarks>
        /// <param name="lessonslogSchedule">The lesson slot schedule containing details about execution, scheduling, or request status, including dates and
        /// operator information.</param>
        /// <param name="row">The zero-based index of the grid row in which to add the schedule information.</param>
        /// <returns>true if the row was added; otherwise, false.</returns>
        private bool CreateGridRow(LessonslogSchedule lessonslogSchedule, int row)
        {
            string statusText;
            string statusColor;
            System.DateTime? dateTime;
            string operatorName;

            // Determina lo stato e la data in base al più "avanzato"
            if (lessonslogSchedule.ExecutionDate.HasValue)
            {
                statusText = "Eseguita";
                // These are resource keys, not colours; SetDynamicResource resolves them at
                // runtime, so the badge follows theme changes and stays uncoloured if a key is not
                // defined.
                statusColor = "InfoColor";
                dateTime = lessonslogSchedule.ExecutionDate;

                operatorName = GetOperatorName(lessonslogSchedule.ExecutionOperatorsName1, lessonslogSchedule.ExecutionOperatorsName2);
            }
            else if (lessonslogSchedule.ScheduledDate.HasValue)
            {
                statusText = "Confermata";
                statusColor = "SuccessColor";
                dateTime = lessonslogSchedule.ScheduledDate;

                operatorName = GetOperatorName(lessonslogSchedule.ScheduledOperatorsName1, lessonslogSchedule.ScheduledOperatorsName2);
            }
            else if (lessonslogSchedule.RequestedDate.HasValue)
            {
                statusText = "Richiesta";
                statusColor = "WarningColor";
                dateTime = lessonslogSchedule.RequestedDate;

                operatorName = GetOperatorName(lessonslogSchedule.RequestedOperatorsName1, lessonslogSchedule.RequestedOperatorsName2);
            }
            else
            {
                // Nessun dato valido, salta questa riga
                return false;
            }

            // Colonna 0: Data/Ora
            var lblDateTime = new Label
            {
                Text = dateTime.Value.ToString("dd/MM/yyyy HH:mm"),
                VerticalOptions = LayoutOptions.Center,
            };
            grdLessonSchedulesContainer.Children.Add(lblDateTime, 0, row);

            // Colonna 1: Operatore
            var lblOperator = new Label
            {
                Text = operatorName,
                VerticalOptions = LayoutOptions.Center,
            };
            grdLessonSchedulesContainer.Children.Add(lblOperator, 1, row);

            // Colonna 2: Stato con Frame
            var frameStatus = new Frame
            {
                Padding = new Thickness(4, 2),
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 8
            };

            // Applica il colore dinamico allo sfondo
            frameStatus.SetDynamicResource(Frame.BackgroundColorProperty, statusColor);

            var lblStatus = new Label
            {
                Text = statusText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 8
            };
            // The badge text uses the primary text colour, overriding the secondary colour the
            // frame-level Label style would otherwise apply.
            lblStatus.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

            frameStatus.Content = lblStatus;
            grdLessonSchedulesContainer.Children.Add(frameStatus, 2, row);

            return true;
        }

        /// <summary>
        /// Returns the name of the operator by combining the specified text parts, or "N.D." if all parts are null.
        /// </summary>
        /// <param name="executionOperatorsName1">The first text segment representing the operator's name, or null if unused.</param>
        /// <param name="executionOperatorsName2">The second text segment representing the operator's name, or null if unused.</param>
        /// <returns>The trimmed concatenation of the provided text segments, or "N.D." if both are null.</returns>
        private string GetOperatorName(string executionOperatorsName1, string executionOperatorsName2)
        {
            // Either part may be null on its own; string interpolation turns null into an empty
            // string and Trim removes the leftover space. Example: null and "Rossi" give "Rossi".
            // Two empty strings give an empty name, not "N.D.".
            if (executionOperatorsName1 == null && executionOperatorsName2 == null)
            {
                return "N.D.";
            }

            return $"{executionOperatorsName1} {executionOperatorsName2}".Trim();
        }

        /// <summary>
        /// Parses the lesson slot schedules and updates the grid header and data rows accordingly.
        /// </summary>
        /// <remarks>This method clears any existing rows in the grid and regenerates the header and data
        /// rows based on the current lesson slot schedules. It should be called after any change that affects the lesson
        /// schedules to ensure the grid reflects up-to-date information.</remarks>
        private void ParseLessonslogSchedules()
        {
            // Both the children and the row definitions are cleared so that a repeated change of
            // LessonslogSchedules rebuilds the table from scratch instead of stacking new rows
            // under the old ones.
            grdLessonSchedulesContainer.Children.Clear();
            grdLessonSchedulesContainer.RowDefinitions.Clear();

            // Header
            CreateGridHeader();

            int row = 1;
            // Rows start at 1 because row 0 holds the header; row is only advanced when a schedule
            // produced a row, so skipped schedules leave no gaps. Example: three schedules with
            // the second lacking every date fill rows 1 and 2.
            foreach (var lessonslogSchedule in ((CynoTix.ViewModels.LessonViewModel)this.BindingContext).LessonslogSchedules)
            {
                if (CreateGridRow(lessonslogSchedule, row))
                {
                    // A row definition is added only for data rows, while the header sits in row 0
                    // without an explicit definition. The grid still places it, since Children.Add
                    // creates implicit rows as needed.
                    grdLessonSchedulesContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    row++;
                }
            }
        }

        /// <summary>
        /// Handles property change notifications from the view model and updates the view accordingly.
        /// </summary>
        /// <remarks>Subscribed to the view model's property change notifications so that the UI
        /// reflects the latest data.</remarks>
        /// <param name="sender">The source of the property change event, typically the view model instance.</param>
        /// <param name="e">An object containing information about the property that changed and any additional event data.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only two property names are handled; any other notification from the view model
            // leaves the view unchanged. PropertyName is dereferenced directly, so a notification
            // with a null name would throw here.
            if (e.PropertyName.Equals("NavigateBack"))
                this.Navigation.PopAsync();
            else if (e.PropertyName.Equals("LessonslogSchedules"))
            {
                ParseLessonslogSchedules();
            }
        }
    }
}
