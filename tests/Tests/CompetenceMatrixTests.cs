/*
 * Checks CompetenceMatrixViewModel's rows, built from the operators of the shared test model, and
 * SumResourceLevel's flexibility figures. Operator carries the properties that the view model
 * reads, and WorkTime builds dynamic objects that have only IntervalEnd. The first test stubs the
 * model's operator query before building the view model and then reads the static Users list.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.CompetenceMatrix.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters;
using DataRepositoryShared;
using Moq;
using Unity;
using Xunit;

namespace Tests
{
    public class CompetenceMatrixTests
    {
        public class Operator : RSProxyItem
        {
            public string Name { get; set; }
            public bool SuperVisor { get; set; }
            public object Anställningstyp { get; set; }
            public bool Skyddsombud { get; set; }
            public List<object> Teamleaders { get; set; } = new List<object>();
            public List<object> Viceteamleaders { get; set; } = new List<object>();
            public List<object> OperatorWorkTime { get; set; } = new List<object>();
        }

        static object WorkTime(DateTime? end)
        {
            dynamic time = new ExpandoObject();
            time.IntervalEnd = end;
            return time;
        }

        [Fact]
        public void MatrixRowsAreTheOperatorsButSupervisorsByNameWithTheirRoles()
        {
            dynamic employment = new ExpandoObject();
            employment.Benämning = "Permanent";
            var lead = new Operator { Name = "Bo", Anställningstyp = employment, Skyddsombud = true, Teamleaders = { new object() } };
            // Al has one closed and one open work time (null end); Bo has none.
            var vice = new Operator { Name = "Al", Viceteamleaders = { new object() }, OperatorWorkTime = { WorkTime(DateTime.Now), WorkTime(null) } };
            var boss = new Operator { Name = "Ceo", SuperVisor = true, OperatorWorkTime = { WorkTime(null) } };
            var container = new UnityContainer();
            container.RegisterInstance(new Mock<IDispatcherHelper>().Object);
            container.RegisterInstance(new Mock<ILog>().Object);
            TestEnvironment.Model.Setup(m => m.GetItems(RSEntityTypes.RSOperator, true)).Returns(new List<IRSProxyItem> { lead, boss, vice });
            Assert.NotNull(TestEnvironment.System); // makes the environment on that model current

            var matrix = new CompetenceMatrixViewModel(container);

            var rows = CompetenceMatrixViewModel.Users;
            // Ceo is a supervisor and so is left out; the remaining rows come sorted by name.
            Assert.Equal(new[] { "Al", "Bo" }, rows.Select(r => r.Username));
            // An operator with no employment type shows N/A.
            Assert.Equal(new[] { "N/A", "Permanent" }, rows.Select(r => r.EmployeeType));
            // Being a vice team leader gives 2 and being a team leader gives 4.
            Assert.Equal(new[] { 2, 4 }, rows.Select(r => r.TeamLeader));
            Assert.Equal(new[] { 0, 4 }, rows.Select(r => r.Safety));

            // Filtered on the logged in, only operators with an open work time stay.
            matrix.FilterOnLoggedIn = true;
            // Only Al has a work time with no end, and Ceo was never a row.
            Assert.Equal(new[] { "Al" }, CompetenceMatrixViewModel.Users.Select(r => r.Username));
            // Reset because Users is static and is read by other tests.
            matrix.FilterOnLoggedIn = false;
        }

        [Fact]
        public void FlexibilityCountsThoseAtOrAboveTheMinimumCompetence()
        {
            var sum = new SumResourceLevel { ResourceLevel1 = 2, ResourceLevel2 = 3, ResourceLevel3 = 1, ResourceLevel4 = 0, ResourceLevelMinCompetence = 2, ResourceLevelMinFlex = 5 };

            // Levels 2, 3 and 4 are at or above the minimum competence of 2, giving 3 + 1 + 0 = 4,
            // below the minimum flexibility of 5.
            Assert.Equal(4, sum.ResourseLevelMinFlexAccutalValue);
            Assert.True(sum.NeedEducation);
            // With a minimum of 1 all levels count: 2 + 3 + 1 + 0 = 6, which reaches 5.
            sum.ResourceLevelMinCompetence = 1;
            Assert.False(sum.NeedEducation);
        }
    }
}
