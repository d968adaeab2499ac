// Stand-in for Syncfusion.SfSchedule.XForms (not served by NuGet here): a day schedule view that
// keeps its appointments and visible date (nothing is drawn). Taps and long presses need a person,
// so the host drives them with TapCell/LongPressCell (its "tap N" and "hold N" commands on a time
// cell or an appointment); NavigateTo and MoveToDate change the visible day and raise
// VisibleDatesChangedEvent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public class SfSchedule : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfSchedule), null);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSchedule), null);

        DateTime _visibleDate = DateTime.Now.Date;

        public event EventHandler<VisibleDatesChangedEventArgs> VisibleDatesChangedEvent;
        public event EventHandler<CellTappedEventArgs> CellTapped;
        public event EventHandler<CellTappedEventArgs> CellLongPressed;
        public event EventHandler<AppointmentLoadedEventArgs> OnAppointmentLoadedEvent;

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public double HeaderHeight { get; set; }
        public double ViewHeaderHeight { get; set; }
        public string Locale { get; set; }
        public ScheduleView ScheduleView { get; set; }
        public string ViewType { get; set; }
        public bool ShowCurrentTimeIndicator { get; set; }
        public Color NonWorkingDaysTextColor { get; set; }
        public double MinimumHeight { get; set; }
        public DataTemplate AppointmentTemplate { get; set; }
        public DayViewSettings DayViewSettings { get; set; }
        public DateTime MinDisplayDate { get; set; } = DateTime.MinValue;

        public DateTime MoveToDate
        {
            get { return _visibleDate; }
            set { NavigateTo(value); }
        }

        public void NavigateTo(DateTime date)
        {
            var day = date.Date < MinDisplayDate.Date ? MinDisplayDate.Date : date.Date;
            if (day == _visibleDate)
                return;
            _visibleDate = day;
            VisibleDatesChangedEvent?.Invoke(this, new VisibleDatesChangedEventArgs(new List<DateTime> { day }));
        }

        // Host hook: a tap on the cell at dateTime (on the given appointment, else the one there, if any).
        public void TapCell(DateTime dateTime, ScheduleAppointment appointment = null)
        {
            CellTapped?.Invoke(this, new CellTappedEventArgs(dateTime, appointment ?? AppointmentAt(dateTime)));
        }

        // Host hook: a long press on the cell at dateTime (on the given appointment, else the one there, if any).
        public void LongPressCell(DateTime dateTime, ScheduleAppointment appointment = null)
        {
            CellLongPressed?.Invoke(this, new CellTappedEventArgs(dateTime, appointment ?? AppointmentAt(dateTime)));
        }

        ScheduleAppointment AppointmentAt(DateTime dateTime)
        {
            if (DataSource == null)
                return null;
            foreach (var item in DataSource)
                if (item is ScheduleAppointment a && a.StartTime <= dateTime && dateTime < a.EndTime)
                    return a;
            return null;
        }
    }

    public enum ScheduleView
    {
        DayView
    }

    public class ScheduleAppointment
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Subject { get; set; }
        public Color Color { get; set; }
        public string RecurrenceRule { get; set; }
        public object BindingContext { get; set; }
    }

    public class ScheduleAppointmentCollection : ObservableCollection<ScheduleAppointment>
    {
    }

    public class DayViewSettings
    {
        public double StartHour { get; set; }
        public double EndHour { get; set; }
        public double WorkStartHour { get; set; }
        public double WorkEndHour { get; set; }
        public DayLabelSettings DayLabelSettings { get; set; }
    }

    public class DayLabelSettings
    {
        public string TimeFormat { get; set; }
    }

    public class CellTappedEventArgs : EventArgs
    {
        public CellTappedEventArgs(DateTime datetime, object appointment)
        {
            Datetime = datetime;
            Appointment = appointment;
        }

        public DateTime Datetime { get; }
        public object Appointment { get; }
    }

    public class VisibleDatesChangedEventArgs : EventArgs
    {
        public VisibleDatesChangedEventArgs(List<DateTime> visibleDates)
        {
            this.visibleDates = visibleDates;
        }

        public List<DateTime> visibleDates { get; }
    }

    public class AppointmentLoadedEventArgs : EventArgs
    {
        public object appointment { get; set; }
        public View view { get; set; }
    }
}
