using System;
using System.Collections.Generic;

/// <summary>
/// Keeps copies of one original, made by create_fn: count up front, more when pop finds none.
/// </summary>
public class CGameObjectpool<T> where T : class
{
	private readonly Stack<T> objects = new Stack<T>();
	private readonly T original;
	private readonly Func<T, T> create_fn;

	public CGameObjectpool(short count, T original, Func<T, T> create_fn)
	{
		this.original = original;
		this.create_fn = create_fn;

		for (int i = 0; i < count; ++i)
			objects.Push(create_fn(original));
	}

	public T pop()
	{
		return objects.Count > 0 ? objects.Pop() : create_fn(original);
	}

	public void push(T obj)
	{
		objects.Push(obj);
	}
}
