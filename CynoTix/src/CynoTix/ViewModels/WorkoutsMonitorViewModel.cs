/*
 * Shows the time since the page last appeared as an "H:MM" Timer and a ":SS" Seconds string. Both
 * getters recompute from _workoutStartTime on each read, and reading Seconds also sets Progress to
 * the fraction of one hour. A one-second timer started on first appearance raises their change
 * notifications. Each OnAppearing resets the start time.
 */
using System;
using BelriTro.ViewModels;
using CynoTix.Services.Bluetooth;
using SQLite;
using Xamarin.Forms;
using BelriTro.Models;
using System.Threading;

namespace CynoTix.ViewModels
{
    class WorkoutsMonitorViewModel : BaseViewModel
    {
        public byte WorkoutId { get; set; }

        private DateTime _workoutStartTime;
        private bool _timerStarted;
        private double _progress;
        public double Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public string Timer
        {
            get
            {
                // Duration keeps the span positive. For example, 3725 seconds gives Hours 1 and
                // Minutes 2, so "1:02"; Hours stops at 23, so a day or more wraps.
                TimeSpan elapsedTime = (DateTime.Now - _workoutStartTime).Duration();

                return
                    (elapsedTime.Hours >0 ? elapsedTime.Hours.ToString() : "0")
                  + ":" + (elapsedTime.Minutes < 10 ? "0" : "") + elapsedTime.Minutes;
            }            
        }

        public string Seconds
        {
            get
            {
                TimeSpan elapsedTime = (DateTime.Now - _workoutStartTime).Duration();
                // Progress reaches 1 at one hour and keeps growing beyond it; for example, 1800
                // seconds gives 0.5.
                Progress = elapsedTime.TotalSeconds/3600;

                return
                    ":"
                  + (elapsedTime.Seconds < 10 ? "0" : "") + elapsedTime.Seconds;
            }
        }


        public override void OnAppearing()
        {
            _workoutStartTime = DateTime.Now;

            // This timer never stops itself. Only the first OnAppearing starts it.
            if (!_timerStarted)
            {
                _timerStarted = true;
                Device.StartTimer(TimeSpan.FromSeconds(1), OnTimerTick);
            }
        }


        private bool OnTimerTick()
        {
            OnPropertyChanged(nameof(Seconds));
            OnPropertyChanged(nameof(Timer));
            return true;
        }


        public WorkoutsMonitorViewModel()
        { }
    }
}
