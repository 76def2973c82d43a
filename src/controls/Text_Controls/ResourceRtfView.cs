/*
 * Serves RTF text from a string resource, looked up by name in a resource manager. Both properties
 * are marked as affecting Rtf, so changing either one affects the text.
 */
using System;
using System.Resources;
using System.Text;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class ResourceRtfView: RtfView
  {
    private ResourceManager resourceManager;
    [DependentProperty("Rtf")]
    public ResourceManager ResourceManager
    {
      get
      {
        return resourceManager;
      }
      set
      {
        this.UpdatePropertyValue(ref resourceManager, value);
      }
    }
    private String resourceName;
    [DependentProperty("Rtf")]
    public String ResourceName
    {
      get
      {
        return resourceName;
      }
      set
      {
        this.UpdatePropertyValue(ref resourceName, value);
      }
    }
    public override string Rtf
    {
      get
      {
        // Returns null when either the manager or the name is missing, and GetString also returns
        // null when no resource has that name.
        if (ResourceManager != null && ResourceName != null)
        {
          return ResourceManager.GetString(ResourceName);
        }
        return null;
      }
    }
  }
}
