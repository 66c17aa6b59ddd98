/*
 * Plain holder for a preview's title, subtitle and text strings.
 */
using UnityEngine;

public class PreviewItem 
{
	public string title;
	public string subTitle;
	public string previewText;
}
