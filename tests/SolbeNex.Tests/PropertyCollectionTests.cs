/*
 * Checks that a value set through one definition is marked changed and is found through a
 * definition whose name differs only in case. It also checks that reading an unset property gives
 * null for a string, 0 for an int and null for a multi-valued property.
 */
using SolbeNex.Data;
using Xunit;

namespace SolbeNex.Tests {
    public class PropertyCollectionTests {
        [Fact]
        public void SetPropertyIsChangedFoundByNameInAnyCaseAndMissingOneReadsAsDefault() {
            var properties = new PropertyCollection();
            properties.SetPropertyValue(new PropertyDefinition<string>("displayName", false), "Jane");

            var otherCase = new PropertyDefinition<string>("DISPLAYNAME", false);
            Assert.True(properties.Contains(otherCase));
            Assert.True(properties[otherCase].HasChanged);
            Assert.Equal("Jane", properties.GetPropertyValue(otherCase));
            Assert.Null(properties.GetPropertyValue(new PropertyDefinition<string>("sn", false)));
            Assert.Equal(0, properties.GetPropertyValue(new PropertyDefinition<int>("uSNChanged", false)));
            Assert.Null(properties.GetMultiValuedPropertyValue(new PropertyDefinition<string>("memberOf", true)));
        }
    }
}
