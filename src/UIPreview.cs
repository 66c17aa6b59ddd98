/*
 * A single popup that shows a title, subtitle and text for a hovered object near a screen
 * position, fading and scaling in and out. The static ShowText records the target and calls
 * _SetText, which fills the labels, sizes the background through _UpdateBackground and places the
 * popup; _SetText only sets mTarget to 1 or 0, and Update eases mCurrent toward it each frame.
 * Update also starts hiding once the target object goes inactive. Awake and OnDestroy keep the
 * static instance, so ShowText does nothing while no instance exists.
 */
using UnityEngine;

/// <summary>
/// Universal tooltip functionality for ease of use.
/// </summary>

public class UIPreview : CachedComponentBase
{
	public Camera uiCamera;
	public UILabel title;
	public UILabel subTitle;
	public UILabel text;
	public UISprite icon;
	public UISlicedSprite background;
	public float appearSpeed = 10f;
	public bool scalingTransitions = true;
	public Vector2 backgroundOffset = new Vector2(10f, 10f);
	public Vector2 positionOffset = new Vector2(0, 0);

	static UIPreview mInstance;

	/// <summary>
	/// On non-mobile platforms the popup is lowered by 15 screen pixels, added before the position
	/// is normalized.
	/// </summary>
	Vector2 _positionOffset = PlatformPluginsManager.IsMobile ? new Vector2(0f, 0f) : new Vector2(0f, -15f);
	Vector3 _labelPosition;

	[SerializeField]
	private float mTarget;
	[SerializeField]
	private float mCurrent;
	Vector3 mPos;
	Vector3 mSize;
	[SerializeField]
	private GameObject mTargetObject;
	UIWidget[] mWidgets;
	private void Awake() { mInstance = this; }
	void OnDestroy() { mInstance = null; }

	void Start()
	{
		// _SetAlpha iterates mWidgets, and mPos and mSize set here are the initial animation end
		// points.
		mWidgets = GetComponentsInChildren<UIWidget>();
		mPos = CachedTransform.localPosition;
		mSize = CachedTransform.localScale;

		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(this.CachedGameObject.layer);
		}
		_SetAlpha(0f);

		_labelPosition = text.CachedTransform.localPosition;
	}

	void Update()
	{
		if (mTargetObject != null && !mTargetObject.activeInHierarchy)
		{
			mTargetObject = null;
			_SetText(null, Input.mousePosition);
			return;
		}

		if (mCurrent != mTarget)
		{
			// With appearSpeed 10 at 60 fps each frame closes about a sixth of the gap; snapping
			// under 0.001 lets the animation end exactly.
			mCurrent = Mathf.Lerp(mCurrent, mTarget, Time.deltaTime * appearSpeed);
			if (Mathf.Abs(mCurrent - mTarget) < 0.001f) mCurrent = mTarget;

			// Squaring gives a slow start: mCurrent 0.5 gives alpha 0.25.
			_SetAlpha (mCurrent * mCurrent);

			if (scalingTransitions)
			{
				Vector3 offset = mSize * 0.25f;
				offset.y = -offset.y;
				// Scale runs from 1.5 at mCurrent 0 to 1 at mCurrent 1, while the position slides
				// from a quarter of mSize left and up into mPos.
				Vector3 size = Vector3.one * (1.5f - mCurrent * 0.5f);
				Vector3 pos = Vector3.Lerp(mPos - offset, mPos, mCurrent);

				CachedTransform.localPosition = pos;
				CachedTransform.localScale = size;
			}
		}
	}

	#region privates
	void _UpdateBackground()
	{
		if (background == null)
			return;

		Transform backgroundTransform = this.background.CachedTransform;
		Transform textTransform = this.text.CachedTransform;

		// Resetting the text first keeps the side shift at the end from adding up over repeated
		// calls.
		textTransform.localPosition = _labelPosition;
		Vector3 textPosition = textTransform.localPosition;
		Vector3 localScale = textTransform.localScale;

		mSize = this.text.relativeSize;
		mSize.x *= localScale.x;
		mSize.y *= localScale.y;
		// Width is the scaled text width plus both horizontal borders, twice the text's inset past
		// the left border, and backgroundOffset.x; height uses -y because local y grows upward.
		mSize.x += this.background.border.x + this.background.border.z + (textPosition.x - this.background.border.x) * 2f + this.backgroundOffset.x;
		mSize.y += this.background.border.y + this.background.border.w + (-textPosition.y - this.background.border.y) * 2f + this.backgroundOffset.y;
		mSize.z = 1f;
		backgroundTransform.localScale = mSize;

		var pivot = text.pivot.ToString();
		int side = 0;
		// A pivot containing Left or Right moves the text and icon to that edge; other pivots keep
		// side 0.
		if (pivot.Contains("Left"))
		{
			side = -1;
		}
		else if (pivot.Contains("Right"))
		{
			side = 1;
		}

		textTransform.localPosition = _labelPosition + new Vector3(side * (mSize.x * 0.5f - this.background.border.x), 0, 0);
		icon.CachedTransform.localPosition = new Vector3(side * ((mSize.x) * 0.5f - this.background.border.x), mSize.y * 0.5f - background.border.y + icon.CachedTransform.localScale.y * 0.5f, -2f);
	}

	void _SetAlpha(float val)
	{
		for (int mi = 0, mCnt = mWidgets.Length; mi < mCnt; ++mi)
		{
			UIWidget current = mWidgets[mi];
			Color c = current.color;
			c.a = val;
			current.color = c;
		}
	}

	void _SetText(PreviewItem previewItem, Vector2 mousePos)
	{
		if (previewItem == null)
		{
			mTarget = 0f;
			return;
		}

		if (title != null && !string.IsNullOrEmpty(previewItem.title))
		{
			title.text = previewItem.title;
			title.SendMessage("Localize", UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
		if (subTitle != null && !string.IsNullOrEmpty(previewItem.subTitle))
		{
			subTitle.text = previewItem.subTitle;
			subTitle.SendMessage("Localize", UnityEngine.SendMessageOptions.DontRequireReceiver);
		}

		if (text != null && !string.IsNullOrEmpty(previewItem.previewText))
		{
			// The popup shows only with non-empty preview text; a title or subtitle alone leaves
			// mTarget at 0.
			mTarget = 1f;
			text.text = previewItem.previewText;
			text.SendMessage("Localize", UnityEngine.SendMessageOptions.DontRequireReceiver);

			mPos = mousePos;
			_UpdateBackground();

			if (uiCamera != null)
			{
				var realScreenSize = ScreenResolution.RealScreenSize;	// real screen size
				var offset = realScreenSize * 0.5f;
				bool bLeftSide = (mPos.x < offset.x);
				bool bTopSide = (mPos.y > offset.y);
				// positionOffset is applied toward the screen center: added on the left half,
				// subtracted on the right, and the reverse vertically; the result is clamped to
				// the 0..1 viewport.
				mPos.x = Mathf.Clamp01((mPos.x + _positionOffset.x + (bLeftSide ? positionOffset.x : -positionOffset.x)) / Screen.width);
				mPos.y = Mathf.Clamp01((mPos.y + _positionOffset.y + (bTopSide ? -positionOffset.y : positionOffset.y)) / Screen.height);

				float activeHeight = uiCamera.orthographicSize / CachedTransform.parent.lossyScale.y;
				float pixelSizeAdjustment = Screen.height * 0.5f / activeHeight;
				// popupSize is the background size converted from UI units to a fraction of the
				// screen.
				var popupSize = new Vector2((pixelSizeAdjustment * mSize.x) / Screen.width, (pixelSizeAdjustment * mSize.y) / Screen.height);

				// Computers anchor at the popup's top-left and keep it left of the right edge and
				// above the bottom; mPos then becomes the background's center, which Update eases
				// toward.
				if (PlatformPluginsManager.IsComputer)
				{
					mPos.x = Mathf.Min(mPos.x, 1f - popupSize.x);
					mPos.y = Mathf.Max(mPos.y, popupSize.y);

					Vector3 realPos = uiCamera.ViewportToWorldPoint(mPos);
					CachedTransform.position = new Vector3(realPos.x, realPos.y, CachedTransform.position.z);
					mPos = CachedTransform.localPosition + new Vector3(background.CachedTransform.localScale.x * 0.5f, -background.CachedTransform.localScale.y * 0.5f, 0f);
				}
				else
				{
					// Other platforms anchor at the top-right instead, keeping the popup right of
					// the left edge and below the top.
					mPos.x = Mathf.Max(mPos.x, popupSize.x);
					mPos.y = Mathf.Min(mPos.y, 1f - popupSize.y);

					Vector3 realPos = uiCamera.ViewportToWorldPoint(mPos);
					CachedTransform.position = new Vector3(realPos.x, realPos.y, CachedTransform.position.z);
					mPos = CachedTransform.localPosition - new Vector3(background.CachedTransform.localScale.x * 0.5f, -background.CachedTransform.localScale.y * 0.5f, 0f);
				}

				mPos.x = Mathf.Round(mPos.x);
				mPos.y = Mathf.Round(mPos.y);

				CachedTransform.localPosition = mPos;
			}
			else
			{
				// Without a camera mPos stays in pixels, is kept on screen, then shifted so its
				// origin is the screen center.
				if (mPos.x + mSize.x > Screen.width)
					mPos.x = Screen.width - mSize.x;
				if (mPos.y - mSize.y < 0f)
					mPos.y = mSize.y;

				mPos.x -= Screen.width * 0.5f;
				mPos.y -= Screen.height * 0.5f;
			}
		}
		else
		{
			mTarget = 0f;
		}
	}
	#endregion 

	#region publics
	/// <summary>
	/// Show the tooltip.
	/// </summary>

	static public void ShowText(GameObject target, PreviewItem previewItem)
	{
		if (mInstance != null)
		{
			mInstance.mTargetObject = target;
			mInstance._SetText(previewItem, Input.mousePosition);
		}
	}

	static public void ShowText(GameObject target, PreviewItem previewItem, Vector2 mousePos)
	{
		if (mInstance != null)
		{
			mInstance.mTargetObject = target;
			mInstance._SetText(previewItem, mousePos);
		}
	}
	#endregion 
}
