/*
 * Wraps a delegate as an IDisposable and runs it on Dispose when it is set.
 */
using System;
namespace AlviVik.XAMLUtilities
{
	public class Disposable : IDisposable
	{
		public Disposable(Action dispose)
		{
			Dispose = dispose;
		}
		
		public Action Dispose {get;set;}
		void IDisposable.Dispose()
		{
			if (Dispose != null)
				Dispose();
		}
	}
}
