/*
 * Shell page that fills its header label on each appearance and closes the flyout when asked.
 */
namespace MelnoTor;

public partial class ShellPage : Shell
{
	public ShellPage()
	{
		InitializeComponent();
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();

		// Runs after InitializeComponent, so this replaces any text the markup gave the label.
		CompanyName.Text = "PRINOZO® Appointment Scheduler";
	}

	private void OnCloseClicked(object sender, EventArgs e) => Current.FlyoutIsPresented = false;
}
