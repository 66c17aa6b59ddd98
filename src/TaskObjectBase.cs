/*
 * Abstract base for task objects on a UI component. Subclasses implement Visible, Image and Color.
 * This class looks up the UITexture, Collider and AudioSource components on first use and keeps
 * them, calling an overridable hook right after each lookup. It also picks sounds from
 * TaskRunner's list and plays them, and keeps the Touched and Pressed input flags set by the click
 * and press handlers.
 */
using UnityEngine;

public abstract class TaskObjectBase : CachedComponentBase
{
    #region SHAPE
    #region VISIBLE
    public abstract bool Visible { get; set; }
    #endregion

    #region IMAGE
    private UITexture _cachedTexture;

    public UITexture CachedTexture
    {
        get
        {
            // The field stays null while no UITexture is found, so the lookup and OnCachedTexture
            // repeat on every access; the same holds for the collider and audio getters.
            if (_cachedTexture == null)
            {
                _cachedTexture = GetComponent<UITexture>();

                OnCachedTexture();
            }

            return _cachedTexture;
        }
    }

    public virtual void OnCachedTexture()
    {

    }

    public abstract int Image { get; set; }
    #endregion

    #region COLOR
    public abstract int Color { get; set; }
    #endregion

    #region COLLIDER
    private Collider _cachedCollider;

    public Collider CachedCollider
    {
        get
        {
            if (_cachedCollider == null)
            {
                _cachedCollider = GetComponent<Collider>();

                OnCachedCollider();
            }

            return _cachedCollider;
        }
    }

    public virtual void OnCachedCollider()
    {

    }
    #endregion

    #region SOUND
    private AudioSource _cachedAudio;

    public AudioSource CachedAudio
    {
        get
        {
            if (_cachedAudio == null)
            {
                _cachedAudio = GetComponent<AudioSource>();

                OnCachedAudio();
            }

            return _cachedAudio;
        }
    }

    public virtual void OnCachedAudio()
    {

    }

    public int Sound
    {
        get
        {
            return sound;
        }
        set
        {
            // sound starts at -1, so the first assignment only stores the index and does not play
            // anything.
            var firstTime = sound < 0;

            // Out-of-range values clamp to 0; for example, with 4 sounds, 7 or -2 both select
            // sound 0.
            sound = (value < 0 || value >= TaskRunner.Instance.sounds.Length) ? 0 : value;

            // Sound plays only while the object is active in the hierarchy.
            if (CachedGameObject.activeInHierarchy == true && firstTime == false)
            {
                CachedAudio.PlayOneShot(TaskRunner.Instance.sounds[sound], 1);
            }
        }
    }
    #endregion

    /// <summary>
    /// -1 marks a value that has never been assigned.
    /// </summary>
    protected int image = -1;
    protected int color = -1;
    protected int sound = -1;
    #endregion

    #region INPUT
    public bool Touched { get; protected set; }
    public bool Pressed { get; protected set; }
    #endregion

    public virtual void ResetShape()
    {
        // Goes through the abstract setters, so each subclass applies its own reset behavior.
        Color = 0;
        Image = 0;
        Visible = false;
    }

    public virtual void ResetEvent()
    {
        // Touched stays latched after OnClick until ResetEvent clears it, while Pressed follows
        // the current press state.
        Touched = false;
    }

    public virtual void UpdateEvent()
    {

    }

    protected virtual void OnClick()
    {
        Touched = true;
    }

    protected virtual void OnPress(bool pressed)
    {
        Pressed = pressed;
    }

    public static int FloatToInt(float value)
    {
        // Rounds to the nearest integer, with halves going to even: 2.5 gives 2 and 3.5 gives 4.
        return Mathf.RoundToInt(value);
    }
}
