/*
 * With stored HostServer demo, blanking that field and typing AB12 as StoreId, then saving, keeps
 * demo and stores ab12 lower-cased.
 */
namespace MelnoTor.Tests;

public class SettingsTests : AppTest
{
    [Fact]
    public void SaveStoresTheFieldsLowerCasedButNotAnEmptyOne()
    {
        Start("{\"HostServer\":\"demo\"}");
        Assert.Contains("Edit Host Server: demo", Screen.ToString());

        Do("type Host Server = ", "type StoreId = AB12", "tap SAVE");

        Assert.Contains("ALERT Success: Setting saved [OK]", Screen.ToString());
        Assert.Equal(new Dictionary<string, string> { ["HostServer"] = "demo", ["StoreId"] = "ab12" }, Saved());
    }
}
