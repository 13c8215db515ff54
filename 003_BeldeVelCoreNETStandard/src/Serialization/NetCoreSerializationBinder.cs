/*
 * Newtonsoft binder for type names shared with .NET Framework programs: the Framework's core
 * library "mscorlib" and this runtime's core library are read as each other, and types are
 * written under "mscorlib", so either side can read the other's type names.
 */
using Newtonsoft.Json.Serialization;

namespace BeldeVel.Core.NETStandard.Serialization
{
  public class NetCoreSerializationBinder : DefaultSerializationBinder
  {
    private const string FrameworkCoreLibrary = "mscorlib";
    private static readonly string _coreLibrary = typeof(object).Assembly.GetName().Name;

    public override Type BindToType(string? assemblyName, string typeName)
    {
      if (assemblyName == FrameworkCoreLibrary)
        assemblyName = _coreLibrary;
      return base.BindToType(assemblyName, typeName.Replace(FrameworkCoreLibrary, _coreLibrary));
    }

    public override void BindToName(Type serializedType, out string? assemblyName, out string? typeName)
    {
      base.BindToName(serializedType, out assemblyName, out typeName);
      if (assemblyName == _coreLibrary)
        assemblyName = FrameworkCoreLibrary;
      typeName = typeName?.Replace(_coreLibrary, FrameworkCoreLibrary);
    }
  }
}
