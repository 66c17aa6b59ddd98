//Shows that something takes a while: a title and a line of progress.
public class UIProgressWindow : Window
{
	public UILabel contentLabel;

	public void SetText(string title, string content)
	{
		titleText.text = title;
		contentLabel.text = content;
	}
}
