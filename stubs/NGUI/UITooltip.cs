// Part of the NGUI stand-in (the NGUI library is not available here): UITooltip; nothing here shows NGUI tooltips, so there is none to hide.
using UnityEngine;

public class UITooltip : MonoBehaviour
{
	public static void Hide()
	{
	}
}
