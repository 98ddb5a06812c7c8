/*
 * Builds an in-memory set of scheduling data with random values and exposes it through
 * ISchedulingViewModelData. The constructor first creates ten shifts with random colours, then
 * four named schedules whose instances draw on those shifts, so the shift list must be filled
 * before GenerateSchedule runs. It then builds a section tree: a root with five subsections, each
 * holding four stage sections. Every section given measurement points also gets a series of
 * standalone shift instances on the days around now. Nothing is persisted: SaveAll reports false,
 * and Delete only removes from the in-memory list.
 */
using Telerik.Windows.Controls.ScheduleView;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class SchedulingViewModelTestData : ISchedulingViewModelData
    {
        private Section _currentSection;

        private ObservableCollection<Measurement> _measurements = new ObservableCollection<Measurement>();
        private ObservableCollection<Shift> _shifts = new ObservableCollection<Shift>();
        private ObservableCollection<ShiftInstance> _shiftInstances = new ObservableCollection<ShiftInstance>();
        private ObservableCollection<Schedule> _schedules = new ObservableCollection<Schedule>();
        private ObservableCollection<Schedule> _scheduleInstances = new ObservableCollection<Schedule>();
        private Section _sections = new Section();


        public SchedulingViewModelTestData()
        {
            // TestData for shifts
            _shifts = new ObservableCollection<Shift>((from n in Enumerable.Range(1, 10) 
                                                        select new Shift {Name = "Shift " + n}).ToList<Shift>());
            var rnd = new Random();
            foreach (var shift in _shifts)
            {
                var white = (byte)rnd.Next(255);
                // Red is random from 0 to 254, green is its complement and blue is fixed at 128,
                // so a draw of 100 gives (100, 155, 128).
                shift.BaseCategory.CategoryBrush = new SolidColorBrush(Color.FromArgb(255, white, (byte)(255 - white), 128));
            }

            // getting schedules TestData
            _schedules.Add(GenerateSchedule("Standardschema", 
                   Color.FromArgb(255, 80, (byte)(70 + 33 * rnd.Next(1, 3)), (byte)rnd.Next(200, 255))));
            // As for the first schedule, red is 80, green is 70 + 33 × 1 or 2 (103 or 136) because
            // Next(1, 3) excludes 3, and blue runs from 200 to 254.
            _schedules.Add(GenerateSchedule("Högsäsong",
                   Color.FromArgb(255, 80, (byte)(70 + 33 * rnd.Next(1, 3)), (byte)rnd.Next(200, 255))));
            _schedules.Add(GenerateSchedule("Lågsäsong",
                   Color.FromArgb(255, 80, (byte)(70 + 33 * rnd.Next(1, 3)), (byte)rnd.Next(200, 255))));
            _schedules.Add(GenerateSchedule("Högsäsong deluxe",
                   Color.FromArgb(255, 80, (byte)(70 + 33 * rnd.Next(1, 3)), (byte)rnd.Next(200, 255))));

            _sections = new Section();
            _sections.Name = "Contoso";
            _sections.Parent = null;
            // The Measurements setter discards its value, so the root section gets this
            // three-point list while the Measurements property keeps returning the empty field
            // collection.
            _sections.Measurements = Measurements = new ObservableCollection<Measurement>((from n in Enumerable.Range(1, 3)
                                           select new Measurement {  Name = "ContosoMP " + n}).ToList<Measurement>());
            GenerateShiftInstances(_sections);

            // Each call adds four stage sections with three measurement points apiece, so the tree
            // ends with 3 + 5 × 4 × 3 = 63 points.
            _sections.SubSections.Add(GenerateSection("Möbler", 3, ref _sections));
            _sections.SubSections.Add(GenerateSection("Vitvaror", 3, ref _sections));
            _sections.SubSections.Add(GenerateSection("Badrum", 3, ref _sections));
            _sections.SubSections.Add(GenerateSection("Sovrum", 3, ref _sections));
            _sections.SubSections.Add(GenerateSection("Kök", 3, ref _sections));

            _currentSection = _sections;
        
        }

        public ObservableCollection<Measurement> Measurements
        {
            get { return _measurements; }
            set { }
        }

        public ObservableCollection<Shift> Shifts
        {
            get { return _shifts; }
            set { _shifts = value; }
        }

        public ObservableCollection<ShiftInstance> ShiftInstances
        {
            get { return _shiftInstances; }
            set { _shiftInstances = value; }
        }

        public ObservableCollection<Schedule> Schedules
        {
            get { return _schedules; }
            set { _schedules = value; }
        }

        public ObservableCollection<Schedule> ScheduleInstances
        {
            get { return _scheduleInstances; }
            set { _scheduleInstances = value; }
        }

        public Section RootSection
        {
            get { return _sections; }
            set { _sections = value; }
        }

        //
        // Private measthods
        //

        private Section GenerateSection(string name, int measurePoints, ref Section parent)
        {
            // Only the four stage children get measurement points and shift instances, never the
            // section itself; a count of zero or less skips both.
            var section = new Section();
            section.Name = name;
            section.Parent = parent;
            section.SubSections.Add(new Section { Name = name + " Förarbete", Parent = section });
            section.SubSections.Add(new Section { Name = name + " Produktion", Parent = section });
            section.SubSections.Add(new Section { Name = name + " Packning", Parent = section });
            section.SubSections.Add(new Section { Name = name + " Efterarbete", Parent = section });

            if (measurePoints > 0)
                foreach (var sec in section.SubSections)
                {
                    sec.Measurements = new ObservableCollection<Measurement>((from n in Enumerable.Range(1, measurePoints)
                                                   select new Measurement { Name = sec.Name + " MP" + n }).ToList<Measurement>());

                    GenerateShiftInstances(sec);
                }
            return section;
        }


        private Schedule GenerateSchedule(string name, Color color)
        {
            // Lays shifts end to end, counted in quarter-hours, until the running offset min
            // reaches a random total n of 96 to 671, one day up to just under seven; with no
            // shifts defined the schedule stays empty.
            var rnd = new Random((int)DateTime.Now.Ticks);
            long n = rnd.Next(96, 672); // slumpa antal skift

            // Next(maxLength, minLength) is called as Next(12, 24), so each shift lasts 12 to 23
            // quarter-hours, from 3:00 to 5:45.
            var minLength = 24;
            var maxLength = 12;

            var schedule = new Schedule();
            schedule.Name = name;
            schedule.Color = color;
            if (_shifts.Count > 0)
            {
                for (long min = 0L; min < n; )
                {
                    var len = rnd.Next(maxLength, minLength);
                    var shiftInst = new ShiftInstance();
                    shiftInst.ShiftBase = _shifts[rnd.Next(0, _shifts.Count() - 1)];
                    shiftInst.Body = "Schedule shift";
                    // Quarter-hours become hours and minutes; min = 100 gives 1500 minutes, a
                    // 25-hour span whose Days is 1 and Hours is 1.
                    shiftInst.ScheduleOffsetMinutes = new TimeSpan((int)(min * 15 / 60), (int)(min * 15 % 60), 0);
                    shiftInst.ShiftLength = new TimeSpan(len * 15 / 60, len * 15 % 60, 0);
                    // Start places the offset on a fixed base month at day Days + 1, so the
                    // 25-hour offset becomes the 2nd at 01:00.
                    shiftInst.Start = new DateTime(1000, 1, shiftInst.ScheduleOffsetMinutes.Days + 1,
                        shiftInst.ScheduleOffsetMinutes.Hours, shiftInst.ScheduleOffsetMinutes.Minutes, 0);
                    shiftInst.End = shiftInst.Start.Add(shiftInst.ShiftLength);
                    // Advancing by len makes the next shift start where this one ends, so
                    // instances within a schedule never overlap.
                    min += len;
                    shiftInst.Schedule = schedule;
                    schedule.Shifts.Add(shiftInst);
                }
            }
            return schedule;
        }

        private void GenerateShiftInstances(Section section)
        {
            // For each measurement point of the section, walks the days from ten days before now
            // to ten days after and creates one standalone instance per step. Each instance is
            // tied to that point as its resource and categorised by a randomly picked shift.
            var now = DateTime.Now;
            var startDate = now.AddDays(-10);
            var endDate = now.AddDays(10);
            var rnd = new Random();

            foreach (var measure in section.Measurements)
            {
                now.AddDays(rnd.Next(6) - 3);

                for (var date = startDate; DateTime.Compare(date, endDate) < 0; date = date.Add(TimeSpan.FromDays(1)))
                {
                    // A start on a weekend moves forward to Monday: Sunday adds one day and
                    // Saturday adds two.
                    switch (date.DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            {
                                date = date.AddDays(1);
                                break;
                            }
                        case DayOfWeek.Saturday:
                            {
                                date = date.AddDays(2);
                                break;
                            }
                    }

                    // Duration is 0 to 4 whole days. An end on Sunday goes back one day and an end
                    // on Monday after a weekend goes back two days, to Saturday.
                    var ts = TimeSpan.FromDays(rnd.Next(5));
                    var endTime = date.Add(ts);
                    switch (endTime.DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            {
                                endTime = endTime.AddDays(-1);
                                break;
                            }
                        case DayOfWeek.Monday:
                            {
                                if (ts.Days > 0)
                                    endTime = endTime.AddDays(-2);
                                break;
                            }
                    }

                    // With an empty shift list this index fails, so shifts must exist before
                    // sections are generated.
                    var shiftBase = _shifts[rnd.Next(_shifts.Count)];
                    var shiftInstance = new ShiftInstance 
                    {
                        Start = date,
                        End = endTime,
                        Subject = shiftBase.Name,
                        Body = "Standalone Shift",
                        Schedule = null
                    };

                    shiftInstance.Resources.Add(measure);
                    shiftInstance.Category = shiftBase.BaseCategory;

                    _shiftInstances.Add(shiftInstance);
                    // Together with the loop's own one-day step, this moves past the instance, so
                    // a Thursday start with four days' duration resumes on Tuesday.
                    date = date.Add(ts);
                }
            }
        }


        //
        // Public methods
        //

        public bool SaveAll()
        {
            // Returns false without storing anything; the data lives only in memory.
            return false;
        }

        public void Delete(ShiftInstance shift)
        {
            // Removing an instance that is not in the list leaves the list unchanged, since
            // ObservableCollection.Remove then just returns false.
            _shiftInstances.Remove(shift);
        }
    }
}
