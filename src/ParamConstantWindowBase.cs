/// <summary>
/// Base for parameter windows that return their binder's DataString as the second parameter.
/// </summary>
public abstract class ParamConstantWindowBase : ParamWindowBase
{
    protected BinderBase binder;

    public override void UpdateParam()
    {
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = binder.DataString;
    }
}
