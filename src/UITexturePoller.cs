/*
 * Exposes a method that puts a given texture on a serialized UITexture.
 */
using UnityEngine;

public class UITexturePoller : MonoBehaviour
{
    [SerializeField]
    private UITexture _textureControl;

    private void OnEnable()
    {

    }

    public void SetTexture(Texture2D texture)
    {
        _textureControl.mainTexture = texture;
    }
}
