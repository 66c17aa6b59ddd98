using System;
using System.Collections.Generic;
using UnityEngine;

//Keeps released copies of a prefab under a pool root and hands them out again
public class ItemPooler<T> where T : Component
{
	public Action<T> onReleaseObject;

	protected Transform _poolRoot;
	protected T _prefab;
	protected int _maxPoolCount;
	protected Stack<T> _pool = new Stack<T>();

	public static P Create<P>(Transform poolRoot, T prefab, int maxPoolCount) where P : ItemPooler<T>, new()
	{
		P pooler = new P();
		pooler._poolRoot = poolRoot;
		pooler._prefab = prefab;
		pooler._maxPoolCount = maxPoolCount;
		pooler.OnAwake();
		return pooler;
	}

	//Fills the pool up to its size, so that later lists take copies without making them
	public static void StartPooling(ItemPooler<T> pooler)
	{
		while (pooler._pool.Count < pooler._maxPoolCount)
		{
			pooler._Store(pooler._Make());
		}
	}

	protected virtual void OnAwake()
	{
	}

	public T GetObject(Transform parent)
	{
		T item = _pool.Count > 0 ? _pool.Pop() : _Make();
		item.transform.parent = parent;
		item.gameObject.SetActive(true);
		return item;
	}

	public void ReleaseObject(T item)
	{
		if (item == null || _pool.Contains(item))
			return;

		if (onReleaseObject != null)
			onReleaseObject(item);

		if (_pool.Count < _maxPoolCount)
			_Store(item);
		else
			UnityEngine.Object.Destroy(item.gameObject);
	}

	private T _Make()
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(_prefab.gameObject);
		go.SetActive(false);
		return go.GetComponent<T>();
	}

	private void _Store(T item)
	{
		item.gameObject.SetActive(false);
		item.transform.parent = _poolRoot;
		_pool.Push(item);
	}
}
