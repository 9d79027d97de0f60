// Stand-in for DevExpress.Maui.Editors: the editors that src/ uses, holding their values.
namespace DevExpress.Maui.Editors;

/// <summary>
/// These are plain properties here, unlike DevExpress's bindable ones: bindings cannot target them,
/// and changes notify nothing.
/// </summary>
public abstract class EditBase : View
{
    public string LabelText { get; set; }
    public string PlaceholderText { get; set; }
    public string HelpText { get; set; }
    public string ErrorText { get; set; }
    public double TextFontSize { get; set; }
    public TextAlignment TextHorizontalAlignment { get; set; }
}

public class TextEdit : EditBase
{
    public string Text { get; set; }
    public string Mask { get; set; }
    public Keyboard Keyboard { get; set; }
}

public class MultilineEdit : EditBase
{
    public string Text { get; set; }
    public int MinLineCount { get; set; }
    public int MaxLineCount { get; set; }
}

public class DateEdit : EditBase
{
    public DateTime? Date { get; set; }
    public bool IsDateIconVisible { get; set; }
    public string DisplayFormat { get; set; }
}

public class TimeEdit : EditBase
{
    public DateTime? Time { get; set; }
    public bool IsTimeIconVisible { get; set; }
}
