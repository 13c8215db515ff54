/*
 * Newtonsoft binder for type names shared with .NET Framework programs: either side's core
 * library ("mscorlib" or "System.Private.CoreLib") is read as this runtime's, and types are
 * written under "mscorlib", so either side can read the other's type names.
 */
using Newtonsoft.Json.Serialization;

namespace BeldeVel.Core.NETStandard.Serialization
{
  public class NetCoreSerializationBinder : DefaultSerializationBinder
  {
    private const string FrameworkCoreLibrary = "mscorlib";
    private static readonly string[] _coreLibraries = { FrameworkCoreLibrary, "System.Private.CoreLib" };
    private static readonly string _coreLibrary = typeof(object).Assembly.GetName().Name;

    public override Type BindToType(string? assemblyName, string typeName)
    {
      foreach (var coreLibrary in _coreLibraries)
      {
        if (assemblyName == coreLibrary)
          assemblyName = _coreLibrary;
        typeName = typeName.Replace(coreLibrary, _coreLibrary);
      }
      return base.BindToType(assemblyName, typeName);
    }

    public override void BindToName(Type serializedType, out string? assemblyName, out string? typeName)
    {
      base.BindToName(serializedType, out assemblyName, out typeName);
      if (serializedType.Assembly.GetName().Name == _coreLibrary)
        assemblyName = FrameworkCoreLibrary;
      typeName = typeName?.Replace(_coreLibrary, FrameworkCoreLibrary);
    }
  }
}
