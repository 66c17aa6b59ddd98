//Asks for a text: textViewer shows the question, textEditor takes the answer; submitting the answer is OK.
public class UIPromptWindow : Window
{
	public UITextEditor textViewer;
	public UITextEditor textEditor;

	protected override void Awake()
	{
		base.Awake();
		// Submitting confirms as OK only when the editor has an input.
		if (textEditor.input != null)
			textEditor.input.onSubmit += text => OK();
	}
}
