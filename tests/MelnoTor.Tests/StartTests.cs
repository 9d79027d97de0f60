/*
 * On a first start the settings page opens, the menu lists the flyout entries, and two backs reach
 * the scheduler.
 */
namespace MelnoTor.Tests;

public class StartTests : AppTest
{
    [Fact]
    public void FirstStartSendsTheUserToSettingsAndBackReturnsToTheScheduler()
    {
        Start();
        Assert.IsType<SettingPage>(CurrentPage);

        Do("menu");
        Assert.Contains("Flyout: PRINOZO® Appointment Scheduler | Close | Scheduler | Settings", Screen.ToString());

        Do("back", "back");
        Assert.IsType<SchedulePage>(CurrentPage);
    }
}
