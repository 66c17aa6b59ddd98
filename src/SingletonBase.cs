using UnityEngine;

//One component of each kind in the scene; Instance finds it, or makes it when the scene has none.
public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (T)Object.FindObjectOfType(typeof(T));
				if (_instance == null)
				{
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this as T;
		}
		OnAwake();
	}

	private void Start()
	{
		OnStart();
	}

	private void Update()
	{
		OnUpdate();
	}

	protected virtual void OnAwake() {}

	protected virtual void OnStart() {}

	protected virtual void OnUpdate() {}

	protected virtual void OnApplicationQuit() {}
}
