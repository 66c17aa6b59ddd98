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
			_attributes[1].CachedTransform.localScale = showSize;
			_attributes[0].CachedTransform.localScale = hideSizeVector;
		}
		else
		{
			if (SelectedState == SelectedState.Selected2)
			{
				_attributes[1].CachedTransform.localScale = showSize;
				_attributes[0].CachedTransform.localScale = hideSizeVector;
			}
			else
			{
				_attributes[0].CachedTransform.localScale = showSize;
				_attributes[1].CachedTransform.localScale = hideSizeVector;
			}
		}
	}
}
