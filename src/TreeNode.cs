/*
 * Implements an ordered tree in which each node holds one Element, a parent link, a child list and
 * a checked flag. A node with no parent is a root, and its direct children count as "top" nodes.
 * Sibling navigation works from the position of a node in its parent's child list. addChild
 * records each child's depth in its Element.Level. walkTree and walkChildren visit nodes
 * depth-first and let the callback's return code decide whether to descend, skip a subtree or stop
 * the whole walk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreeNode 
{
	private TreeNode parent;
	private List<TreeNode> children;
	/// <summary>
	/// The checked flag is only stored and read back here; no traversal or navigation method
	/// consults it.
	/// </summary>
	private bool chked;

	private Element element;

	public TreeNode(Element data) 
	{
		parent = null;
		element = data;
		children = new List<TreeNode>();
	}

	public void clear() 
	{
		parent = null;
		element = null;
		children.Clear();
	}

	public void setChecked(bool chk) 
	{
		chked = chk;
	}

	public bool getChecked() {
		return chked;
	}

	/// <summary>
	/// Re-adding a node that is already in the list does not duplicate it, but its parent link is
	/// still set again.
	/// </summary>
	public void addChild(TreeNode child) 
	{
		child.parent = this;
		if (!children.Contains(child)) 
		{
			children.Add(child);
		}

		try 
		{
			// Stores the last child's depth in its Element, counted in parent links, so a child of
			// a root gets Level 1. Failures such as a null element are logged and not rethrown.
			getLastChild().getElement().Level = getLastChild().getLevel();
		} 
		catch (Exception e) 
		{
			Debug.LogError(e.Message);
		}
	}

	public void addChild(Element e)
	{
		addChild(new TreeNode(e));
	}

	public void removeChild(TreeNode child) 
	{
		child.parent = null;
		children.Remove(child);
	}

	public int sizeOfChildren() 
	{
		return children.Count;
	}

	public int indexOfChild(TreeNode child) {
		return children.IndexOf(child);
	}

	public bool isRoot() 
		{
		if (parent == null) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Throws on a root. Returns true only for a direct child of a root, i.e. a node whose level is
	/// 1.
	/// </summary>
	public bool isTop() 
	{
		if(isRoot()) 
		{
			throw new Exception("This is a Root!");
		}

		if(parent.isRoot())
		{
			return true;
		}
		return false;
	}

	public bool hasChild() 
	{
		if(children.Count>0) 
		{
			return true;
		}
		return false;
	}

	public bool hasPrev() 
	{
		if(isRoot()) 
		{

			return false;
		}

		if(parent.indexOfChild(this)>0) 
		{
			return true;
		}
		return false;
	}

	public bool hasNext() 
	{
		if(isRoot()) 
		{
			return false;
		}

		if(parent.indexOfChild(this) < parent.sizeOfChildren()-1) 
		{
			return true;
		}
		return false;
	}

	public int getLevel() 
	{
		int level = 0;
		// Counts the parent links up to the root: root 0, child 1, grandchild 2.
		for(TreeNode p = parent; p!=null; p=p.parent) 
		{
			level ++;
		}
		return level;
	}

	public TreeNode getRoot() 
	{
		TreeNode ret = this;
		for(;ret.parent!=null;ret=ret.parent) 
		{}
		return ret;
	}

	public TreeNode getTop() 
	{
		if (isRoot()) 
		{
			throw new Exception("This is a Root!");
		}
		
		TreeNode ret = this;
		// Climbs until the parent is a root, so it returns the level-1 ancestor, or the node
		// itself if it is already top.
		for(;ret.parent.parent!=null;ret=ret.parent) 
		{}
		return ret;
	}

	public TreeNode getChildAt(int location) 
	{
		return children[location];
	}

	public TreeNode getParent() 
	{
		return parent;
	}

	public TreeNode getPrev() 
	{
		if(isRoot()) 
		{
			throw new Exception("This is a Root!");
		}

		if(hasPrev()) 
		{
			return parent.getChildAt(parent.indexOfChild(this)-1);
		}

		return null;
	}

	public TreeNode getNext() 
	{
		if(isRoot()) 
		{
			throw new Exception("This is a Root!");
		}

		if(hasNext()) 
		{
			return parent.getChildAt(parent.indexOfChild(this)+1);
		}

		return null;
	}

	public TreeNode getFirstChild() 
	{
		if(children.Count==0) 
		{
			throw new Exception("This node has no child!");
		}

		return children[0];
	}

	public TreeNode getLastChild() 
	{
		if(children.Count==0) 
		{
			throw new Exception("This node has no child!");
		}

		return children[children.Count-1];
	}

	public Element getElement() 
	{
		return element;
	}

	public void setElement(Element e) 
	{
		element = e;
	}

	/// <summary>
	/// A root node is never passed to the callback and its children are always walked. A
	/// non-CONTINUE return skips that node's subtree, and any code at or above CONTINUE_PARENT
	/// aborts the whole walk and is returned upward.
	/// </summary>
	public int walkTree(TreeNodeCallback callbackHandler) 
	{
		int ret = 0;
		if (isRoot())
		{
			ret = TreeNodeCallbackConst.CONTINUE;
		}
		else
		{
			ret = callbackHandler.handleTreeNode(this);
		}

		if(ret!=TreeNodeCallbackConst.CONTINUE) 
		{
			return ret;
		}

		for(int i=0, mi=children.Count; i<mi; i++) 
		{
			ret = children[i].walkTree(callbackHandler);
			if(ret>=TreeNodeCallbackConst.CONTINUE_PARENT) 
			{
				return ret;
			}
		}
		return ret;
	}

	/// <summary>
	/// Unlike walkTree, this node itself is never handled. Each child is handled first and
	/// descended into only when the callback returns exactly CONTINUE.
	/// </summary>
	public int walkChildren(TreeNodeCallback callbackHandler) 
	{
		int ret = 0;
		for(int i=0, mi=children.Count; i<mi; i++) 
		{
			ret = callbackHandler.handleTreeNode(children[i]);
			if(ret >= TreeNodeCallbackConst.CONTINUE_PARENT)
			{
				return ret;
			}

			if(ret==TreeNodeCallbackConst.CONTINUE) 
			{
				ret = children[i].walkChildren(callbackHandler);
				if(ret>=TreeNodeCallbackConst.CONTINUE_PARENT)
				{
					return ret;
				}
			}
		}
		return ret;
	}


}
