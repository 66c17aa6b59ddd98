/*
 * Holds a column and line position along with a list of source strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class SourceContext
{
    public int column;
    public int line;
    
    public List<string> srcList;
}
