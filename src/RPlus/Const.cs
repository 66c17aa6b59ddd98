namespace RPlus
{
	//Constants of the user interface
	public static class Const
	{
		//how a value is shown: as an angle in degrees or as the raw bits of the device
		public enum ExpressionType
		{
			Degree,
			Bits,
		}
	}
}
