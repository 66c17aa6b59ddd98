using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RPlus
{
	//Helpers of the user interface
	public static class Helper
	{
		//a world position of the UI in screen pixels (the UI camera shows 2 units of height around the origin)
		public static Vector2 ConvertScreenPosition(Vector3 position)
		{
			float half = Screen.height * 0.5f;
			return new Vector2(Screen.width * 0.5f + position.x * half, half + position.y * half);
		}

		//keeps digits, signs and control characters (Backspace, Enter) of typed text
		public static string FilterNumeric(string input)
		{
			StringBuilder kept = new StringBuilder();
			foreach (char c in input)
			{
				if ((c >= '0' && c <= '9') || c == '-' || c == '+' || c < ' ')
					kept.Append(c);
			}
			return kept.ToString();
		}

		//the components of type T in the scene, inactive ones too: those under an inactive root as well
		public static List<T> FindObjectsInScene<T>() where T : Object
		{
			return new List<T>(Resources.FindObjectsOfTypeAll<T>());
		}
	}
}
