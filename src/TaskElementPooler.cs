//The pool of one kind of block (icon, text, icon and text...) of the task source lines
public class TaskElementPooler : ItemPooler<UITaskElement>
{
}
