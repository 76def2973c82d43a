/*
 * Lets the DataContext choose the binding for a path. When the context implements
 * ICustomizeBindings, its GetBinding supplies the binding; otherwise a plain Binding on Path is
 * used.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace AlviVik.XAMLUtilities
{
  public class CustomizableBinding : MarkupExtension
  {
    public CustomizableBinding(string path)
    {
      Path = path;
    }

    public string Path { get; set; }

    /// <summary>
    /// Shared by every use of this extension instance; each call hands the previous binding to
    /// GetBinding and keeps the one returned.
    /// </summary>
    private BindingBase lastBinding;

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      IProvideValueTarget pvt = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
      FrameworkElement targetObject = pvt.TargetObject as FrameworkElement;
      if (targetObject != null)
      {
        ICustomizeBindings customizeBindings = targetObject.DataContext as ICustomizeBindings;
        if (customizeBindings == null)
          return new Binding(Path).ProvideValue(serviceProvider);
        lastBinding = customizeBindings.GetBinding(Path, lastBinding);
        return lastBinding.ProvideValue(serviceProvider);
      }
      // Without a FrameworkElement target, such as inside a template, the extension returns
      // itself.
      return this;
    }
  }
}
