using MelteZo.Vue;
using Xunit;

namespace MelteZo.Tests.App;

public class StartTests
{
    [Fact]
    public async Task TheAppOpensOnTheStationsTabWithTheStationsNearTheDevice()
    {
        await using var world = await World.Start();

        Assert.IsType<ServiceStationsComponent>(world.Phone.Foremost);
        var screen = await world.Phone.DescribeScreen();
        Assert.Contains("Q8 Milano Navigli", screen);
        Assert.Contains("Stazioni", screen);
    }
}
