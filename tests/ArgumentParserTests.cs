/*
 * Feeds ArgumentParser one array that mixes '-', '--' and '/' prefixes, space, ':' and '='
 * separators, and quoted values, then checks each name through its indexer.
 */
using Xunit;

namespace DortaVik.Tests
{
    public class ArgumentParserTests
    {
        [Fact]
        public void ReadsTheFormsItsCommentsName()
        {
            var arguments = new ArgumentParser(new[] {
                "-param1", "value1", "--param2", "/param3:\"Test-:-work\"", "/param4=happy",
                "-param5", "'--=nice=--'", "-PARAM1=second", "-Install" });

            // The later -PARAM1=second does not replace this first value.
            Assert.Equal("value1", arguments["param1"]);
            Assert.Equal("true", arguments["param2"]);
            Assert.Equal("Test-:-work", arguments["Param3"]);
            Assert.Equal("happy", arguments["param4"]);
            // A space-separated value that contains '=' is read as a name and value of its own.
            Assert.Equal("true", arguments["param5"]);
            Assert.Equal("--", arguments["nice"]);
            Assert.Equal("true", arguments["install"]);
            // A name that was never given reads as null.
            Assert.Null(arguments["param6"]);
        }
    }
}
