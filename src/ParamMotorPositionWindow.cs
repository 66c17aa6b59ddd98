/*
 * Edits a motor goal position as a raw bit count through an angle slider and six preset buttons,
 * keeping a Binder and its label in step with the slider. Each handler lets the slider change
 * first and then copies its Bits into the binder. The binder's setter rewrites the data label with
 * the rounded integer that UpdateParam returns as the second parameter. InitUi fixes the slider's
 * resolution and half range by the referred category before SetParamUi loads the stored bits or
 * centres the slider.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParamMotorPositionWindow : ParamConstantWindowBase
{
    #region Inner Classes

    public class Binder : BinderBase
    {
        private decimal _binary;

        public Binder(UILabel dataLabel) : base(dataLabel) { }

        public decimal Binary
        {
            get
            {
                return _binary;
            }
            set
            {
                _binary = value;
                // Every assignment refreshes the label, so it always shows the same text that
                // UpdateParam will return.
                dataLabel.text = DataString;
            }
        }

        public override string DataString
        {
            get
            {
                // Rounds to the nearest integer, with halves going to the even neighbour: 1023.5
                // gives 1024 and 1022.5 gives 1022.
                return ((decimal)Mathf.RoundToInt((float)_binary)).ToString();
            }
        }
    }

    #endregion Inner Classes

    #region Inspector

    public UIAngleSlider positionAngleSlider;
    public UICommonButton zero, positive90, negative90, flip, min, max;

    #endregion Inspector

    #region Base Override Methods

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();
        // The angle argument is ignored; the binder reads Bits straight from the slider.
        positionAngleSlider.onChangeAngle = delegate(float angle)
        {
            (binder as Binder).Binary = positionAngleSlider.Bits;
        };
        zero.onClick = delegate
        {
            positionAngleSlider.SetCenter();
            (binder as Binder).Binary = positionAngleSlider.Bits;
        };
        positive90.onClick = delegate
        {
            positionAngleSlider.SetPositive90();
            (binder as Binder).Binary = positionAngleSlider.Bits;
        };
        negative90.onClick = delegate
        {
            positionAngleSlider.SetNegative90();
            (binder as Binder).Binary = positionAngleSlider.Bits;
        };
        flip.onClick = delegate
        {
            positionAngleSlider.SymmetricalizeY();
            (binder as Binder).Binary = positionAngleSlider.Bits;
        };
        min.onClick = delegate
        {
            positionAngleSlider.SetMin();
            (binder as Binder).Binary = positionAngleSlider.Bits;
        };
        max.onClick = delegate
        {
            positionAngleSlider.SetMax();
            (binder as Binder).Binary = positionAngleSlider.Bits;
        };
    }
    
    public override void OnLoadData()
    {
        base.OnLoadData();
        // Created before any handler needs it, because every handler casts this field to Binder.
        binder = new Binder(dataLabel);
    }

    public override void DefaultKeyFocus()
    {
        positionAngleSlider.numericInput.KeyFocus();
    }

    public override void UpdateParam()
    {
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = binder.DataString;
    }

    #endregion Base Override Methods

    #region UI

    protected override void InitUi()
    {
        base.InitUi();
        string resolutionCategory = DeviceVariableWindow.ReferParamCategory;
		Debug.Log (resolutionCategory);
        positionAngleSlider.ExpressionType = RPlus.Const.ExpressionType.Bits;
        // motor2 gets 12 bits over a 125.46-degree half range and motor3 gets 12 bits over 180;
        // motor, motor4 and any other category get 10 bits over 150.
        switch (resolutionCategory)
        {
            case "motor2":
                positionAngleSlider.Resolution = MotorResolution.Bits12;
                positionAngleSlider.HalfMaxDegree = 125.46f;
                break;

            case "motor3":
                positionAngleSlider.Resolution = MotorResolution.Bits12;
                positionAngleSlider.HalfMaxDegree = 180;
                break;

            case "motor":
            case "motor4":
            default:
                positionAngleSlider.Resolution = MotorResolution.Bits10;
                positionAngleSlider.HalfMaxDegree = 150f;
                break;
        }
    }

    protected override void SetParamUi()
    {
        // The stored value is used only when the category matches and the first parameter is
        // numeric; otherwise the position is centred.
        if (CategoryIsNotMatch || Param1IsNotNumber) DefaultParamUi();
        else _SetParamUi(Param1Number);
    }

    protected void _SetParamUi(decimal value)
    {
        // The cast to long drops any fraction; the binder is then set from the slider's Bits, so
        // it holds whatever the slider kept.
        positionAngleSlider.Bits = (long)value;
        positionAngleSlider.UpdateLabel();
        (binder as Binder).Binary = positionAngleSlider.Bits;
    }

    protected override void DefaultParamUi()
    {
        // With no usable stored value, the position defaults to the slider's centre.
        positionAngleSlider.SetCenter();
        (binder as Binder).Binary = positionAngleSlider.Bits;
    }

    #endregion UI
}
