/*
 * Shows one of two images on a list item by scaling: Selected1 and Selected2 both show the white
 * image and hide the color one, any other state shows the color image instead, refreshed on enable
 * and on every shape update.
 */
using UnityEngine;

public class UIBrandItem : UIListItem3
{
	public Vector2 showSize = Vector2.one;

	protected override void OnEnable()
	{
		base.OnEnable();
		UpdateShape();
	}

	public override void UpdateShape()
	{
		base.UpdateShape();
		if (SelectedState == SelectedState.Selected1)
		{
			_attributes[(int)Index.ExampleCategory.WhiteImage].CachedTransform.localScale = showSize;
			_attributes[(int)Index.ExampleCategory.ColorImage].CachedTransform.localScale = hideSizeVector;
		}
		else
		{
			if (SelectedState == SelectedState.Selected2)
			{
				_attributes[(int)Index.ExampleCategory.WhiteImage].CachedTransform.localScale = showSize;
				_attributes[(int)Index.ExampleCategory.ColorImage].CachedTransform.localScale = hideSizeVector;
			}
			else
			{
				_attributes[(int)Index.ExampleCategory.ColorImage].CachedTransform.localScale = showSize;
				_attributes[(int)Index.ExampleCategory.WhiteImage].CachedTransform.localScale = hideSizeVector;
			}
		}
	}
}
