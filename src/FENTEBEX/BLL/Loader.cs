using System.Reflection;

namespace FENTEBEX.BLL
{
    /// <summary>
    /// Creates a type of an assembly that is loaded from its file at run time.
    /// </summary>
    public static class Loader
    {
        public static T LoadInstance<T>(string assemblyFile, string typeName, bool ignoreCase)
        {
            return (T)Assembly.LoadFrom(assemblyFile).CreateInstance(typeName, ignoreCase);
        }
    }
}
