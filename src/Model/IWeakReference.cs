/*
 * Contract for a weak reference that exposes its target and whether the target is still alive.
 */
using System;

namespace AlviVik.XAMLUtilities
{
	public interface IWeakReference
	{
		Object Target { get; }
		bool IsAlive { get; }
	}
}
