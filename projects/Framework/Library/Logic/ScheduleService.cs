/*
 * Creates and saves scheduling records through an IDataModel: schedule templates with a start
 * weekday, length and color, shift instance templates placed by day offset from their template's
 * start day, shift types found by name or created, and default schedules for producing units.
 * Every record comes from model.CreateNew, is filled through dynamic members and is persisted with
 * model.Save, so member names are checked only at run time.
 */
using System;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using System.Windows.Media;

namespace Library.Logic
{
    public class ScheduleService
    {
        readonly IDataModel model;

        public ScheduleService(IDataModel model)
        {
            this.model = model;
        }

        public object CreateScheduleTemplate(
            string name,
            DayOfWeek startsOn = DayOfWeek.Monday,
            double durationInDays = 7,
            Color? color = null)
        {
            // With no color given, a fixed opaque ARGB color is used.
            if (color == null)
                color = Color.FromArgb(255, 243, 143, 0);

            dynamic t = model.CreateNew(RSEntityTypes.RSScheduleTemplate);
            t.Name = name;

            t.StartOnWeekday = GetRSWeekDayFromDayOfWeek(startsOn);
            t.Duration = durationInDays;
            t.Color = color.Value;

            model.Save(t);
            return t;
        }

        private object GetRSWeekDayFromDayOfWeek(DayOfWeek day)
        {
            // DayOfWeek values run from Sunday = 0, and the first weekday record whose DayIndex
            // matches is returned, or null if none does.
            return model.GetItems(RSEntityTypes.RSWeekDay, true).Cast<dynamic>().FirstOrDefault(x => x.DayIndex == (int)day);
        }

        /// <summary>
        /// Add shift template to schedule template. Creates a new shift type if the name is unknown.
        /// </summary>
        public object AddShiftTemplateToScheduleTemplate(
            object scheduleTemplate,
            DayOfWeek day,
            TimeSpan intervalStart,
            TimeSpan intervalEnd,
            string name = "")
        {
            dynamic newItem = model.CreateNew(RSEntityTypes.RSShiftInstanceTemplate);
            newItem.Schedule = scheduleTemplate;

            //The start on weekday for the schedule template may vary.
            dynamic start = ((dynamic)scheduleTemplate).StartOnWeekday.DayIndex;

            //No easy built in way to calculate the length to skip in order to get to the right day so using modulo...
            DateTime startTime = new DateTime(1000, 1, 1).Add(intervalStart);
            DateTime endTime = new DateTime(1000, 1, 1).Add(intervalEnd);
            // The offset counts days from the template's start weekday; C# % keeps the sign, so +7
            // and a second %7 keep it in 0..6, e.g. Monday (1) in a Wednesday (3) template gives
            // (-2 + 7) % 7 = 5 days.
            startTime = startTime.AddDays((((((int)day - start) % 7) + 7) % 7));
            endTime = endTime.AddDays((((((int)day - start) % 7) + 7) % 7));

            newItem.Weekday = GetRSWeekDayFromDayOfWeek(day);

            // For an overnight shift such as 22:00 to 06:00, the start moves back one day, so the
            // shift ends on the requested day.
            while (startTime > endTime)
            {
                startTime = startTime.AddDays(-1);
            }

            newItem.IntervalStart = startTime;
            newItem.IntervalEnd = endTime;

            newItem.ShiftType = GetShiftType(name);

            model.Save(newItem);
            return newItem;
        }

        private object GetShiftType(string name)
        {
            // A null or empty name leaves the shift without a shift type.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var match = model.GetItems(RSEntityTypes.RSShift, true).Cast<dynamic>()
                .FirstOrDefault(x => x.Name == name);
            if (match == null)
            {
                // A new shift type gets a fixed color and is saved right away.
                match = model.CreateNew(RSEntityTypes.RSShift);
                match.Name = name;
                match.Color = Color.FromArgb(255, 80, 143, 0);
                model.Save(match);
            }

            return match;
        }

        /// <summary>
        /// Sets the given schedule template as default for every producing unit that has none.
        /// </summary>
        public void SetDefaultFactorySchedule(object scheduleTemplate)
        {
            foreach (dynamic producingUnit in model.GetItems(RSEntityTypes.RSProducingUnit, true))
            {
                // Units that already have a default schedule are left unchanged, so repeated calls
                // do not overwrite earlier assignments.
                if (producingUnit.DefaultSchedule == null)
                {
                    producingUnit.DefaultSchedule = scheduleTemplate;
                    model.Save(producingUnit);
                    producingUnit.CreateDefaultSchedule(true);
                }
            }
        }
    }
}
