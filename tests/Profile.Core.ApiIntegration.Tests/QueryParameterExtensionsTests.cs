/*
 * Checks that ToQueryParameter turns "_", "{}" and "[]" into empty strings and leaves other values
 * unchanged.
 */
namespace Profile.Core.ApiIntegration.Tests
{
    public class QueryParameterExtensionsTests
    {
        [Fact]
        public void Placeholders_BecomeEmpty_OtherValuesStay()
        {
            Assert.Equal(new[] { "", "", "", "work" }, new[] { "_", "{}", "[]", "work" }.Select(v => v.ToQueryParameter()));
        }
    }
}
