/// <summary>
/// Points at one colon-separated token inside a parameter of a line in TSKCommon.srcList.
/// ReplaceItem swaps text within that token only and writes the rejoined parameter back through
/// ReplaceParam.
/// </summary>
public class ResultElement
{
    public int lineIndex;
    public int paramIndex;
    public int tokenIndex;

    public ResultElement(int lineIndex, int paramIndex, int tokenIndex)
    {
        this.lineIndex = lineIndex;
        this.paramIndex = paramIndex;
        this.tokenIndex = tokenIndex;
    }

    public void ReplaceItem(string oldText, string inputText)
    {
        // A null or empty replacement leaves the parameter unchanged.
        if (string.IsNullOrEmpty(inputText))
            return;

        var param = TSKCommon.srcList[lineIndex].paramList[paramIndex];
        var parsedList = param.Split(':');

        // Every match inside the token is replaced: for "a:bb:c", token 1, "b" to "x" gives
        // "a:xx:c".
        parsedList[tokenIndex] = parsedList[tokenIndex].Replace(oldText, inputText);

        var newText = new System.Text.StringBuilder();
        for (var i = 0; i < parsedList.Length; i++)
        {
            if (i != 0)
                newText.Append(":");
            newText.Append(parsedList[i]);
        }

        TSKCommon.srcList[lineIndex].ReplaceParam(paramIndex, newText.ToString());
    }
}
