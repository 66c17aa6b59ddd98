using System.Text;

//The texts the source view shows for parameter tokens, each the inverse of the Param*Window that stores the value.
public static class UIString
{
	private static string L(string key)
	{
		return Localization.Instance.Get(key);
	}

	private static string[] _Texts(string prefix, int count)
	{
		string[] texts = new string[count];
		for (int i = 0; i < count; i++)
			texts[i] = L(prefix + i);
		return texts;
	}

	public static string BroadCastIDStr { get { return L("Broadcast"); } }

	//v[i] of a packed constant "a,b,c,d": true for a number (valNum, valStr its text), false for a variable (valStr its name).
	public static bool TryParseParam(string[] strs, int i, out long valNum, out string valStr)
	{
		valStr = strs[i].Trim();
		return long.TryParse(valStr, out valNum);
	}

	public static class ControlTable
	{
		public static string CM(HwMap.ControlItem cm)
		{
			return L(cm.name);
		}

		//The combo index is "-" when the item has no combo list.
		public static string Motion(string id, string itemidx, HwMap.ControlItem motion)
		{
			long n;
			return long.TryParse(id, out n) ? string.Format(L("fmt_Motion"), L(motion.name), id) : L(motion.name);
		}

		public static string Aux(string port, HwMap.ControlItem aux)
		{
			return string.Format(L("fmt_Aux"), port, L(aux.name));
		}

		public static string DxlID(string id)
		{
			return string.Format(L("fmt_ID"), id == "254" ? BroadCastIDStr : id);
		}

		public static string SmartID()
		{
			return DxlID(ParamWindowBase.smartIdStr);
		}
	}

	//Raw addresses: type is b, w or dw; id and address are numbers or variable names.
	public static class Custom
	{
		public static string Controller(string address, string type)
		{
			return string.Format(L("fmt_CustomController"), address, L("type_" + type));
		}

		public static string External(string id, string address, string type)
		{
			return string.Format(L("fmt_CustomExternal"), id, address, L("type_" + type));
		}
	}

	public static class Value
	{
		public static string Decimal(long value)
		{
			return value.ToString();
		}

		//A motor position value (ParamMotorPositionWindow keeps the bits).
		public static string AnglePosition(long value)
		{
			return value.ToString();
		}

		//The bits of the default motor (10 bit over 300 degrees, 512 at 0) as degrees.
		public static string Angle(long value)
		{
			return ((value - 512) * 300m / 1024).ToString("F1") + "°";
		}

		public static string Binary(long value)
		{
			return "0b" + System.Convert.ToString(value, 2);
		}

		//ParamMotorPowerWindow: direction * 1024 + power, CCW = 0, CW = 1.
		public static string Direction(long value)
		{
			if (value < 0) value = 0;
			return L(value < 1024 ? "CCW" : "CW") + " " + (value & 0x3FF);
		}

		public static string Length(long value)
		{
			return value.ToString();
		}

		public static string PositionX(long value)
		{
			return value.ToString();
		}

		public static string PositionY(long value)
		{
			return value.ToString();
		}
	}

	//ParamTimerWindow: the stored count times the unit of each timer.
	public static class Time
	{
		public static string SecondStr { get { return L("Time_Second"); } }

		public static string MinuteStr { get { return L("Time_Minute"); } }

		public static string Empty { get { return string.Empty; } }

		private static string _Seconds(int value, decimal unit, string format)
		{
			return (value * unit).ToString(format) + " " + SecondStr;
		}

		public static string Timer(int value)
		{
			return _Seconds(value, 0.128m, "F3");
		}

		public static string HRTimer(int value)
		{
			return _Seconds(value, 0.001m, "F3");
		}

		public static string PowerTimer(int value)
		{
			return value + " " + MinuteStr;
		}

		public static string BuzzerTime(int value)
		{
			return value == ParamTimerWindow.specialMelodyTime ? L("BuzzerMelody") : _Seconds(value, 0.1m, "F1");
		}

		public static string SmartTimer(int value)
		{
			return _Seconds(value, 1m, "F1");
		}

		//Minutes of the day as hh:mm.
		public static string CurrentTime(int value)
		{
			return string.Format("{0:D2}:{1:D2}", value / 60, value % 60);
		}

		public static string VibrationTimer(int value)
		{
			return _Seconds(value, 0.01m, "F3");
		}
	}

	//ParamStateWindow: item i of a list. A state has the key "<category>_<i>"; numbered items use "<category>" as a format.
	public static class List
	{
		public static string GetItemUiName(string category, int i)
		{
			string format = L(category);
			return format == category ? i.ToString() : string.Format(format, i);
		}

		public static string GetStateUiName(string category, int i)
		{
			string key = category + "_" + i;
			string text = L(key);
			return text != key ? text : GetItemUiName(category, i);
		}

		public static string Status(string category, int value)
		{
			return GetStateUiName(category, value);
		}

		public static string Items(string category, int value)
		{
			return GetItemUiName(category, value);
		}

		public static string Channel(string category, int value)
		{
			return GetStateUiName(category, value == 255 ? 9 : value);
		}

		public static string DetectedLineColor(string category, int value)
		{
			return GetStateUiName(category, value - 2);
		}

		public static string DetectedColor(string category, int value)
		{
			return GetStateUiName(category, value > 0 ? value - 1 : 0);
		}
	}

	//The toggles of ParamControllerButtonWindow, ParamRC100ButtonWindow and ParamIRArrayWindow: bit i is button i.
	public static class Flag
	{
		private static string _Join(int value, string[] texts, params int[] order)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < texts.Length; i++)
			{
				int bit = order.Length > 0 ? order[i] : i;
				if ((value & (1 << bit)) == 0) continue;
				if (sb.Length > 0) sb.Append('+');
				sb.Append(texts[bit]);
			}
			return sb.Length > 0 ? sb.ToString() : L("None");
		}

		public static string Button(int value)
		{
			return _Join(value, new string[] { "R", "L", "D", "U", L("Start") }, 3, 2, 1, 0, 4);
		}

		public static string RC100(int value)
		{
			return _Join(value, new string[] { "U", "D", "R", "L", "1", "2", "3", "4", "5", "6" });
		}

		public static string IRArray(int value)
		{
			return _Join(value, new string[] { "1", "2", "3", "4", "5", "6", "7" });
		}
	}

	//ParamPlayInstrumentWindow: (instrument+1) << 16 | (octave+1) << 8 | (scale+1).
	public static class Instrument
	{
		public static string[] InstrumentArray()
		{
			return _Texts("Instrument_", 8);
		}

		public static string[] OctaveArray()
		{
			string[] octaves = new string[5];
			for (int i = 0; i < octaves.Length; i++)
				octaves[i] = string.Format(L("fmt_Octave"), i + 1);
			return octaves;
		}

		public static string[] ScaleArray()
		{
			return _Texts("Note_", 12);
		}

		private static string _Pick(string[] texts, long index, int byDefault)
		{
			return texts[index >= 0 && index < texts.Length ? index : byDefault];
		}

		public static string Default(long value)
		{
			return string.Format(L("fmt_PlayInstrument"),
				_Pick(InstrumentArray(), ((value >> 16) & 0xFF) - 1, 0),
				_Pick(OctaveArray(), ((value >> 8) & 0xFF) - 1, 2),
				_Pick(ScaleArray(), (value & 0xFF) - 1, 0));
		}
	}

	//ParamScreenPositionWindow (position | item << 8 | size << 16 | color << 24) and ParamScreenCustomWindow ("position,item,size,color").
	public static class Screen
	{
		private static readonly string[] _parts = { "Position", "Item", "Size", "Color" };

		public static string DoNotShowStr { get { return L("DoNotShow"); } }

		//Positions 1..25 of a 5 x 5 grid.
		public static string[] PositionArray()
		{
			string[] positions = new string[25];
			for (int i = 0; i < positions.Length; i++)
				positions[i] = string.Format(L("fmt_ScreenPosition"), i / 5 + 1, i % 5 + 1);
			return positions;
		}

		public static string[] ColorArray()
		{
			return _Texts("ScreenColor_", 10);
		}

		private static string _Text(string[] values)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i++)
			{
				long n;
				string text = values[i];
				if (long.TryParse(text, out n))
				{
					if (i == 0) text = n > 0 && n < 26 ? PositionArray()[n - 1] : DoNotShowStr;
					else if (i == 3) text = ColorArray()[n > 0 && n < 10 ? n : 0];
				}
				if (sb.Length > 0) sb.Append(',');
				sb.AppendFormat("[{0}:{1}]", L(_parts[i]), text);
			}
			return sb.ToString();
		}

		//category scrpos1_num..scrpos4_num shows its first 1..4 parts.
		public static string Default(string category, long value)
		{
			string[] values = new string[category[6] - '0'];
			for (int i = 0; i < values.Length; i++)
				values[i] = ((value >> (i * 8)) & 0xFF).ToString();
			return _Text(values);
		}

		public static string Custom(string packed)
		{
			return _Text(Tool.SplitComma(packed));
		}
	}
}
