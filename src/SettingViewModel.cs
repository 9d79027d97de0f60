/*
 * Builds a settings form in code, with two text editors and a save button in one stack layout,
 * backed by SecureStorage keys. OnAppearing reads the stored values and fills the editors. The
 * button's command copies the editor text back, lowercases it and stores it, then reports the
 * result through alertService.
 */
using DevExpress.Maui.Controls;
using DevExpress.Maui.Editors;
using System.Threading.Tasks;

namespace MelnoTor;

public class SettingViewModel : BaseViewModel
{
    public StackLayout myStackLayout { get; set; }

    public TextEdit HostServerTextEdit { get; set; }

    public TextEdit StoreIdTextEdit { get; set; }

    public SimpleButton SaveButton { get; set; }

    public SettingViewModel()
    {
        myStackLayout = new StackLayout();
        HostServerTextEdit = new TextEdit();
        StoreIdTextEdit = new TextEdit();
        SaveButton = new SimpleButton();

        // The command is attached to SaveButton only in OnAppearing, so the button has no action
        // until the page first appears.
        SaveCmd = new Command(async () => await Save());
    }

    public string? HostServer { get; set; }
    public string? StoreId { get; set; }
    public string? PosId { get; set; }

    async Task Read()
    {
        // A missing key yields null, so the editor shows its placeholder instead.
        HostServer = await SecureStorage.GetAsync("HostServer");
        StoreId = await SecureStorage.GetAsync("StoreId");
    }

    async Task Save()
    {
        // Editor text is not bound to these properties; this copy is the only path from the form
        // to storage.
        HostServer = HostServerTextEdit.Text;
        StoreId = StoreIdTextEdit.Text;

        try
        {
            // Null or empty text is skipped, so clearing an editor keeps the old stored value;
            // typing "ABC" stores "abc".
            if (!String.IsNullOrEmpty(HostServer))
                await SecureStorage.SetAsync("HostServer", HostServer.ToLower());
            if (!String.IsNullOrEmpty(StoreId))
                await SecureStorage.SetAsync("StoreId", StoreId.ToLower());
            if (!String.IsNullOrEmpty(PosId))
                await SecureStorage.SetAsync("PosId", PosId.ToLower());

            alertService.ShowAlert("Success", "Setting saved", "OK");
        }
        catch (Exception ex)
        {
            // A failed write shows its message instead of the success alert.
            alertService.ShowAlert("Error", ex.Message ?? "", "OK");
        }
    }

    public Command SaveCmd { get; set; }

    public async Task OnAppearing()
    {
        await Read();

        // Clearing first keeps repeated appearances from adding the same controls again.
        myStackLayout.Children.Clear();
        myStackLayout.Children.Add(HostServerTextEdit);
        myStackLayout.Children.Add(StoreIdTextEdit);
        myStackLayout.Children.Add(SaveButton);

        HostServerTextEdit.Text = HostServer;
        HostServerTextEdit.PlaceholderText = "Host Server";
        HostServerTextEdit.TextFontSize = 20;

        StoreIdTextEdit.Text = StoreId;
        StoreIdTextEdit.PlaceholderText = "StoreId";
        StoreIdTextEdit.TextFontSize = 20;

        //SaveButton
        SaveButton.Text = "SAVE";
        SaveButton.FontSize = 20;
        SaveButton.Command = SaveCmd;
    }
}
