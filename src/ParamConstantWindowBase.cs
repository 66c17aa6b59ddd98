public abstract class ParamConstantWindowBase : ParamWindowBase
{
    protected BinderBase binder;

    public override void UpdateParam()
    {
        DeviceVariableWindow.returnParam[2] = binder.DataString;
    }
}
