/*
 * Guards the resource texts: every string property of Language must be non-empty, and the German
 * failure text must match the filter written into view_Compare.
 */
using System.IO;
using System.Reflection;
using Office365Checker.Properties;
using Xunit;

namespace Office365Checker.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void EveryLanguagePropertyHasItsTextInTheResx()
        {
            // The generated Language properties are internal static, hence NonPublic.
            var properties = typeof(Language).GetProperties(BindingFlags.Static | BindingFlags.NonPublic);
            int texts = 0;
            foreach (var property in properties)
            {
                if (property.PropertyType != typeof(string)) continue;
                Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
                texts++;
            }
            // Adding or removing a text in the resx changes this count.
            Assert.Equal(246, texts);
        }

        [Fact]
        public void FailedReportsCarryTheTextThatTheCompareViewFiltersOut()
        {
            Assert.Equal("Fehlgeschlagen", Language.str_failed);
            Assert.Contains("Result !='" + Language.str_failed + "'", File.ReadAllText(TestPaths.Src("view_Compare.xaml.cs")));
        }
    }
}
