/*
 * Wraps one lesson record. Each time one is assigned, it refreshes the schedule list and the count
 * of schedules that have no execution, requested or scheduled date, and exposes both for binding.
 */
using System.Collections.Generic;
using BelriTro.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelriTro.Models;
using CynoTix.assets.resources;
using IxreLio.Models;

namespace CynoTix.ViewModels
{
    class LessonViewModel : BaseViewModel
    {
        #region Properties

        private Lessonslog _lessonslog;
        /// <summary>
        /// ParseLessonslog runs after SetProperty on every assignment, so the count is recomputed
        /// even when the same lesson is assigned again.
        /// </summary>
        public Lessonslog Lessonslog { get { return _lessonslog; } set { SetProperty(ref _lessonslog, value); ParseLessonslog(); } }

        private int _remainingLessonsCount;
        public int RemainingLessonsCount { get { return _remainingLessonsCount; } set { SetProperty(ref _remainingLessonsCount, value); } }

        private List<LessonslogSchedule> _lessonslogSchedules;
        public List<LessonslogSchedule> LessonslogSchedules { get { return _lessonslogSchedules; } set { SetProperty(ref _lessonslogSchedules, value); } }

        #endregion Properties

        /// <summary>
        /// A schedule counts as remaining only when all three dates are empty. With 5 schedules, of
        /// which 2 are executed and 1 is only requested, the count is 2. A null lesson gives a null
        /// list and a count of 0.
        /// </summary>
        private void ParseLessonslog()
        {
            int count = 0;
            LessonslogSchedules = _lessonslog == null ? null : _lessonslog.Schedules;

            // A lesson whose Schedules is null counts no schedules.
            if (_lessonslogSchedules != null) foreach (LessonslogSchedule l in _lessonslogSchedules)
                if (!l.ExecutionDate.HasValue && !l .RequestedDate.HasValue && !l.ScheduledDate.HasValue)
                    count += 1;
            RemainingLessonsCount = count;
        }

        public LessonViewModel()
        {
        }
    }
}
