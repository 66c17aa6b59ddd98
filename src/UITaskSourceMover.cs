/*
 * Gives a drag handle beside a contiguous run of picked lines in the task source, so they move as
 * a block. Each frame, OnUpdate shows the handle only when the picked indexes are consecutive,
 * sizes the line to cover them and places the handle by their mean index. Pressing starts
 * _DragProcess, which follows the pointer and swaps the sign icon between valid and banned.
 * Releasing reorders TSKCommon.srcList, redraws, pushes an undo step and re-picks the moved lines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// UI task source marker control.
/// </summary>
public class UITaskSourceMover : UIControlBase
{
	private const string validIcon = "Icon32_Left";

	private const string invalidIcon = "Icon32_Ban";
	
	public UICommonButton button;

	public UISprite line;

	public UISprite signIcon;

	private bool pressed;

	private bool prevContinuous;

	public UITaskSource Source
	{
		get { return TaskEditor.Source; }
	}

	/// <summary>
	/// These read the first item's size, so Source.items must not be empty.
	/// </summary>
	public float UnitWidth
	{
		get { return Source.items[0].Size.x; }
	}
	
	public float UnitHeight
	{
		get { return Source.items[0].Size.y; }
	}
	
	public float HalfUnitWidth
	{
		get { return UnitWidth * 0.5f; }
	}

	public float HalfUnitHeight
	{
		get { return UnitHeight * 0.5f;	}
	}

	public bool Pressed
	{
		set
		{
			if (pressed != value)
			{
				signIcon.CachedGameObject.SetActive(value);
			}
			pressed = value;
		}
		get { return pressed; }
	}

	public int TouchedPosition
	{
		get
		{
			// The y position is shifted by half a row, divided by the row height, rounded and
			// clamped to 0..ItemCount; with 40-unit rows, y = -100 gives -(-100 - 20) / 40 = 3.
			float touchedIndex = -(CachedTransform.localPosition.y - HalfUnitHeight) / UnitHeight;
			int position = Mathf.RoundToInt(touchedIndex);
			if (position < 0)
			{
				position = 0;
			}
			else if (position > Source.ItemCount)
			{
				position = Source.ItemCount;
			}
			return position;
		}
	}

	public float PickedPosition
	{
		get
		{
			// Mean ItemIndex of the picked items; picks at 3, 4 and 5 give 4.
			List<UIItemBase> pickedItems = Source.PickedItems;
			float index = 0;
			for (int n = 0; n < pickedItems.Count; n++)
			{
				index += pickedItems[n].ItemIndex;
			}
			return index / pickedItems.Count;
		}
	}

	protected override void OnAwake()
	{
		if(!Application.isPlaying)
		{
			return;
		}

		button.onPressDown = () =>
		{
			Pressed = true;
			StartCoroutine(_DragProcess());
		};

		button.onPressUp = () =>
		{
			int picked = Source.PickedItems.Count;
			int drop = TouchedPosition;
			float origin = this.PickedPosition + 0.5f;
			// A drop counts only outside the block: for picks 3, 4, 5 the origin is 4.5 and the
			// half span 1.5, so drops below 3 move up, drops above 6 move down, and 3 to 6 change
			// nothing.
			if (drop < origin - picked * 0.5f)
			{
				int p = drop;

				List<int> pickedIndexes = Source.SortedPickedIndexes;
				List<Element> elements = new List<Element>();
				for (int n = 0; n < pickedIndexes.Count; n++)
				{
					elements.Add(TSKCommon.srcList[pickedIndexes[n]]);
				}

				// Removal runs from the highest index down, so the remaining picked indexes stay
				// valid.
				for (int n = pickedIndexes.Count - 1; n >= 0; n--)
				{
					TSKCommon.srcList.RemoveAt(pickedIndexes[n]);
				}

				for (int n = 0; n < elements.Count; n++)
				{
					TSKCommon.srcList.Insert(p + n, elements[n]);
				}

				List<int> redrawIndexes = new List<int>();
				for (int n = p; n < TSKCommon.srcList.Count; n++)
				{
					redrawIndexes.Add(n);
				}
				
				Source.PartialRedrawUI(true, redrawIndexes);
				// After the redraw, the undo state is pushed and the moved elements are re-picked
				// at their new indexes.
				Source.PushUndoBuffer();
				Source.ResetPickedItems();
				for (int n = 0; n < elements.Count; n++)
				{
					Source.ForcePick(p + n, SelectedState.Selected1);
				}
				Source.AutoScroll();
			}
			else if (drop > origin + picked * 0.5f)
			{
				// Removing the block first shifts later rows up by its size, so the target is drop
				// minus the count; picks 3, 4, 5 dropped at 8 land at 5, 6, 7.
				int p = drop - picked;
				
				List<int> pickedIndexes = Source.SortedPickedIndexes;
				List<Element> elements = new List<Element>();
				for (int n = 0; n < pickedIndexes.Count; n++)
				{
					elements.Add(TSKCommon.srcList[pickedIndexes[n]]);
				}

				for (int n = pickedIndexes.Count - 1; n >= 0; n--)
				{
					TSKCommon.srcList.RemoveAt(pickedIndexes[n]);
				}

				for (int n = 0; n < elements.Count; n++)
				{
					TSKCommon.srcList.Insert(p + n, elements[n]);
				}

				List<int> redrawIndexes = new List<int>();
				// The redraw starts at the block's old first index, the lowest row that changed.
				for (int n = pickedIndexes[0]; n < TSKCommon.srcList.Count; n++)
				{
					redrawIndexes.Add(n);
				}

				Source.PartialRedrawUI(true, redrawIndexes);
				Source.PushUndoBuffer();
				Source.ResetPickedItems();
				for (int n = 0; n < elements.Count; n++)
				{
					Source.ForcePick(p + n, SelectedState.Selected1);
				}
				Source.AutoScroll();
			}

			UITaskSource.LastClickIsLineOrIndex = Source.PickedItems.Count == 0;
			this.Pressed = false;
		};
	}

	protected override void OnStart()
	{
	}

	protected override void OnUpdate()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// While pressed, _DragProcess owns the position.
		if (Pressed)
		{
			return;
		}

		if (!Source.IsPicked)
		{
			return;
		}

		bool continuous = _CheckContinuous(Source.PickedItems);
		// Visibility is toggled only when continuity changes.
		if (continuous != prevContinuous)
		{
			button.CachedGameObject.SetActive(continuous);
			line.CachedGameObject.SetActive(continuous);
		}
		prevContinuous = continuous;
		if (!continuous)
		{
			return;
		}

		line.CachedTransform.localScale = new Vector3(UnitWidth, Source.PickedItems.Count * UnitHeight, 0);
		button.CachedTransform.localPosition = new Vector3(-(HalfUnitWidth - button.Size.x * 0.5f - signIcon.CachedTransform.localScale.x + 5), button.CachedTransform.localPosition.y, button.CachedTransform.localPosition.z);
		signIcon.CachedTransform.localPosition = new Vector3(-(HalfUnitWidth - signIcon.CachedTransform.localScale.x * 0.5f), signIcon.CachedTransform.localPosition.y, signIcon.CachedTransform.localPosition.z);

		CachedTransform.localPosition = new Vector3(
			CachedTransform.localPosition.x, 
			-PickedPosition * UnitHeight,
			CachedTransform.localPosition.z);
	}

	protected override void OnLateUpdate()
	{
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Clearing Pressed ends the drag loop and hides the sign icon.
		Pressed = false;
	}

	private IEnumerator _DragProcess()
	{
		float startPos = CachedTransform.localPosition.y;
		float startScreenPos = ScreenResolution.LastScreenPosition.y;
		float startRootPos = Source.itemsRoot.localPosition.y;
		while (Pressed)
		{
			Source.TouchAutoScroll();	

			// The pointer's movement is offset by how far the list scrolled during
			// TouchAutoScroll, so the handle stays under the pointer.
			float deltaScreenPos = ScreenResolution.LastScreenPosition.y - startScreenPos;
			float deltaRootPos = Source.itemsRoot.localPosition.y - startRootPos;
			CachedTransform.localPosition = new Vector3(CachedTransform.localPosition.x, startPos + (deltaScreenPos - deltaRootPos), CachedTransform.localPosition.z);
			
			int count = Source.PickedItems.Count;
			int touchedPos = TouchedPosition;
			float pickedPos = PickedPosition + 0.5f;
			// Same rule as on release, so the icon shows whether letting go here moves the lines.
			bool valid = touchedPos < pickedPos - count * 0.5f || touchedPos > pickedPos + count * 0.5f;
			signIcon.SetSprite(valid ? validIcon : invalidIcon);
			yield return null;
		}
		Pressed = false;
	}

	private bool _CheckContinuous(List<UIItemBase> pickedItems)
	{
		// Indexes must rise by exactly 1 in list order: 2, 3, 4 passes while 2, 4 or 4, 3 fails;
		// an empty or single pick passes.
		int prevIndex = -1;
		for (int n = 0, max = pickedItems.Count; n < max; n++)
		{
			int curIndex = pickedItems[n].ItemIndex;
			if (prevIndex > -1)
			{
				int dist = curIndex - prevIndex;
				if (dist != 1)
				{
					return false;
				}
			}
			prevIndex = curIndex;
		}
		return true;
	}
}
