/*
 * A parameter list: the declared parameters (Parameters) with a parallel array of their types
 * (Types, null until resolved). Signatures derive from it; callers read counts, types and
 * parameters through the accessors below.
 */
using System.Text;
using ModelTypes;
using SignatureParameters;

namespace ParameterLists
{
    public abstract class ContextHandle
    {
        protected TypeReference[] Parameters;
        public TypeInfo[] Types;
        /// <summary>
        /// Name shown for the list as a whole; copies keep it.
        /// </summary>
        public string Label;
        /// <summary>
        /// Set for a list that ends in a variable argument list (__arglist).
        /// </summary>
        protected bool hasArglist;

        protected ContextHandle(TypeReference[] parameters, TypeInfo[] types)
        {
            Parameters = parameters ?? new TypeReference[0];
            Types = types;
        }

        public int GetCount()
        {
            return Parameters.Length;
        }

        public int iqp494qclif()
        {
            return GetCount();
        }

        public int GetParameterCount()
        {
            return GetCount();
        }

        public int ParameterCount()
        {
            return GetCount();
        }

        public int Count()
        {
            return GetCount();
        }

        public TypeReference[] GetParameters()
        {
            return Parameters;
        }

        public TypeReference[] nC649l0R7qc()
        {
            return Parameters;
        }

        public TypeInfo[] GetTypes()
        {
            return Types;
        }

        public TypeInfo[] GetParameterTypes()
        {
            return Types;
        }

        /// <summary>
        /// The declared parameters (as Parameters; the signature rebuild casts them to Argument[]).
        /// </summary>
        public TypeReference[] GetArguments()
        {
            return Parameters;
        }

        public TypeInfo[] GetValues()
        {
            return Types;
        }

        public TypeInfo[] GetEntries()
        {
            return Types;
        }

        public TypeInfo[] vDN49BcqYP9()
        {
            return Types;
        }

        public bool IsEmpty()
        {
            return Parameters.Length == 0;
        }

        /// <summary>
        /// The runtime types of the parameters, for Reflection.Emit signatures (by reference for
        /// ref and out parameters).
        /// </summary>
        public System.Type[] GetSystemTypes()
        {
            System.Type[] types = new System.Type[GetCount()];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = Types[i].GetRuntimeType();
                // A ref or out parameter is passed by reference.
                if (i < Parameters.Length && (Parameters[i].y09agIGNjhf() & ParameterDeclarations.Argument.BindingKind.RefOutMask) != 0 && types[i] != null && !types[i].IsByRef)
                {
                    types[i] = types[i].MakeByRefType();
                }
            }
            return types;
        }

        /// <summary>
        /// Position of the parameter with the given name, -1 when there is none.
        /// </summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < Parameters.Length; i++)
            {
                if (Parameters[i].GetName() == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// True when the last parameter takes the remaining arguments (params).
        /// </summary>
        public bool HasVariableArguments()
        {
            return Parameters.Length != 0
                && (Parameters[Parameters.Length - 1].GetModifiers() & ParameterDeclarations.Argument.BindingKind.PARAMS) != 0;
        }

        public bool HasParams()
        {
            return HasVariableArguments();
        }

        /// <summary>
        /// The type of the last parameter (the params array when there is one).
        /// </summary>
        public TypeInfo GetLastParameterType()
        {
            return Types == null || Types.Length == 0 ? null : Types[Types.Length - 1];
        }

        /// <summary>
        /// The list ends in a variable argument list (__arglist), which a call passes as varargs;
        /// a params array is passed as an ordinary argument.
        /// </summary>
        public bool HasParamArray()
        {
            return hasArglist;
        }

        /// <summary>
        /// True when every parameter type is known and none is an open type parameter.
        /// </summary>
        public bool IsClosed()
        {
            if (Types == null)
            {
                return false;
            }
            foreach (TypeInfo type in Types)
            {
                if (type == null || type.IsOpenType())
                {
                    return false;
                }
            }
            return true;
        }

        public void SetArgumentTypes(TypeInfo[] types)
        {
            Types = types;
        }

        public string[] GetNames()
        {
            string[] names = new string[Parameters.Length];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = Parameters[i].GetName();
            }
            return names;
        }

        /// <summary>
        /// A variable argument list (__arglist) makes the call VarArgs; otherwise Standard.
        /// </summary>
        public System.Reflection.CallingConventions GetCallingConvention()
        {
            return hasArglist ? System.Reflection.CallingConventions.VarArgs : System.Reflection.CallingConventions.Standard;
        }

        /// <summary>
        /// A parameter whose type could not be resolved makes the list invalid.
        /// </summary>
        public bool IsInvalid()
        {
            if (Types == null)
            {
                return false;
            }
            foreach (TypeInfo type in Types)
            {
                if (type == null || type.IsInvalid())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The parameter types in parentheses, separated by commas.
        /// </summary>
        public string Ve74bLaDPPq()
        {
            return ToSignatureString();
        }

        public string ToSignatureString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('(');
            for (int i = 0; i < GetCount(); i++)
            {
                if (i != 0)
                {
                    sb.Append(',');
                }
                sb.Append(Types != null && Types[i] != null ? Types[i].ToDisplayString() : Parameters[i].GetName());
            }
            sb.Append(')');
            return sb.ToString();
        }
    }
}
