/*
 * Checks that the user check gives false on a machine outside the corporate domain.
 */
using Xunit;

namespace FeatureTrack.AI.Tests
{
    public class UserInfoTests
    {
        [Fact]
        public void IsNordenoUserIsFalseOutsideCorpDomain()
        {
            Assert.False(UserInfo.IsNordenoUser());
        }
    }
}
