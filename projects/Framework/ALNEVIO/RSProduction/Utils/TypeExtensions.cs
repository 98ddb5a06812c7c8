/*
 * Finds a closed generic method on a type at runtime, for calls whose type arguments are known
 * only as Type objects. GetGenericMethod walks the type's public methods and returns a constructed
 * MethodInfo ready to invoke. When nothing matches, it throws or returns null, depending on
 * complain.
 */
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
            // Matches by name, generic argument count and parameter types, and returns the first
            // hit. Generic method definitions whose constraints reject the type arguments are skipped.
            foreach(MethodInfo method in type.GetMethods()){
                if(method.Name  == name && method.IsGenericMethodDefinition
                    && method.GetGenericArguments().Length == generic_type_args.Length
                    && method.GetParameters().Length == param_types.Length){
                    MethodInfo candidate;
                    try { candidate = method.MakeGenericMethod(generic_type_args); }
                    catch (ArgumentException) { continue; }
                    // Parameter types are compared after substitution, so param_types must hold
                    // concrete types. For example, Foo<T>(T x) with int is found with typeof(int),
                    // not with the generic parameter T.
                    if (candidate.GetParameters().Select(p => p.ParameterType).SequenceEqual(param_types))
                        return candidate;
                }
            }
                    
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
