/*
 * A declared type parameter (the T of class C<T>): its name, variance, constraints, the model
 * type (TreeNode) that stands for it, and the GenericTypeParameterBuilder it is emitted through.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using TypeInfo = ModelTypes.TypeInfo;
using TreeModel;
using VarianceAndAddressFlags;

namespace TypeParameterDeclarations
{
    public class CallNode : MemberModel.CacheBackend, TypeDefinitions.FieldSource
    {
        /// <summary>
        /// 0 invariant, 1 covariant (out), 2 contravariant (in).
        /// </summary>
        private readonly int variance;
        /// <summary>
        /// Constraint clause, null when the parameter has none.
        /// </summary>
        private object constraints;
        private GenericTypeParameterBuilder builder;
        public TreeNode Type;

        public CallNode(string name, Context.SourceLocation location, int variance, object constraints)
        {
            this.name = name;
            this.location = location;
            this.variance = variance;
            this.constraints = constraints;
        }

        /// <summary>
        /// A fresh declaration with the same name, variance and constraints, for a generated
        /// method that needs its own copy.
        /// </summary>
        public CallNode Clone(object context)
        {
            return new CallNode(name, location, variance, constraints);
        }

        public int GetVariance()
        {
            return variance;
        }

        /// <summary>
        /// True for a covariant or contravariant parameter, whose uses need checking.
        /// </summary>
        public bool IsVariant()
        {
            return variance != 0;
        }

        /// <summary>
        /// False when the parameter's constraints lead back to itself.
        /// </summary>
        public bool HasAcyclicConstraints(MemberContexts.VisitContext context)
        {
            return Type == null || !Type.LinksContain(Type);
        }

        public object qRpoVHnTpV()
        {
            return constraints;
        }

        /// <summary>
        /// The declaration itself, where diagnostics about it point.
        /// </summary>
        public MemberModel.CacheBackend GetDeclaration()
        {
            return this;
        }

        /// <summary>
        /// Makes the model type that stands for the parameter inside declaringType.
        /// </summary>
        public void Create(TypeInfo declaringType, TypeContainers.ArrayType parent)
        {
            if (Type == null)
            {
                Type = new TreeNode(declaringType, 0, this, MemberFlags.None, default(EmitFlags), null);
                Type.SetName(name);
            }
            Parent = (object)parent as MemberModel.CacheBackend;
        }

        public void SetBuilder(GenericTypeParameterBuilder value)
        {
            builder = value;
            // Uses of the parameter in signatures and bodies stand for its builder.
            if (Type != null)
            {
                Type.SetMetaInfo(value);
            }
        }

        /// <summary>
        /// True when the parameter agrees with the one it redeclares (same variance).
        /// </summary>
        public bool AgreesWithInherited(Emit.Generated.ProxyTypeBase owner, CallNode inherited)
        {
            return inherited == null || inherited.variance == variance;
        }

        /// <summary>
        /// Variance check of a use of the parameter: a use in a position of the opposite sign
        /// is reported.
        /// </summary>
        public void Apply(MemberContexts.VisitContext context, EmitFlags flags)
        {
            if (variance == 0 || (int)flags == 0 || (int)flags == variance)
            {
                return;
            }
            Sinks.DiagnosticSink sink = FindDiagnosticSink();
            if (sink != null)
            {
                sink.d674BBhS6IS(this);
            }
        }

        /// <summary>
        /// Writes the variance onto the builder once all parameters are defined.
        /// </summary>
        public void ANvolrDrEW()
        {
            if (builder == null)
            {
                return;
            }
            if (variance == 1)
            {
                builder.SetGenericParameterAttributes(GenericParameterAttributes.Covariant);
            }
            else if (variance == 2)
            {
                builder.SetGenericParameterAttributes(GenericParameterAttributes.Contravariant);
            }
        }

        public override AttributeTargets GetAttributeTargets()
        {
            return AttributeTargets.GenericParameter;
        }

        public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            builder.SetCustomAttribute((ConstructorInfo)constructor.GetConstructor(), data);
        }

        public override string ToString()
        {
            return name;
        }

        // As a definition (FieldSource) a type parameter is a plain named type: not nullable,
        // static, sealed or abstract, without rank, arguments, parent, element type or members.

        TypeDefinitions.IDescriptor TypeDefinitions.FieldSource.Descriptor()
        {
            return ParameterDescriptor.Instance;
        }

        bool TypeDefinitions.FieldSource.IsNullable()
        {
            return false;
        }

        bool TypeDefinitions.FieldSource.IsStatic()
        {
            return false;
        }

        bool TypeDefinitions.FieldSource.IsSealed()
        {
            return false;
        }

        bool TypeDefinitions.FieldSource.IsAbstract()
        {
            return false;
        }

        bool TypeDefinitions.FieldSource.IsComImport()
        {
            return false;
        }

        bool TypeDefinitions.FieldSource.I2Zaox1gQlR()
        {
            return false;
        }

        bool TypeDefinitions.FieldSource.UnjaosJJmqj()
        {
            return false;
        }

        bool TypeDefinitions.FieldSource.sfSaoLNIOUS()
        {
            return false;
        }

        /// <summary>
        /// Declared in source, never imported.
        /// </summary>
        bool TypeDefinitions.FieldSource.IsCompiledFromSource()
        {
            return true;
        }

        object TypeDefinitions.FieldSource.GetOrigin()
        {
            return FindModule();
        }

        string TypeDefinitions.FieldSource.Suffix()
        {
            return name;
        }

        int TypeDefinitions.FieldSource.Rank()
        {
            return 0;
        }

        TreeNode[] TypeDefinitions.FieldSource.Arguments()
        {
            return TreeNode.EmptyNodes;
        }

        TreeNode[] TypeDefinitions.FieldSource.GetDeclaredTypeParameters()
        {
            return TreeNode.EmptyNodes;
        }

        /// <summary>
        /// The interface constraints (the model type's links).
        /// </summary>
        System.Collections.Generic.IList<TypeInfo> TypeDefinitions.FieldSource.GetInterfaces()
        {
            return Type == null || Type.Links() == null ? TypeInfo.EmptyArray : Type.Links();
        }

        TreeNode[] TypeDefinitions.FieldSource.GetTypeParameters()
        {
            return TreeNode.EmptyNodes;
        }

        TypeInfo TypeDefinitions.FieldSource.GetBuilderType()
        {
            return null;
        }

        TypeInfo TypeDefinitions.FieldSource.Parent()
        {
            return null;
        }

        TypeInfo TypeDefinitions.FieldSource.ElementType()
        {
            return null;
        }

        string TypeDefinitions.FieldSource.FullName()
        {
            return name;
        }

        AttributeUsageAttribute TypeDefinitions.FieldSource.GetAttributeUsage(ComparisonSupport.CustomAttributeBase attribute)
        {
            return null;
        }

        bool TypeDefinitions.FieldSource.IsAssignableFrom(TypeDefinitions.IDescriptor descriptor)
        {
            return ReferenceEquals(descriptor, ParameterDescriptor.Instance);
        }

        /// <summary>
        /// A type parameter declares no members: its table is the shared empty one.
        /// </summary>
        void TypeDefinitions.FieldSource.Bind(TypeInfo target, bool strict, ref MemberTables.BindingContext context)
        {
            context = MemberTables.BindingContext.Empty;
        }

        AssemblyHandles.AssemblyHandle TypeDefinitions.FieldSource.Assembly()
        {
            return null;
        }

        bool TypeDefinitions.FieldSource.IsInternalsVisibleTo(AssemblyHandles.AssemblyHandle assembly)
        {
            return false;
        }

        bool DefinitionAttributes.ICustomAttributes.IsReadOnly()
        {
            return false;
        }

        ObsoleteAttribute DefinitionAttributes.ICustomAttributes.GetObsolete()
        {
            return null;
        }

        bool? DefinitionAttributes.ICustomAttributes.GetFlag()
        {
            return null;
        }

        /// <summary>
        /// Nothing is read from attributes, so there is nothing to drop or re-read; both hand the
        /// constraint clause back to the next Create.
        /// </summary>
        void DefinitionAttributes.ICustomAttributes.Reset()
        {
            Type = null;
        }

        void DefinitionAttributes.ICustomAttributes.Refresh()
        {
            Type = null;
        }

        /// <summary>
        /// Type parameters carry no value facts of their own.
        /// </summary>
        private sealed class ParameterDescriptor : TypeDefinitions.IDescriptor
        {
            public static readonly ParameterDescriptor Instance = new ParameterDescriptor();

            public bool IsEmpty()
            {
                return false;
            }

            public bool IsPrimitive()
            {
                return false;
            }

            public bool IsCompatible(TypeDefinitions.IDescriptor other)
            {
                return ReferenceEquals(other, this);
            }
        }

        // The type parameter's name as written.
        public string NdwaPBBGKFe()
        {
            return GetSimpleName();
        }

        private readonly ItemRegistry.ItemCollection attributes;

        /// <summary>
        /// A type parameter as the parser declares it: its name, its attributes and its variance as
        /// written (null for none).
        /// </summary>
        public CallNode(MemberNames.CacheOptions name, ItemRegistry.ItemCollection attributes, TypeParameterVariance.Resolver variance)
            : this(name.GetName(), name.GetLocation(), variance == null ? 0 : (int)variance.Kind(), null)
        {
            this.attributes = attributes;
        }

        public ItemRegistry.ItemCollection GetAttributes()
        {
            return attributes;
        }

        /// <summary>
        /// The constraint clause written for this parameter (where T : ...).
        /// </summary>
        public void SetConstraints(object clause)
        {
            constraints = clause;
        }
    }
}
