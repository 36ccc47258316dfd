/*
 * A parameter of a compiler-made signature: only a name and its ref/out/params kind, with an
 * optional default value; no source declaration stands behind it.
 */
using BindingKind = ParameterDeclarations.Argument.BindingKind;

namespace GeneratedParameters
{
    public class ArgumentInfo : SignatureParameters.TypeReference
    {
        private readonly string name;
        private readonly BindingKind kind;
        private readonly object defaultValue;

        public ArgumentInfo(string name, BindingKind kind)
            : this(name, kind, null)
        {
        }

        public ArgumentInfo(string name, BindingKind kind, object defaultValue)
        {
            this.name = name;
            this.kind = kind;
            this.defaultValue = defaultValue;
        }

        public string GetName()
        {
            return name;
        }

        public BindingKind GetModifiers()
        {
            return kind;
        }

        public BindingKind GetBindingKind()
        {
            return kind;
        }

        public BindingKind y09agIGNjhf()
        {
            return kind;
        }

        public BindingKind GetFlags()
        {
            return kind;
        }
    }
}
