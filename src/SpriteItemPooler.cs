//The pool of the block backgrounds of the task source
public class SpriteItemPooler : ItemPooler<UISprite>
{
}
