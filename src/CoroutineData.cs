/// <summary>
/// Wraps one T value; ToString gives its text, or empty when null.
/// </summary>
public abstract class CoroutineData<T>
{
    public T data;

    protected CoroutineData() { }

    public sealed override string ToString()
    {
        return data == null ? string.Empty : data.ToString();
    }
}
