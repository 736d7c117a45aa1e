/*
 * Checks foundation helpers that need no database: command-line parsing into two settings classes,
 * ISO week numbers around the year boundary, posting work to an STA thread pool, and writing a
 * type name that Type.GetType loads back.
 */
using System;
using System.Threading;
using Fensanix.Foundation.CommandLine;
using Fensanix.Foundation.Reflection;
using Fensanix.Foundation.Threading;
using Fensanix.Foundation.Utilities;
using Xunit;
using PalletSettings = Fensanix.Sbo.Garratec.PriteDor.PalletRobot.CommandLineSettings;
using RobotSettings = Fensanix.Sbo.Garratec.BelviRio.ProductionRobot.CommandLineSettings;

namespace Enterprise.Tests.Foundation
{
    public class CoreTests
    {
        [Fact]
        public void ParserFillsDefaultsConsoleSwitchAndConnectionName()
        {
            var defaults = new PalletSettings();
            // Empty arguments still parse successfully, and every setting keeps its default.
            Assert.True(Parser.ParseArgumentsWithUsageWithErrorMessage(new string[0], defaults));
            Assert.Equal("SboConnectionString", defaults.ConnectionStringName);
            Assert.False(defaults.Console);

            var settings = new RobotSettings();
            // Both '/' and '-' prefixes are accepted, and a switch's value follows it after a
            // colon.
            Assert.True(Parser.ParseArgumentsWithUsageWithErrorMessage(new[] { "/console", "-cs:Other" }, settings));
            Assert.True(settings.Console);
            Assert.Equal("Other", settings.ConnectionStringName);
        }

        [Theory]
        [InlineData("/nosuch")]
        [InlineData("/cs")]
        [InlineData("console")]
        [InlineData("/console:maybe")]
        public void ParserRefusesABadArgument(string argument)
        {
            // Refused in turn: an unknown switch, cs without a value, a switch with no prefix, and
            // a boolean switch given a non-boolean value.
            Assert.False(Parser.ParseArgumentsWithUsageWithErrorMessage(new[] { argument }, new PalletSettings()));
        }

        [Theory]
        [InlineData(2021, 1, 1, 2020, 53)]
        [InlineData(2024, 12, 30, 2025, 1)]
        [InlineData(2024, 2, 14, 2024, 7)]
        public void IsoWeekCrossesTheYearBoundary(int year, int month, int day, int isoYear, int week)
        {
            ISOWeekDate weekDate;
            // ISO weeks start on Monday and week 1 holds the year's first Thursday, so early
            // January days can belong to week 53 of the year before and late December days to week
            // 1 of the next.
            DateTimeHelper.GetISOWeekDate(new DateTime(year, month, day), out weekDate);
            Assert.Equal(isoYear, weekDate.Year);
            Assert.Equal(week, weekDate.WeekNr);
        }

        [Fact]
        public void StaThreadPoolRunsPostedWorkOnStaThreads()
        {
            var pool = new STAThreadPool(2, 10, "test");
            var done = new CountdownEvent(3);
            int sta = 0;
            pool.Start();
            for (int i = 0; i < 3; i++)
            {
                pool.PostRequest(state =>
                {
                    if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA) Interlocked.Increment(ref sta);
                    done.Signal();
                }, i);
            }
            // Waits at most five seconds for all three posted items; the STA count is checked only
            // after Stop.
            Assert.True(done.Wait(5000));
            pool.Stop();
            Assert.Equal(3, sta);
        }

        [Fact]
        public void TypeAndAssemblyNameLoadsBack()
        {
            string name = ReflectionHelper.GetTypeAndAssemblyName(typeof(Parser));
            // The name is the full type name plus the simple assembly name with nothing more,
            // which is enough for Type.GetType to load it.
            Assert.Equal("Fensanix.Foundation.CommandLine.Parser, Fensanix.Foundation", name);
            Assert.Same(typeof(Parser), Type.GetType(name, true));
        }
    }
}
