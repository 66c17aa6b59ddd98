//The node a TreeVisitor visits
public class NTree<T>
{
}
