/*
 * Narrows the untyped CreateViewModel to a typed overload: a model of TModelType is cast and
 * passed on, and any other model yields null.
 */
using System;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public abstract class ViewModelFactoryBase<TModelType>: ViewModelFactoryBase
  {
    sealed public override Object CreateViewModel(Object model, IViewModelOwnershipContext context)
    {
      if(model is TModelType)
      {
        return CreateViewModel(context, (TModelType)model);
      }
      return null;
    }
    protected abstract Object CreateViewModel(IViewModelOwnershipContext context, TModelType model);
  }
}
