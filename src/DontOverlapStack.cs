using System.Collections.Generic;

//A stack that holds an item once: putting an item again moves it to the top. Current is the top, the last
//of GetData(); Next and Prev turn the stack round.
public class DontOverlapStack<T> where T : class
{
	private readonly List<T> _items = new List<T>();

	public T Current
	{
		get { return _items.Count > 0 ? _items[_items.Count - 1] : null; }
		set { MoveLast(value); }
	}

	public List<T> GetData()
	{
		return _items;
	}

	//puts the item on the top
	public void MoveLast(T item)
	{
		if (item == null)
			return;
		_items.Remove(item);
		_items.Add(item);
	}

	//puts the item at the bottom
	public void MoveFirst(T item)
	{
		if (item == null)
			return;
		_items.Remove(item);
		_items.Insert(0, item);
	}

	//the top goes to the bottom
	public void Next()
	{
		MoveFirst(Current);
	}

	//the bottom comes to the top
	public void Prev()
	{
		if (_items.Count > 0)
			MoveLast(_items[0]);
	}

	public bool RemoveCurrent()
	{
		if (_items.Count == 0)
			return false;
		_items.RemoveAt(_items.Count - 1);
		return true;
	}
}
