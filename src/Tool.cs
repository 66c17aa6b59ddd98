//Splits the parts of a parameter token
public class Tool
{
	public static string[] SplitColon(string param)
	{
		return param.Split(':');
	}

	public static string[] SplitComma(string constant)
	{
		return constant.Split(',');
	}
}
