/*
 * A declared type parameter (the T of class C<T>): its name, variance, constraints, the model
 * type (TreeNode) that stands for it, and the GenericTypeParameterBuilder it is emitted through.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using TypeInfo = Descriptors2.TypeInfo;
using TreeModel;
using JsGdx7KuSjImLkxCiUQ;

namespace DNSL3I6YNCPckk6vM2G
{
    public class CallNode : MemberModel.CacheBackend, EMWBtC2Ae10MjWSPnUc.FieldSource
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

        public int qXCoHtMJ7G()
        {
            return variance;
        }

        /// <summary>
        /// True for a covariant or contravariant parameter, whose uses need checking.
        /// </summary>
        public bool jgDorbutA7()
        {
            return variance != 0;
        }

        /// <summary>
        /// False when the parameter's constraints lead back to itself.
        /// </summary>
        public bool DQxo3YafGO(Reflection2.VisitContext context)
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
        public MemberModel.CacheBackend otqaoqdLy6d()
        {
            return this;
        }

        /// <summary>
        /// Makes the model type that stands for the parameter inside declaringType.
        /// </summary>
        public void Create(TypeInfo declaringType, ApJBE7dUI6rwduyLZNQ.ArrayType parent)
        {
            if (Type == null)
            {
                Type = new TreeNode(declaringType, 0, this, MemberFlags.None, default(EmitFlags), null);
                Type.SetName(name);
            }
            Parent = (object)parent as MemberModel.CacheBackend;
        }

        public void CeIoYp8eu0(GenericTypeParameterBuilder value)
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
        public bool EY9SS4PGph(Emit.Generated.ProxyTypeBase owner, CallNode inherited)
        {
            return inherited == null || inherited.variance == variance;
        }

        /// <summary>
        /// Variance check of a use of the parameter: a use in a position of the opposite sign
        /// is reported.
        /// </summary>
        public void Apply(Reflection2.VisitContext context, EmitFlags flags)
        {
            if (variance == 0 || (int)flags == 0 || (int)flags == variance)
            {
                return;
            }
            Sinks.DiagnosticSink sink = Tkx8iTinMg();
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

        public override void WriteDefinition(EmitSupport.EmitContext attribute, Metadata2.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            builder.SetCustomAttribute((ConstructorInfo)constructor.GetConstructor(), data);
        }

        public override string ToString()
        {
            return name;
        }

        // As a definition (FieldSource) a type parameter is a plain named type: not nullable,
        // static, sealed or abstract, without rank, arguments, parent, element type or members.

        EMWBtC2Ae10MjWSPnUc.IDescriptor EMWBtC2Ae10MjWSPnUc.FieldSource.Descriptor()
        {
            return ParameterDescriptor.Instance;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.IsNullable()
        {
            return false;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.IsStatic()
        {
            return false;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.IsSealed()
        {
            return false;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.IsAbstract()
        {
            return false;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.f56aoKfHBtL()
        {
            return false;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.I2Zaox1gQlR()
        {
            return false;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.UnjaosJJmqj()
        {
            return false;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.sfSaoLNIOUS()
        {
            return false;
        }

        /// <summary>
        /// Declared in source, never imported.
        /// </summary>
        bool EMWBtC2Ae10MjWSPnUc.FieldSource.xKaa6NSYxL8()
        {
            return true;
        }

        object EMWBtC2Ae10MjWSPnUc.FieldSource.OUAaoEJemg7()
        {
            return WQja61UN5vD();
        }

        string EMWBtC2Ae10MjWSPnUc.FieldSource.Suffix()
        {
            return name;
        }

        int EMWBtC2Ae10MjWSPnUc.FieldSource.Rank()
        {
            return 0;
        }

        TreeNode[] EMWBtC2Ae10MjWSPnUc.FieldSource.Arguments()
        {
            return TreeNode.EmptyNodes;
        }

        TreeNode[] EMWBtC2Ae10MjWSPnUc.FieldSource.EwJaoAW9YEo()
        {
            return TreeNode.EmptyNodes;
        }

        /// <summary>
        /// The interface constraints (the model type's links).
        /// </summary>
        System.Collections.Generic.IList<TypeInfo> EMWBtC2Ae10MjWSPnUc.FieldSource.GetInterfaces()
        {
            return Type == null || Type.Links() == null ? TypeInfo.EmptyArray : Type.Links();
        }

        TreeNode[] EMWBtC2Ae10MjWSPnUc.FieldSource.GetTypeParameters()
        {
            return TreeNode.EmptyNodes;
        }

        TypeInfo EMWBtC2Ae10MjWSPnUc.FieldSource.GetBuilderType()
        {
            return null;
        }

        TypeInfo EMWBtC2Ae10MjWSPnUc.FieldSource.Parent()
        {
            return null;
        }

        TypeInfo EMWBtC2Ae10MjWSPnUc.FieldSource.ElementType()
        {
            return null;
        }

        string EMWBtC2Ae10MjWSPnUc.FieldSource.FullName()
        {
            return name;
        }

        AttributeUsageAttribute EMWBtC2Ae10MjWSPnUc.FieldSource.GetAttributeUsage(ComparisonSupport.CustomAttributeBase attribute)
        {
            return null;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.IsAssignableFrom(EMWBtC2Ae10MjWSPnUc.IDescriptor descriptor)
        {
            return ReferenceEquals(descriptor, ParameterDescriptor.Instance);
        }

        /// <summary>
        /// A type parameter declares no members: its table is the shared empty one.
        /// </summary>
        void EMWBtC2Ae10MjWSPnUc.FieldSource.Bind(TypeInfo target, bool strict, ref O1ijN5Tl4jIwuC7wf63.BindingContext context)
        {
            context = O1ijN5Tl4jIwuC7wf63.BindingContext.Empty;
        }

        NtnMs8JYFVbcWofXY8V.AssemblyHandle EMWBtC2Ae10MjWSPnUc.FieldSource.Assembly()
        {
            return null;
        }

        bool EMWBtC2Ae10MjWSPnUc.FieldSource.IJGaoQrjje9(NtnMs8JYFVbcWofXY8V.AssemblyHandle assembly)
        {
            return false;
        }

        bool e2FVNPMyeKI2MNVgxT8.ICustomAttributes.IsReadOnly()
        {
            return false;
        }

        ObsoleteAttribute e2FVNPMyeKI2MNVgxT8.ICustomAttributes.GetObsolete()
        {
            return null;
        }

        bool? e2FVNPMyeKI2MNVgxT8.ICustomAttributes.GetFlag()
        {
            return null;
        }

        /// <summary>
        /// Nothing is read from attributes, so there is nothing to drop or re-read; both hand the
        /// constraint clause back to the next Create.
        /// </summary>
        void e2FVNPMyeKI2MNVgxT8.ICustomAttributes.Reset()
        {
            Type = null;
        }

        void e2FVNPMyeKI2MNVgxT8.ICustomAttributes.Refresh()
        {
            Type = null;
        }

        /// <summary>
        /// Type parameters carry no value facts of their own.
        /// </summary>
        private sealed class ParameterDescriptor : EMWBtC2Ae10MjWSPnUc.IDescriptor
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

            public bool IsCompatible(EMWBtC2Ae10MjWSPnUc.IDescriptor other)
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
        public CallNode(eDFXroMjh9sgJBrG4ao.CacheOptions name, ItemRegistry.ItemCollection attributes, Resolution5.Resolver variance)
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
