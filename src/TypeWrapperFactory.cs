/*
 * The interface methods a class or struct declaration still has to implement. Create gathers the
 * methods of every interface the declaration lists; FindInterfaceMethod looks a method up by
 * name, parameter count and (for explicit implementations) interface, and ImplementMethod also
 * records the match, so what remains afterwards is what the declaration failed to implement.
 */
using System.Collections.Generic;
using ModelTypes;
using ModelMethods;

public class TypeWrapperFactory
{
    private readonly List<AttributeBuilderSource> methods = new List<AttributeBuilderSource>();
    private readonly List<AttributeBuilderSource> implemented = new List<AttributeBuilderSource>();

    /// <summary>
    /// Null when the declaration lists no interface with methods.
    /// </summary>
    public static TypeWrapperFactory Create(Emit.Generated.ProxyTypeBase type)
    {
        if (type.ChildTypes == null)
        {
            return null;
        }
        TypeWrapperFactory result = new TypeWrapperFactory();
        foreach (TypeInfo childType in type.ChildTypes)
        {
            if (childType == null || !childType.IsInterface() || childType.GetMembers() == null)
            {
                continue;
            }
            foreach (ModelMembers.ArrayNode member in childType.GetMembers())
            {
                AttributeBuilderSource method = member as AttributeBuilderSource;
                if (method != null)
                {
                    result.methods.Add(method);
                }
            }
            System.Type runtimeType = childType.GetSystemType();
            if (runtimeType != null && !(runtimeType is System.Reflection.Emit.TypeBuilder) && !runtimeType.ContainsGenericParameters && runtimeType.GetType().Namespace != typeof(System.Reflection.Emit.TypeBuilder).Namespace)
            {
                result.runtimeMethods.AddRange(runtimeType.GetMethods());
            }
        }
        return result.methods.Count == 0 && result.runtimeMethods.Count == 0 ? null : result;
    }

    /// <summary>
    /// The first pending method named name whose parameter count matches method's and, when
    /// interfaceType is given, that belongs to it; a second match comes back in ambiguous.
    /// optional tells whether the match was already implemented by an earlier declaration.
    /// </summary>
    public AttributeBuilderSource FindInterfaceMethod(string name, TypeInfo interfaceType, Generated.Emit.MethodEmitter method, out AttributeBuilderSource ambiguous, ref bool optional)
    {
        AttributeBuilderSource found = null;
        ambiguous = null;
        int count = method.Owner.GetParameters().iqp494qclif();
        foreach (AttributeBuilderSource candidate in methods)
        {
            if (candidate.GetName() != name || candidate.KQba6DhrOSg().iqp494qclif() != count)
            {
                continue;
            }
            if (interfaceType != null && !ReferenceEquals(candidate.GetDeclaringType(), interfaceType))
            {
                continue;
            }
            if (found == null)
            {
                found = candidate;
            }
            else if (ambiguous == null)
            {
                ambiguous = candidate;
            }
        }
        if (found != null && implemented.Contains(found))
        {
            optional = true;
        }
        return found;
    }

    /// <summary>
    /// Looks the method up as FindInterfaceMethod does and records the match as implemented. An
    /// explicit implementation only ever matches its own interface.
    /// </summary>
    public AttributeBuilderSource ImplementMethod(string name, TypeInfo interfaceType, Generated.Emit.MethodEmitter method, bool isExplicit, out AttributeBuilderSource ambiguous, ref bool optional)
    {
        AttributeBuilderSource found = FindInterfaceMethod(name, isExplicit ? interfaceType : null, method, out ambiguous, ref optional);
        if (found != null && !implemented.Contains(found))
        {
            implemented.Add(found);
        }
        return found;
    }
    /// <summary>
    /// The methods of the listed interfaces that are run-time types (imported ones, whose member
    /// table lists no methods), for the methods the compiler declares for itself; and those of
    /// them implemented so far.
    /// </summary>
    private readonly List<System.Reflection.MethodInfo> runtimeMethods = new List<System.Reflection.MethodInfo>();
    private readonly List<System.Reflection.MethodInfo> runtimeImplemented = new List<System.Reflection.MethodInfo>();

    /// <summary>
    /// The interface method a method the compiler declares for itself (the members of an
    /// iterator class) implements, recorded as implemented: the method of that name with the same
    /// return and parameter types, of interfaceType when it is given; where the name (a
    /// string-table name) finds none, the first such method not yet implemented.
    /// </summary>
    public System.Reflection.MethodInfo ImplementGenerated(string name, TypeInfo interfaceType, System.Type returnType, System.Type[] parameterTypes, bool anyName)
    {
        System.Type face = interfaceType == null ? null : interfaceType.GetSystemType();
        System.Reflection.MethodInfo found = null;
        foreach (System.Reflection.MethodInfo candidate in runtimeMethods)
        {
            if (face != null && candidate.DeclaringType != face)
            {
                continue;
            }
            if (candidate.ReturnType != returnType)
            {
                continue;
            }
            System.Reflection.ParameterInfo[] parameters = candidate.GetParameters();
            bool same = parameters.Length == parameterTypes.Length;
            for (int i = 0; same && i < parameters.Length; i++)
            {
                same = parameters[i].ParameterType == parameterTypes[i];
            }
            if (!same)
            {
                continue;
            }
            if (candidate.Name == name)
            {
                found = candidate;
                break;
            }
            if (anyName && found == null && !runtimeImplemented.Contains(candidate))
            {
                found = candidate;
            }
        }
        if (found != null && !runtimeImplemented.Contains(found))
        {
            runtimeImplemented.Add(found);
        }
        return found;
    }
}
