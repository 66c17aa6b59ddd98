/*
 * Lets the user pick an instrument, an octave and a scale from three popups and packs the choices
 * into one number written to param_2. InitUi fills the popups from UIString.Instrument and labels
 * instruments and scales with their 1-based number. SetParamUi unpacks a stored number back into
 * selections. DefaultParamUi selects the first instrument, octave entry 2 and the first scale.
 */
using UnityEngine;
using System;

public class ParamPlayInstrumentWindow : ParamWindowBase
{
    public PopupListWindow instrumentList;
    public PopupListWindow octaveList;
    public PopupListWindow scaleList;

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        instrumentList.OnRegisterEvent();
        octaveList.OnRegisterEvent();
        scaleList.OnRegisterEvent();
    }

    public override void OnLoadData()
    {
        base.OnLoadData();

        instrumentList.OnLoadData();
        octaveList.OnLoadData();
        scaleList.OnLoadData();
    }

    public override void DefaultKeyFocus()
    {
        instrumentList.popupButton.KeyFocus();
    }

    public override void UpdateParam()
    {
        UInt32 param = 0;
        // Each choice is stored 1-based in its own byte: instrument in bits 16 to 23, octave in
        // bits 8 to 15, scale in bits 0 to 7. Addition binds tighter than the shift, so it is the
        // index plus one that gets shifted. Example: instrument index 2, octave index 3 and scale
        // index 0 give 3<<16 + 4<<8 + 1 = 197633. A selection not found in items gives IndexOf -1,
        // which leaves 0 in its byte.
        param += (UInt32)(instrumentList.items.IndexOf(instrumentList.selection) + 1 << 16);
        param += (UInt32)(octaveList.items.IndexOf(octaveList.selection) + 1 << 8);
        param += (UInt32)(scaleList.items.IndexOf(scaleList.selection) + 1);
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = param.ToString();
    }

    protected override void InitUi()
    {
        base.InitUi();

        instrumentList.items.Clear();
        octaveList.items.Clear();
        scaleList.items.Clear();

        string[] instrumentStringArray = UIString.Instrument.InstrumentArray();
        string[] scaleStringArray = UIString.Instrument.ScaleArray();
        string[] octaveStringArray = UIString.Instrument.OctaveArray();

        for (int i = 0; i < instrumentStringArray.Length; i++)
        {
            instrumentList.items.Add(string.Format("{0}({1})", instrumentStringArray[i], i + 1));
        }
        for (int i = 0; i < octaveStringArray.Length; i++)
        {
            octaveList.items.Add(octaveStringArray[i]);
        }
        for (int i = 0; i < scaleStringArray.Length; i++)
        {
            scaleList.items.Add(string.Format("{0}({1})", scaleStringArray[i], i + 1));
        }
    }

    protected override void SetParamUi()
    {
        if (CategoryIsNotMatch || Param1IsEmpty)
        {
            DefaultParamUi();
            return;
        }

        string str = Param1String;
        UInt32 parsedParam = 0;

        if (UInt32.TryParse(str, out parsedParam))
        {
            // Each byte is read back minus one. A zero or out-of-range byte falls back to the
            // default entry: 0 for instrument and scale, 2 for octave.
            int index = (int)((parsedParam & 0x00FF0000) >> 16) - 1;
            if (index < 0 || index >= instrumentList.items.Count)
            {
                index = 0;
            }
            instrumentList.selection = instrumentList.items[index];

            index = (int)((parsedParam & 0x0000FF00) >> 8) - 1;
            if (index < 0 || index >= octaveList.items.Count)
            {
                index = 2;
            }
            octaveList.selection = octaveList.items[index];

            index = (int)(parsedParam & 0x000000FF) - 1;
            if (index < 0 || index >= scaleList.items.Count)
            {
                index = 0;
            }
            scaleList.selection = scaleList.items[index];
        }
        else
        {
            DefaultParamUi();
        }
    }

    protected override void DefaultParamUi()
    {
        instrumentList.selection = instrumentList.items[0];
        octaveList.selection = octaveList.items[2];
        scaleList.selection = scaleList.items[0];
    }
}
