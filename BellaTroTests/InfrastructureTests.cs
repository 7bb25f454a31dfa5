/*
 * Checks the typed settings exposed by AppWideConfig's static groups, using the settings file
 * shipped with the tests, and checks password hashing and validation in AuthenticationUtils.
 */
using System;
using System.Drawing;
using BellaTro.Infrastructure.AppUtils;
using BellaTro.Infrastructure.Authentication;
using Xunit;

namespace BellaTroTests
{
    /// <summary>Settings (AppWideConfig) and password hashing.</summary>
    public class InfrastructureTests
    {
        /// <summary>
        /// Each assertion reads a different group. Together they show values parsed into their
        /// target types: numbers, lists, booleans, colours and single characters.
        /// </summary>
        [Fact]
        public void LoadsEverySettingsGroupFromTheShippedSettingsFile()
        {
            Assert.Equal(100000, AppWideConfig.AnalysisConfig.AnalysisMaxRows);
            Assert.Equal("xlsx", AppWideConfig.AppGeneralConfig.XLSXExtension);
            Assert.Equal(new[] { "xlsx", "xls", "xlsm", "xlsb" }, AppWideConfig.AppGeneralConfig.ValidFileExtensions);
            Assert.True(AppWideConfig.AppGeneralConfig.DeleteConvertedFiles);
            Assert.Contains("Initial Catalog=BellaTro", AppWideConfig.AppGeneralConfig.DefaultDbConnectionString);
            Assert.Equal(Color.FromArgb(0x44, 0x72, 0xC4).ToArgb(), AppWideConfig.ColorConfig.FormulaBorderColorCode.ToArgb());
            Assert.Equal("{0}!{1}", AppWideConfig.FormatConfig.FullCellLocationFormat);
            Assert.Equal(',', AppWideConfig.MarkerConfig.CommaSeparator);
            Assert.Equal(31, AppWideConfig.ReportConfig.MaximumWorksheetNameLength);
        }

        /// <summary>
        /// GetConfig returns null instead of throwing in two cases. One is stored text that cannot
        /// be parsed as the requested type, such as 'xlsx' as int; the other is a type with no
        /// handler, such as double.
        /// </summary>
        [Theory]
        [InlineData(typeof(int), "AppGeneral.XLSXExtension")]
        [InlineData(typeof(double), "Analysis.AnalysisMaxRows")]
        public void GetConfigGivesNullForBadOrUnhandledValues(Type type, string key)
        {
            Assert.Null(AppWideConfig.GetConfig(type, key));
        }

        /// <summary>
        /// Hashing the same password twice gives different text, yet a hash still validates its
        /// password. Validation is case-sensitive and rejects empty input.
        /// </summary>
        [Fact]
        public void HashedPasswordValidatesOnlyTheSamePassword()
        {
            var hash = AuthenticationUtils.HashPassword("s3cret!");

            Assert.NotEqual(hash, AuthenticationUtils.HashPassword("s3cret!"));
            Assert.True(AuthenticationUtils.IsPasswordValid(hash, "s3cret!"));
            Assert.False(AuthenticationUtils.IsPasswordValid(hash, "S3cret!"));
            Assert.False(AuthenticationUtils.IsPasswordValid(hash, ""));
        }

        /// <summary>
        /// A stored hash without a salt is still accepted for its password, which contains a
        /// non-ASCII letter. The same word with a plain 'a' fails, and hashing null gives null.
        /// </summary>
        [Fact]
        public void StoredUnsaltedHashesStillValidateAndNoPasswordHasNoHash()
        {
            Assert.True(AuthenticationUtils.IsPasswordValid("9ZHqAE71HymsLNCDB+wWnCzKfSS30eIKhPrEdQbcSBR=", "p\u00e4sswort"));
            Assert.False(AuthenticationUtils.IsPasswordValid("9ZHqAE71HymsLNCDB+wWnCzKfSS30eIKhPrEdQbcSBR=", "passwort"));
            Assert.Null(AuthenticationUtils.HashPassword(null));
        }
    }
}
