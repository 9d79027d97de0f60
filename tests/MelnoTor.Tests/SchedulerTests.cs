/*
 * Checks what the scheduler loads and shows. The Scheduler property casts the current page's
 * binding context, so it works only while the scheduler page is current. Each test seeds Cloud,
 * starts the app, backs out to the scheduler, and then inspects the week view's stored items, the
 * loaded name lists, or which view fills the stack layout.
 */
using DevExpress.Maui.Scheduler;
using MelnoTor.Models;

namespace MelnoTor.Tests;

public class SchedulerTests : AppTest
{
    SchedulerViewModel Scheduler => (SchedulerViewModel)CurrentPage.BindingContext;

    [Fact]
    public void ShowsTheAppointmentsFromTodayOnWithTheSubjectAndTheLabelOfTheirStatus()
    {
        string[] statuses = ["New", "Arrived", "Completed", "Confirmed", "Cancelled", "Reminded", "Waiting"];
        foreach (var status in statuses)
            Cloud.Add(new AppointmentDto { Status = status, ProviderName = "Ana", CustomerName = "Jane", ServiceName = ".  Gel " });
        Start();
        Do("back");

        var items = Scheduler.myWeekView.DataStorage.AppointmentItems;
        // Labels follow the statuses in order: New 3, Arrived 8, Completed 4, Confirmed 10,
        // Cancelled 0, Reminded 5, Waiting 6.
        Assert.Equal([3, 8, 4, 10, 0, 5, 6], items.Select(x => x.LabelId));
        // The subject is the upper-cased provider, a bar, the client, a line break and the padded
        // service name.
        Assert.Equal("ANA | Jane\n.  Gel   ", items[0].Subject);
        Assert.Same(Scheduler.myWeekView, Scheduler.myStackLayout.Children.Single());
        // The fetch runs from midnight today to midnight sixty days later.
        Assert.Contains($"appointments?startDate={DateTime.Today:yyyy-MM-dd}T00:00:00&endDate={DateTime.Today.AddDays(60):yyyy-MM-dd}T00:00:00",
            Cloud.Requests.Select(x => Uri.UnescapeDataString(x.Path)));
    }

    [Fact]
    public void LoadsNamedTechniciansAndTheCatalogueInDisplayOrder()
    {
        // The display orders are out of order on purpose: categories, the lists inside a category
        // and the products inside a list must each be sorted by DisplayOrder, and a category with
        // null ListProducts still gets its header.
        Cloud.Categories =
        [
            Category("Pedicure", 2, new ListProductDto { DisplayOrder = 1, Products = [Product("Spa", 2), Product("Basic", 1)] }),
            Category("Manicure", 1, new ListProductDto { DisplayOrder = 2, Products = [Product("Gel", 1)] },
                new ListProductDto { DisplayOrder = 1, Products = [Product("Classic", 1)] }),
            new CategoryDto { Name = "Gift Cards", DisplayOrder = 3, ListProducts = null }
        ];
        Start();
        Do("back");

        // The lists load when the scheduler appears with no client built yet.
        var client = App.httpClient;
        // Nulling the client across a disappear and appear cycle reproduces that condition, and
        // the original client is restored before waiting for the loads.
        App.httpClient = null;
        ((IPageController)CurrentPage).SendDisappearing();
        ((IPageController)CurrentPage).SendAppearing();
        App.httpClient = client;
        Device.WaitUntilIdle();

        Assert.Equal(["Ana|7"], App.TechNames);
        // Two fixed entries come first, then each category header in capitals between asterisks,
        // followed by its padded products.
        Assert.Equal(["--  NO SERVICE  --", "--  ALLDAY OFF  --", "***  MANICURE  ***", ".  Classic ", ".  Gel ",
            "***  PEDICURE  ***", ".  Basic ", ".  Spa ", "***  GIFT CARDS  ***"], App.ProductNames);
    }

    [Fact]
    public void DayViewAndTodayActOnTheViewShown()
    {
        Start();
        // Today is tapped while day view sits three days ahead, so it must move the day view, not
        // the week view, back to today.
        Do("back", "tap Day View", $"scroll {DateTime.Today.AddDays(3):yyyy-MM-dd}", "tap Today");

        Assert.IsType<DayView>(Scheduler.myStackLayout.Children.Single());
        Assert.Equal(DateTime.Today, Scheduler.myDayView.Start);
    }

    static CategoryDto Category(string name, int order, params ListProductDto[] lists) =>
        new() { Name = name, DisplayOrder = order, ListProducts = lists };

    static ProductDto Product(string name, int order) => new() { Name = name, DisplayOrder = order };
}
