/*
 * Exercises public helpers outside the page flow. The first test opens two AlertService prompts,
 * answers each with Do before awaiting them, and checks the confirmation text and both results.
 * The second checks computed members of the catalogue types and JsonHelpers serialising and
 * parsing.
 */
using MelnoTor.Helpers;
using MelnoTor.Models;
using MelnoTor.Services;

namespace MelnoTor.Tests;

public class PublicCallsTests : AppTest
{
    [Fact]
    public async Task AlertServiceAsksForAConfirmationAndAPhoneNumber()
    {
        Start();
        var alerts = new AlertService();

        var confirmed = alerts.ShowConfirmationAsync("Delete", "Sure?");
        Do("Yes");
        var phone = alerts.RequirePhoneNumberInputAsync("Phone", "Client's phone");
        Do("5551234");

        Assert.Contains("CONFIRM Delete: Sure? [Yes/No]", Screen.ToString());
        Assert.True(await confirmed);
        Assert.Equal("5551234", await phone);
    }

    [Fact]
    public void CatalogueMembersAndJsonHelpersWork()
    {
        var list = new ListProductDto { Products = [new() { Price = 5, QOH = 2 }, new() { Price = 3, QOH = -1 }] };
        // The lowest price is 3 of 5 and 3, and the quantity 1 matches 2 plus -1.
        Assert.Equal((3m, 1m), (list.LowestPrice, list.AvailableQuantity));
        Assert.Equal(0m, new ListProductDto().LowestPrice);
        Assert.Equal(("Available Qty: -2", ""), (new ProductDto { QOH = -2 }.AvailableQty, new ProductDto().AvailableQty));
        // ShowImage reads true once an Image is set, even though false was assigned.
        Assert.True(new CategoryDto { ShowImage = false, Image = "x.png" }.ShowImage);

        var json = new JsonHelpers<ProviderDto>();
        Assert.DoesNotContain("Phone", json.JsonSerializer(new ProviderDto { Name = "Ana" }));
        Assert.Equal("Ana", json.JsonDeserializer("{\"Name\":\"Ana\"}").Name);
        // Malformed JSON still yields an object, while the literal null yields null.
        Assert.NotNull(json.JsonDeserializer("{not json"));
        Assert.Null(json.JsonDeserializer("null"));
    }
}
