/*
 * Covers small shared helpers, each test calling one helper directly with literal inputs. These
 * include MetadataEnumAttribute lookups, list and string extension methods, AuxFiles path
 * splitting, Location address shifting and equality, Either, and the dictionary-of-lists Add. The
 * logging tests swap LogManager.Configuration for a test configuration and restore the previous
 * one afterwards, because NLog configuration is process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BellaTro.Infrastructure.Extensions;
using BellaTro.Infrastructure.GenericUtils;
using Fenravio.Util;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace BellaTroTests
{
    /// <summary>The helpers of 001 and 003: enum metadata, extensions, file names, locations, Either, Multimap and logging.</summary>
    public class HelperTests
    {
        /// <summary>
        /// Dark carries both attribute values, Light only text, and Plain none but an explicit
        /// value. This lets the lookups be checked against attribute data and against the enum's
        /// own name and number.
        /// </summary>
        public enum Shade
        {
            [MetadataEnum("dark red", 7)]
            Dark,
            [MetadataEnum("light")]
            Light,
            Plain = 5
        }

        /// <summary>
        /// Without an attribute, the text falls back to the member name and the number to the enum
        /// value: Plain gives 'Plain' and 5.
        /// </summary>
        [Theory]
        [InlineData(Shade.Dark, "dark red", 7)]
        [InlineData(Shade.Plain, "Plain", 5)]
        public void MetadataEnumGivesTheAttributeValuesOrTheEnumsOwn(Shade shade, string text, int number)
        {
            Assert.Equal(text, MetadataEnumAttribute.GetEnumStringValue(shade));
            Assert.Equal(number, MetadataEnumAttribute.GetEnumIntValue(shade));
        }

        /// <summary>
        /// Order does not matter, an empty candidate list is contained by any list, and a null
        /// receiver gives false rather than throwing, which an extension method can do.
        /// </summary>
        [Fact]
        public void ContainsAllNeedsEveryItemAndANonNullList()
        {
            var numbers = new List<double> { 1.19, 12, 3 };

            Assert.True(numbers.ContainsAll(new List<double> { 12, 1.19 }));
            Assert.True(numbers.ContainsAll(new List<double>()));
            Assert.False(numbers.ContainsAll(new List<double> { 12, 4 }));
            Assert.False(((List<double>)null).ContainsAll(new List<double>()));
        }

        /// <summary>
        /// Matching is case-sensitive, and StartsWithAny checks the very start, so a leading '='
        /// prevents a match and 'Book.xlsm' fails against '.XLSM'.
        /// </summary>
        [Fact]
        public void StringExtensionsMatchAnyOfTheCandidates()
        {
            var candidates = new[] { "SUM(", "IF(" };

            Assert.True("=IF(A1,SUM(B1),0)".ContainsAny(candidates));
            Assert.False("=A1+B1".ContainsAny(candidates));
            Assert.True("IF(A1)".StartsWithAny(candidates));
            Assert.False("=IF(A1)".StartsWithAny(candidates));
            Assert.True("Book.XLSM".EndsWithAny(new[] { ".xlsx", ".XLSM" }));
            Assert.False("Book.xlsm".EndsWithAny(new[] { ".xlsx", ".XLSM" }));
        }

        /// <summary>
        /// Extension comes back lower-cased and without its dot. FilenameWithoutExtension keeps the
        /// directory and cuts at the last dot, and a name with no dot throws. GetPartAfterSlash
        /// returns the whole text when it has no '/'.
        /// </summary>
        [Fact]
        public void AuxFilesSplitsPathsAndExtensions()
        {
            Assert.Equal("xlsx", AuxFiles.Extension(@"C:\Data\Q1.Report.XLSX"));
            Assert.Equal(@"C:\Data\Q1.Report", AuxFiles.FilenameWithoutExtension(@"C:\Data\Q1.Report.XLSX"));
            Assert.Equal("Prices.xlsx", AuxFiles.GetPartAfterSlash("file:///C:/Data/Prices.xlsx"));
            Assert.Equal("Prices.xlsx", AuxFiles.GetPartAfterSlash("Prices.xlsx"));
            Assert.Equal("Prices.xlsx", AuxFiles.GetPartAfterBackSlash(@"C:\Data\Prices.xlsx"));
            Assert.Equal(@"C:\Data", AuxFiles.GetPartBeforeSlash(@"C:\Data\Prices.xlsx"));
            Assert.Throws<ArgumentOutOfRangeException>(() => AuxFiles.FilenameWithoutExtension("Prices"));
        }

        /// <summary>
        /// GetRelativeLocation(2, 5) moves columns by 2 and rows by 5 but leaves '$'-anchored axes
        /// alone. B3 becomes D8, $B3 keeps column B and moves to row 8, and B$3 keeps row 3 and
        /// moves to column D. Address then prints without '$' marks.
        /// </summary>
        [Theory]
        [InlineData("B3", "D8")]
        [InlineData("$B3", "B8")]
        [InlineData("B$3", "D3")]
        public void RelativeLocationMovesOnlyTheFreeAxes(string address, string expected)
        {
            var moved = new Location(address).GetRelativeLocation(2, 5);

            Assert.Equal(expected, moved.Address());
        }

        /// <summary>
        /// Equality and hashing use only row and column, so $A$1 and A1 match in a HashSet while A2
        /// does not.
        /// </summary>
        [Fact]
        public void LocationsEqualByRowAndColumnOnly()
        {
            var set = new HashSet<Location> { new Location("$A$1") };

            Assert.Contains(new Location("A1"), set);
            Assert.DoesNotContain(new Location("A2"), set);
        }

        /// <summary>
        /// Reading the side that was not set throws InvalidOperationException instead of returning
        /// a default.
        /// </summary>
        [Fact]
        public void EitherHoldsOneSideAndRefusesTheOther()
        {
            var left = new Either<int, string>(5);
            var right = new Either<int, string>("five");

            Assert.True(left.IsLeft);
            Assert.Equal(5, left.Left);
            Assert.Throws<InvalidOperationException>(() => left.Right);
            Assert.True(right.IsRight);
            Assert.Equal("five", right.Right);
            Assert.Throws<InvalidOperationException>(() => right.Left);
        }

        /// <summary>
        /// This Add is an extension on Dictionary&lt;TKey, List&lt;TValue&gt;&gt;. It creates the
        /// list for a new key and appends for a known one, keeping insertion order.
        /// </summary>
        [Fact]
        public void MultimapCollectsValuesPerKey()
        {
            var map = new Dictionary<string, List<int>>();

            map.Add("x", 1);
            map.Add("y", 2);
            map.Add("x", 3);

            Assert.Equal(new[] { 1, 3 }, map["x"]);
            Assert.Equal(new[] { 2 }, map["y"]);
        }

        /// <summary>
        /// Logging.Log writes at Info level to the logger named LEGACY. The rule matches only that
        /// name, so one captured line confirms both logger and level.
        /// </summary>
        [Fact]
        public void LoggingWritesInfoToTheLegacyLogger()
        {
            var memory = new MemoryTarget("memory") { Layout = "${logger}|${level}|${message}" };
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(memory, "LEGACY");

            WithNLogConfiguration(config, () => Logging.Log("analysis started"));

            Assert.Equal(new[] { "LEGACY|Info|analysis started" }, memory.Logs);
        }

        /// <summary>
        /// ConfigureLogFile points the file target named tracelog at BellaTro.trace.log inside a
        /// subfolder of the roaming application-data folder.
        /// </summary>
        [Fact]
        public void ConfigureLogFilePointsTheTraceLogAtApplicationData()
        {
            var tracelog = new FileTarget("tracelog") { FileName = "BellaTro.trace.log" };
            var config = new LoggingConfiguration();
            config.AddTarget(tracelog);

            WithNLogConfiguration(config, NLogging.ConfigureLogFile);

            var expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenravio", "BellaTro.trace.log");
            Assert.Equal(expected, tracelog.FileName.Render(LogEventInfo.CreateNullEvent()));
        }

        /// <summary>
        /// A configuration without a target named tracelog is left untouched.
        /// </summary>
        [Fact]
        public void ConfigureLogFileDoesNothingWithoutATraceLog()
        {
            var other = new FileTarget("other") { FileName = "other.log" };
            var config = new LoggingConfiguration();
            config.AddTarget(other);

            WithNLogConfiguration(config, NLogging.ConfigureLogFile);

            Assert.Equal("other.log", other.FileName.Render(LogEventInfo.CreateNullEvent()));
        }

        /// <summary>
        /// Runs action under config, then restores the previous configuration even if the action
        /// throws, so later tests keep their own logging setup.
        /// </summary>
        private static void WithNLogConfiguration(LoggingConfiguration config, Action action)
        {
            var original = LogManager.Configuration;
            LogManager.Configuration = config;
            try
            {
                action();
            }
            finally
            {
                LogManager.Configuration = original;
            }
        }
    }
}
