//The outline tabs the workspace opens and closes (the first tabs of Index.OutlineTab)
public static class VariableOutlineMode
{
	public enum OutlineTabKey
	{
		Instruction = 0,
		Variable = 1,
		Function = 2,
	}
}
