//A question with OK and Cancel: textViewer shows it (a localization key or a text).
public class UIConfirmWindow : Window
{
	public UITextEditor textViewer;
}
