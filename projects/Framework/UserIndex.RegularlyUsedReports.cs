using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework;

namespace ALNEVIO.RSProduction.Framework
{
    public partial class UserIndex
    {
        public int RegularlyUsedReports()
        {
            try
            {
                //look for reports used in each of 4 weeks that had shift activity

                List<object> weekly = new List<object>();

                var savedCriterias = environment.Model.GetItems(new Guid("1ce65234-4693-4ae4-8c82-40c4349eee0d"), true);

                //come from client environment
                var instances = environment.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSShiftInstance, true).Cast<dynamic>().Where(x => x.IntervalEnd != null && x.IntervalStart != null && x.IntervalEnd > x.IntervalStart && x.IntervalStart < x.IntervalEnd);


                int weeks = 0;
                for (int i = 0; i < 4; i++) //4 weeks
                {
                    //7 days from monday to sunday
                    for (int j = 0; ; j = (j + 1) % 7) //7 days
                    {
                        // A week counts if any shift instance overlaps this day's 7-day window;
                        // DayOfWeek is 0 for Sunday, so the window is anchored on Monday of the
                        // current calendar week, shifted back by weeks*7.
                        if (instances.Where(x => x.IntervalStart < DateTime.Today.AddDays((weeks * -7) - ((int)DateTime.Today.DayOfWeek) + 1 + j) && x.IntervalEnd > DateTime.Today.AddDays(((weeks+1) * -7) - ((int)DateTime.Today.DayOfWeek) + 1 + j) ).Count() > 0) //count usage in a day
                        {
                            break;// found one for the day      
                        }
                        else
                        {
                            // Any day without overlapping shifts skips the whole week, so a week
                            // must have shifts on all seven offsets to qualify.
                            weeks++;
                            if (weeks > 12) //stop after 12 weeks
                                return 0;
                            continue;// look for day of a different week
                        }

                    }

                    // Each menu is added at most once per found week, so a count of 4 below means
                    // it appeared in all four weeks.
                    foreach (var x in savedCriterias.Cast<dynamic>().Where(x => x.TimeStamp >= DateTime.Today.AddDays(((weeks+1) * -7) - ((int)DateTime.Today.DayOfWeek) + 1)  && x.TimeStamp < DateTime.Today.AddDays((weeks* -7) - ((int)DateTime.Today.DayOfWeek) + 1)   && x.Menu != null && x.Menu.Page != null && x.Menu.Page.PageType == 11).Select(x => x.Menu).Distinct())
                    {
                        weekly.Add(x); //just to add one per week
                    }

                    weeks++;                    
                }

                // GroupBy relies on the menu objects' equality; the same menu in different weeks
                // must compare equal.
                return weekly.GroupBy(x => x).Where(x => x.Count() >= 4).Count();// must exist in 4 of every 4 weeks to qualify           
            }
            catch (Exception)
            {
                // Any failure, including dynamic member lookups, scores zero.
                return 0;
            }

        }
    }
}
