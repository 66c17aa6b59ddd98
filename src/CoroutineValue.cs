/// <summary>
/// Typed holders derived from CoroutineData&lt;T&gt;, each constructor seeding the inherited data
/// field with a starting value: false, 0, null, COMM_RESULT.UNKNOWN, an empty PingInfo list, or a
/// new array of the requested length.
/// </summary>
public class CoroutineBool : CoroutineData<bool>
{
    public CoroutineBool()
    {
        data = false;
    }
}

public class CoroutineInt : CoroutineData<int>
{
    public CoroutineInt()
    {
        data = 0;
    }
}

public class CoroutineString : CoroutineData<string>
{
    public CoroutineString()
    {
        data = null;
    }
}

public class CoroutineCommResult : CoroutineData<COMM_RESULT>
{
    public CoroutineCommResult()
    {
        data = COMM_RESULT.UNKNOWN;
    }
}

public class CoroutinePingList : CoroutineData<System.Collections.Generic.List<PingInfo>>
{
    public CoroutinePingList()
    {
        data = new System.Collections.Generic.List<PingInfo>();
    }
}

public class CoroutineByteArray : CoroutineData<byte[]>
{
    public CoroutineByteArray() { }
    /// <summary>
    /// A new array is zero-filled, so count 4 gives four zero bytes; a negative count makes the
    /// allocation throw OverflowException.
    /// </summary>
    public CoroutineByteArray(int count) {  data = new byte[count]; }
    
    /// <summary>
    /// Stores the caller's array reference itself, so writes through data change the caller's array
    /// too.
    /// </summary>
    public CoroutineByteArray(byte[] data) { this.data = data; }
}

public class CoroutineIntArray : CoroutineData<int[]>
{
    public CoroutineIntArray(int count) { data = new int[count]; }
    public CoroutineIntArray(int[] data) { this.data = data; }
}

public class CoroutineStringArray : CoroutineData<string[]>
{
    public CoroutineStringArray()
    {
        data = null;
    }
}
