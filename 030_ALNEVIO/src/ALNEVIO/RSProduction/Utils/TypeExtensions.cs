using System;
using System.Linq;
using System.Reflection;
namespace ALNEVIO.RSProduction.Utils
{
    public static class TypeExtensions
    {
        public static MethodInfo GetGenericMethod(this Type type, string name,
            Type[] generic_type_args, Type[] param_types,
            bool complain = true)
        {
            // Matches by name and parameter count only, not parameter types, and returns the first
            // hit. MakeGenericMethod throws if that method is not a generic method definition.
            foreach(MethodInfo method in type.GetMethods()){
                if(method.Name  == name && method.GetParameters().Length == param_types.Length)
                    return method.MakeGenericMethod(generic_type_args);
            }
                    
            // When complain is false, no match returns null instead of throwing.
            if (complain)
                throw new Exception(
                    "Could not find a method matching the signature " +
                       type + "." + name + "<" +
                  String.Join(", ",generic_type_args.AsEnumerable()) + ">(" +
                  String.Join(", ", param_types.AsEnumerable()) + ").");
                
            return null;
        }
    }
}
