/*
 * Creates one instance per model root type and registers it in the shared registry when the type
 * is first used; calling the empty EnsureInstance forces that.
 */
namespace AlviVik.XAMLUtilities
{
  public static class ModelRoots<TModelRootType> where TModelRootType : ModelRoot, new()
  {
    public static TModelRootType Instance
    {
      get
      {
        return instance;
      }
    }

    static TModelRootType instance = new TModelRootType();

    static ModelRoots()
    {
      ModelRoots.modelRoots.Add(typeof(TModelRootType), instance);
    }

    public static void EnsureInstance()
    {
    }
  }
}
