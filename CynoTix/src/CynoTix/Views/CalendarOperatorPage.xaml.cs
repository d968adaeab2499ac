/*
 * Code-behind for an operator calendar page that shows scheduler entries as appointments on a
 * schedule control and forwards user actions to a CalendarOperatorViewModel held in
 * BindingContext. When the view model raises a "SchedulersLoaded" property change, the page
 * rebuilds the schedule's DataSource from the view model's CalendarSchedulers; a "NavigateBack"
 * change pops the page. Taps, long presses, date picks, visible-date changes and autocomplete
 * input are passed back to the view model, which owns the selected date, current date and editing
 * flow.
 */
using CynoTix.ViewModels;
using Syncfusion.SfAutoComplete.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfSchedule.XForms;
using Syncfusion.XForms.Themes;
using System.Collections.Generic;
using IxreLio.Models;
using System.Linq;
using Acr.UserDialogs;

namespace CynoTix.Views
{
    public partial class CalendarOperatorPage : ContentPage
	{
		readonly Color _executedColor = Color.FromHex("#3498db");
		readonly Color _scheduledColor = Color.FromHex("#f1c40f");
		readonly Color _requestedColor = Color.FromHex("#2ecc71");

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Dismisses any loading dialog still on screen before the view model starts its own
			// appearing work.
			UserDialogs.Instance.HideLoading();

			// The view model hook is skipped when no BindingContext has been set yet.
			if (BindingContext != null)
			{
				((CalendarOperatorViewModel)BindingContext).OnAppearing();
			}
		}

		protected override void OnDisappearing()
		{
			((CalendarOperatorViewModel)BindingContext).OnDisappearing();
		}

		/// <summary>
		/// Fills the schedule with fixed recurring appointments; each RRULE repeats its item every
		/// INTERVAL days from its start.
		/// </summary>
		private void LoadTestData()
		{
			var scheduleAppointmentCollection = new ScheduleAppointmentCollection();

			scheduleAppointmentCollection.Add(new ScheduleAppointment()
			{
				StartTime = new DateTime(2020, 4, 1, 10, 0, 0),
				EndTime = new DateTime(2020, 4, 1, 11, 0, 0),
				Subject = "Corpo Libero",
				RecurrenceRule = "FREQ=DAILY;INTERVAL=3",
				Color = Color.FromHex("#3498db")
			});

			scheduleAppointmentCollection.Add(new ScheduleAppointment()
			{
				StartTime = new DateTime(2020, 4, 2, 14, 0, 0),
				EndTime = new DateTime(2020, 4, 2, 16, 0, 0),
				Subject = "Functional & Cycling",
				RecurrenceRule = "FREQ=DAILY;INTERVAL=4",
				Color = Color.FromHex("#e74c3c")
			});

			scheduleAppointmentCollection.Add(new ScheduleAppointment()
			{
				StartTime = new DateTime(2020, 4, 3, 20, 0, 0),
				EndTime = new DateTime(2020, 4, 3, 21, 0, 0),
				Subject = "Hatha Yoga",
				RecurrenceRule = "FREQ=DAILY;INTERVAL=7",
				Color = Color.FromHex("#2ecc71")
			});

			scheduleAppointmentCollection.Add(new ScheduleAppointment()
			{
				StartTime = new DateTime(2020, 4, 4, 8, 0, 0),
				EndTime = new DateTime(2020, 4, 4, 9, 0, 0),
				Subject = "Step Tonic",
				RecurrenceRule = "FREQ=DAILY;INTERVAL=5",
				Color = Color.FromHex("#f1c40f")
			});

			scheduleAppointmentCollection.Add(new ScheduleAppointment()
			{
				StartTime = new DateTime(2020, 4, 4, 11, 0, 0),
				EndTime = new DateTime(2020, 4, 4, 13, 0, 0),
				Subject = "Step Tonic 2",
				RecurrenceRule = "FREQ=DAILY;INTERVAL=4",
				Color = Color.FromHex("#34495e")
			});

			schedule.DataSource = scheduleAppointmentCollection;
		}

		private void Theme_Clicked(object sender, EventArgs e)
		{
			// Flips the app between the DarkTheme and LightTheme resource dictionaries: a dark one
			// present is replaced by a light one, otherwise light is swapped for dark.
			var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
			var darkTheme = mergedDictionaries.OfType<DarkTheme>().FirstOrDefault();
			var lightTheme = mergedDictionaries.OfType<LightTheme>().FirstOrDefault();

			if (darkTheme != null)
			{
				mergedDictionaries.Remove(darkTheme);
				mergedDictionaries.Add(new LightTheme());
			}
			else
			{
				mergedDictionaries.Remove(lightTheme);
				mergedDictionaries.Add(new DarkTheme());
			}
		}

		private void CmdChooseCalendarDate_Clicked(object sender, EventArgs e)
		{
			// Focusing the date picker opens its dialog, so the button acts as the picker's
			// trigger.
			this.DtpCalendarDate.Focus();
		}

		private void DtpCalendarDate_DateSelected(object sender, DateChangedEventArgs e)
		{
			var currentDate = ((CalendarOperatorViewModel)BindingContext).CurrentDate;

			// Only the date parts are compared, so picking the day already held in CurrentDate
			// does not move the schedule; e.g. CurrentDate 10 May 09:00 and a pick of 10 May gives
			// equal dates and no navigation.
			if (e.NewDate.Date != currentDate.Date)
			{
				schedule.NavigateTo(e.NewDate);
			}
		}

		private void LoadCalendarSchedules(ScheduleAppointmentCollection scheduleAppointmentCollection)
		{
			var calendarSchedulers = ((CalendarOperatorViewModel)BindingContext).CalendarSchedulers;

			// With no schedulers the collection is left empty, so LoadSchedules then clears the
			// schedule.
			if (calendarSchedulers == null || calendarSchedulers.Count == 0)
			{
				return;
			}

			foreach (var calendarScheduler in calendarSchedulers)
			{
				// Called before DisplayStartDate and DisplayStopDate are read below, so the
				// appointment uses the values after this call.
				calendarScheduler.SetDisplayStartDateAndOperator(true);

				scheduleAppointmentCollection.Add(new ScheduleAppointment()
				{
					StartTime = calendarScheduler.DisplayStartDate,
					EndTime = calendarScheduler.DisplayStopDate,
					Subject = calendarScheduler.SubjectslogFullName + " " + calendarScheduler.ProductsName1,
					Color = string.IsNullOrEmpty(calendarScheduler.ProductsColor) ? Color.Accent : Color.FromHex(calendarScheduler.ProductsColor),
					BindingContext = calendarScheduler
				}); ;
			}
		}

		private void LoadSchedules()
		{
			// A new collection is assigned each time, so earlier appointments are replaced rather
			// than added to.
			var scheduleAppointmentCollection = new ScheduleAppointmentCollection();

			LoadCalendarSchedules(scheduleAppointmentCollection);

			schedule.DataSource = scheduleAppointmentCollection;
		}

		private void schedule_VisibleDatesChangedEvent(object sender, VisibleDatesChangedEventArgs e)
		{
			// The first visible date becomes the view model's CurrentDate, e.g. the first day
			// shown in a week view.
			var startDate = e.visibleDates[0];

			((CalendarOperatorViewModel)BindingContext).CurrentDate = startDate;
		}

		private void schedule_CellTapped(object sender, CellTappedEventArgs e)
		{
			Console.WriteLine("Tapped " + e.Datetime.ToString());
			((CalendarOperatorViewModel)BindingContext).SelectedDate = e.Datetime;
		}

		private void schedule_CellLongPressed(object sender, CellTappedEventArgs e)
		{
			Console.WriteLine("LongTapped " + e.Datetime.ToString());
			// A long press on an appointment edits its scheduler; one on an empty cell starts a
			// new schedule at the pressed time.
			if (e.Appointment != null)
			{
				var appointment = e.Appointment as ScheduleAppointment;
				var calendarScheduler = appointment.BindingContext as CalendarScheduler;

				((CalendarOperatorViewModel)BindingContext).EditSchedule(calendarScheduler);
			}
			else
			{
				((CalendarOperatorViewModel)BindingContext).NewSchedule(e.Datetime);
			}
		}

		private void AutoComplete_OnSelectionChanged(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
		{
			// The value is null when the event args are null or the selection is not a
			// SubjectslogAutocompleteItem; it is passed on either way.
			var selectedAutocompleteItem = e?.Value as SubjectslogAutocompleteItem;
			((CalendarOperatorViewModel)BindingContext).RefreshSubjectslogSchedules(selectedAutocompleteItem);
		}

		private void AutoComplete_OnValueChanged(object sender, Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
		{
			// The typed text may be null and is still sent to refresh the suggestion list.
			var text = e?.Value;
			((CalendarOperatorViewModel)BindingContext).RefreshAutoCompleteDataSourceItems(text);
		}

		private async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Property names not listed here are ignored.
			switch (e.PropertyName)
			{
				case "SchedulersLoaded":
					LoadSchedules();
					break;
				case "NavigateBack":
					await Navigation.PopAsync();
					break;
			}
		}
	}
}
