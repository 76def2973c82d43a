/*
 * Icon view model; the callers shown pass it a resource key as model.
 */
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class IconView : TemplateViewBase
  {
    public IconView()
    {
    }
    public IconView(object model)
      : base(model)
    {
    }
  }
}
