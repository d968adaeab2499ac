/*
 * A progress bar view whose Progress exists both as a plain property over a backing field and as
 * the bindable ProgressProperty. A change to the bindable value is copied into the plain property,
 * but setting Progress directly never updates ProgressProperty. BarColor and BarBackgroundColor
 * are set-only and discard what they receive.
 */
using System;
using Xamarin.Forms;

namespace CynoTix.ViewComponents
{
    public class CircleRoundedProgressBar : ContentView
    {
        #region Propiedades

        public Color BarColor
        {
            set
            {
            }
        }
        public Color BarBackgroundColor
        {
            set
            {
            }
        }

        private double _progress { get; set; } = 0;

        public double Progress
        {
            get { return _progress; }
            set
            {
                if (value != _progress)
                {
                    _progress = value;
                }
            }
        }

        public int Thickness { get; set; }

        #endregion

        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(CircleRoundedProgressBar), default(double), BindingMode.Default, null, ProgressPropertyChanged);

        /// <summary>
        /// The new value is turned to a string and back with Double.Parse, so it must format as a
        /// number under the current culture.
        /// </summary>
        private static void ProgressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CircleRoundedProgressBar)bindable).Progress = Double.Parse(newValue.ToString());
        }


        public CircleRoundedProgressBar()
        {
        }


    }
}
