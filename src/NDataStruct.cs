public static class TreeNodeCallbackConst
{
    public const int CONTINUE = 0;
    public const int CONTINUE_SIBLING = 1;
    public const int CONTINUE_PARENT = 2;
    public const int BREAK = 3;
}

public delegate void TreeVisitor<T>(NTree<T> node, int depth);

/**
 * Interface for handling each TreeNode that is visited while
 * traversing the tree.
 */
public interface TreeNodeCallback {
    /**
     * return TreeNodeCallbackConst.CONTINUE to visit next child
     * return TreeNodeCallbackConst.CONTINUE_SIBLING to skip child
     * return TreeNodeCallbackConst.BREAK to quit traversal.
     */
    int handleTreeNode(TreeNode node);
}
