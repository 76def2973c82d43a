/*
 * Identifies a view by a path of view IDs, outermost first, and matches it against other keys by
 * that path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
	public class ViewKey:ResourceKey
	{
		public Object[] Keys { get; set; }
		public ViewKey(params Object[] keys)
		{
			Keys=keys;
		}

		/// <summary>
		/// Walks up the owners of view models and inserts each non-null ViewID at the front. The
		/// walk stops at the first owner that is not a view model.
		/// </summary>
		public ViewKey(IViewModel viewModelRoot)
		{
			object rootOwner=viewModelRoot;
			List<Object> keys=new List<Object>();
			while(viewModelRoot!=null)
			{
				IViewModel viewModel=rootOwner as IViewModel;
				if(viewModel!=null&&viewModel.ViewID!=null)
					keys.Insert(0, viewModel.ViewID);
				if(viewModel==null)
					break;
				rootOwner=viewModel.Owner;
			}
			Keys=keys.ToArray();
		}

		/// <summary>
		/// Hashes only the last key, because Equals requires the last keys to match.
		/// </summary>
		public override int GetHashCode()
		{
			return Keys[Keys.Length-1].GetHashCode();
		}

		/// <summary>
		/// True when this key's entries appear in order within the other key's entries and the
		/// other's last entry equals this key's last entry. For example, {A,C} matches {A,B,C}: A
		/// is found, B is skipped, C is found and is last.
		/// </summary>
		public override bool Equals(object obj)
		{
			ViewKey key=(obj as ViewKey);
			if(key==null)
				return false;
			var mykeys=Keys.GetEnumerator();
			var otherkeys=key.Keys.GetEnumerator();
			mykeys.MoveNext();
			bool done=false;
			object keyToMatch=mykeys.Current;
			while(!done&&otherkeys.MoveNext())
			{
				done=false;
				if(otherkeys.Current.Equals(keyToMatch))
				{
					if(!mykeys.MoveNext())
					{
						if(key.Keys[key.Keys.Length-1].Equals(keyToMatch))
						{
							done=true;
							return true;
						}
					}
					else
						keyToMatch=mykeys.Current;
				}
			}
			return false;
		}

		public override Assembly Assembly
		{
			get { return null; }
		}
	}
}
