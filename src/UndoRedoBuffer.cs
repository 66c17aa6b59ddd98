using System.Collections.Generic;

//The states of a list, oldest first; the current one can step back (undo) and forth (redo)
public class UndoRedoBuffer
{
	private const int MaxCount = 100;

	private readonly List<object> _states = new List<object>();
	private int _current = -1;

	public bool CanUndo
	{
		get { return _current > 0; }
	}

	public bool CanRedo
	{
		get { return _current < _states.Count - 1; }
	}

	//A new state drops the ones that were undone
	public void Push(object state)
	{
		_states.RemoveRange(_current + 1, _states.Count - _current - 1);
		_states.Add(state);
		if (_states.Count > MaxCount)
			_states.RemoveAt(0);
		_current = _states.Count - 1;
	}

	public object Undo()
	{
		return _states[--_current];
	}

	public object Redo()
	{
		return _states[++_current];
	}

	public void Clear()
	{
		_states.Clear();
		_current = -1;
	}
}
