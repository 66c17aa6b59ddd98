//The outline tabs the workspace opens and closes (the first tabs of Index.OutlineTab)
public static class VariableOutlineMode
{
	public enum OutlineTabKey
	{
		/// <summary>
		/// The values equal Index.OutlineTab's, so a cast either way keeps the tab.
		/// </summary>
		Instruction = Index.OutlineTab.Instruction,
		Variable = Index.OutlineTab.Variable,
		Function = Index.OutlineTab.Function,
	}
}
