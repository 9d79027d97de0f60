// Stand-in for DevExpress.Maui.Controls: the button that src/ uses.
using System.Windows.Input;

namespace DevExpress.Maui.Controls;

public class SimpleButton : View
{
    public string Text { get; set; }
    public double FontSize { get; set; }
    public ICommand Command { get; set; }
}
