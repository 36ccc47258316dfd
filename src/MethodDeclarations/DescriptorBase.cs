/*
 * Base of method-like declarations (operators, constructors, compiler-declared methods): the
 * declared return type, the parameter signature, the body block and the MethodAttributes and
 * MethodBuilder they produce. ShouldEmit runs the checks before definition, MarkSpecialName
 * computes the attributes, and WriteDefinition puts applied attributes on the builder.
 */
using System.Reflection;
using System.Reflection.Emit;
using TypeInfo = ModelTypes.TypeInfo;

namespace MethodDeclarations
{
    public abstract class DescriptorBase : MemberDeclarations.AttributeSpec
    {
        /// <summary>
        /// The body; null for declarations without one.
        /// </summary>
        public Targets.AttributeTarget Body;

        /// <summary>
        /// The return type as written.
        /// </summary>
        protected Syntax.ExpressionNode returnTypeSyntax;

        /// <summary>
        /// The parameters.
        /// </summary>
        public Signatures.MethodSignature Parameters;

        /// <summary>
        /// Filled by MarkSpecialName; kinds add their own bits after the base call.
        /// </summary>
        protected MethodAttributes methodAttributes;

        protected MethodBuilder builder;

        /// <summary>
        /// This declaration as callers bind it; its MethodBase is set once the builder exists.
        /// </summary>
        protected ModelMethods.AttributeBuilderSource spec;

        public ModelMethods.AttributeBuilderSource GetTarget()
        {
            return spec;
        }

        /// <summary>
        /// Set when the attribute that the registry's ninth slot names was applied; that attribute
        /// is recorded here instead of being emitted.
        /// </summary>
        protected bool hasSlot09Attribute;

        protected DescriptorBase(Emit.Generated.ProxyTypeBase owner, Syntax.ExpressionNode returnType, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, Signatures.MethodSignature parameters, ItemRegistry.ItemCollection attributes)
            : base(owner, returnType, modifiers, 0, name, attributes)
        {
            this.returnTypeSyntax = returnType;
            this.Parameters = parameters;
            SetHandler(attributes);
            this.cacheOptions = name;
            this.spec = new ModelMethods.AttributeBuilderSource(this, parameters);
        }

        protected readonly MemberNames.CacheOptions cacheOptions;

        /// <summary>
        /// The parameter types, in order.
        /// </summary>
        public TypeInfo[] GetParameterTypes()
        {
            return Parameters.vDN49BcqYP9();
        }

        /// <summary>
        /// The resolved return type.
        /// </summary>
        public TypeInfo GetReturnType()
        {
            return zceao9qtbu6();
        }

        /// <summary>
        /// The parameters.
        /// </summary>
        public Signatures.MethodSignature GetSignature()
        {
            return Parameters;
        }

        /// <summary>
        /// The method's own type parameters.
        /// </summary>
        public TypeEmit.TypeParameterSet NraaoRYj7Nw()
        {
            return GetGenericArguments();
        }

        /// <summary>
        /// Replaces the body; null leaves the method without one.
        /// </summary>
        public void SetBody(Targets.AttributeTarget block)
        {
            Body = block;
        }

        /// <summary>
        /// The body, as SetBody set it.
        /// </summary>
        public Targets.AttributeTarget GetBodyBlock()
        {
            return Body;
        }

        /// <summary>
        /// The check left pending on the signature: each parameter type and the return type must
        /// be at least as visible as the method. Every bad type is reported; the check is then
        /// recorded as done.
        /// </summary>
        public void cjtaocVBZgf()
        {
            foreach (TypeInfo parameterType in GetParameterTypes())
            {
                if (!HasConsistentAccessibility(parameterType))
                {
                    FindDiagnosticSink().BbP4BXOnDa0(parameterType);
                    FindDiagnosticSink().Error(51, irVa6s446EH(), "{0} {1}", parameterType.MapName(), GetName());
                }
            }
            if (!HasConsistentAccessibility(LihWrgMHvn))
            {
                FindDiagnosticSink().BbP4BXOnDa0(LihWrgMHvn);
                FindDiagnosticSink().Error(50, irVa6s446EH(), "{0} {1}", LihWrgMHvn.MapName(), GetName());
            }
            MarkSignatureChecked();
        }

        /// <summary>
        /// Emits the method. A method without a body (delegate members, extern methods) is
        /// implemented by the runtime; kinds with bodies override this to write their IL.
        /// </summary>
        public virtual void EmitMethodBody()
        {
            ApplyPendingFlags();
            // The parameters get their names and attributes on the builder.
            if (builder != null && Parameters != null)
            {
                Parameters.DefineParameters(this, builder);
            }
            if (Body == null && (methodAttributes & MethodAttributes.Abstract) == 0)
            {
                builder.SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);
            }
            // The body is resolved against the method, its reachability is worked out (as a
            // lambda's body is: the statements that end control record it for their emission), and
            // it is written into its builder; a void body whose end is reached returns there.
            Targets.AttributeTarget block = Body;
            if (block != null && builder != null)
            {
                Visitation.EmitContext context = new Visitation.EmitContext(this, block, zceao9qtbu6());
                if (block.Resolve(context, null))
                {
                    block.VisitNode(default(Reachability.ExpressionNode));
                    ILWriting.ILWriter writer = CreateBuilder(builder.GetILGenerator(), CreateTreeBuilder());
                    block.Emit(writer);
                    writer.MarkReturnLabel();
                    if (zceao9qtbu6().Kind == MemberKinds.TypeKind.Void)
                    {
                        writer.Emit(System.Reflection.Emit.OpCodes.Ret);
                    }
                }
            }
        }

        /// <summary>
        /// The writer the body is written with, over the generator of the method being built.
        /// </summary>
        public virtual ILWriting.ILWriter CreateBuilder(System.Reflection.Emit.ILGenerator generator, TreeBuilding.TreeBuilder tree)
        {
            return new ILWriting.ILWriter(this, generator, Parameters, tree);
        }

        /// <summary>
        /// Refuses a return type that may not be returned: the type is recorded as the related
        /// symbol and the error is reported; the caller then leaves the declaration undefined.
        /// </summary>
        public static void ReportBadReturnType(Context.SourceLocation location, TypeInfo returnType, Sinks.DiagnosticSink sink)
        {
            sink.BbP4BXOnDa0(returnType);
            sink.Error(1599, location, "{0}", returnType.MapName());
        }

        /// <summary>
        /// A declaration with neither a body nor the abstract or extern modifier: the defining
        /// part of a partial method.
        /// </summary>
        public bool IsPartialDefinition()
        {
            return Body == null && (modifiers & (ModifierFlags.ModifierFlags.ABSTRACT | ModifierFlags.ModifierFlags.EXTERN)) == 0;
        }

        public MethodBuilder GetMethodBuilder()
        {
            return builder;
        }

        public void MarkSlot09Attribute()
        {
            hasSlot09Attribute = true;
        }

        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Method;
        }

        public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            builder.SetCustomAttribute(constructor.GetConstructor(), data);
        }

        /// <summary>
        /// Resolves the return type into LihWrgMHvn; false when it names no type. Kinds with a
        /// fixed return type set it themselves.
        /// </summary>
        protected virtual bool LoadState()
        {
            if (LihWrgMHvn == null && returnTypeSyntax != null)
            {
                LihWrgMHvn = returnTypeSyntax.Resolve(SignatureContext(), false);
            }
            return LihWrgMHvn != null && BindParameters();
        }

        /// <summary>
        /// Where the return type is looked up: a generic method's type parameters are in scope of
        /// its signature (their types made once), other methods look in the declaring type.
        /// </summary>
        protected MemberContexts.VisitContext SignatureContext()
        {
            if (genericArguments == null || genericArguments.Count == 0)
            {
                return ContainingType;
            }
            if (genericArguments.ArgumentTypes == null)
            {
                genericArguments.Create(null, 0, ContainingType);
            }
            return this;
        }

        /// <summary>
        /// Resolves the parameters' types with the return type (once; a signature made with its
        /// types keeps them); false when one names no type.
        /// </summary>
        protected bool BindParameters()
        {
            return Parameters == null || Parameters.TryBindModifiers(this);
        }

        /// <summary>
        /// Work left pending until emission (PendingWork's Pending flag); the base has none.
        /// </summary>
        protected virtual bool ApplyPendingFlags()
        {
            return true;
        }

        /// <summary>
        /// The checks before definition; false leaves the declaration undefined.
        /// </summary>
        public virtual bool ShouldEmit()
        {
            return CheckMemberAccess();
        }

        /// <summary>
        /// Computes methodAttributes from the modifiers; false when the declaration cannot be emitted.
        /// </summary>
        protected virtual bool MarkSpecialName()
        {
            MethodAttributes result = MethodAttributes.HideBySig;
            ModifierFlags.ModifierFlags access = modifiers & ModifierFlags.ModifierFlags.AccessibilityMask;
            if (access == ModifierFlags.ModifierFlags.PUBLIC)
            {
                result |= MethodAttributes.Public;
            }
            else if (access == ModifierFlags.ModifierFlags.PROTECTED)
            {
                result |= MethodAttributes.Family;
            }
            else if (access == ModifierFlags.ModifierFlags.INTERNAL)
            {
                result |= MethodAttributes.Assembly;
            }
            else if (access == (ModifierFlags.ModifierFlags.PROTECTED | ModifierFlags.ModifierFlags.INTERNAL))
            {
                result |= MethodAttributes.FamORAssem;
            }
            else
            {
                result |= MethodAttributes.Private;
            }

            if ((modifiers & ModifierFlags.ModifierFlags.STATIC) != 0)
            {
                result |= MethodAttributes.Static;
            }

            if ((modifiers & ModifierFlags.ModifierFlags.ABSTRACT) != 0)
            {
                result |= MethodAttributes.Abstract | MethodAttributes.Virtual;
            }

            if ((modifiers & (ModifierFlags.ModifierFlags.VIRTUAL | ModifierFlags.ModifierFlags.OVERRIDE)) != 0)
            {
                result |= MethodAttributes.Virtual;
            }

            if ((modifiers & (ModifierFlags.ModifierFlags.VIRTUAL | ModifierFlags.ModifierFlags.ABSTRACT)) != 0 && (modifiers & ModifierFlags.ModifierFlags.OVERRIDE) == 0)
            {
                result |= MethodAttributes.NewSlot;
            }

            if ((modifiers & ModifierFlags.ModifierFlags.SEALED) != 0 && (modifiers & ModifierFlags.ModifierFlags.OVERRIDE) != 0)
            {
                result |= MethodAttributes.Final;
            }

            methodAttributes = result;
            return true;
        }

        /// <summary>
        /// The member this declaration implements explicitly, also returned through owner; null
        /// when it implements none. handled is left to the kinds that look further.
        /// </summary>
        protected virtual ModelMembers.ArrayNode ResolveOwner(out ModelMembers.ArrayNode owner, ref bool handled)
        {
            owner = IsExplicitImpl ? ModelMember : null;
            return owner;
        }

        /// <summary>
        /// Defines the MethodBuilder on the declaring type's builder; false when the checks fail.
        /// </summary>
        public virtual bool DefineBuilder()
        {
            if (!LoadState() || !ShouldEmit() || !MarkSpecialName())
            {
                return false;
            }

            if (genericArguments != null && genericArguments.Count > 0)
            {
                // A generic method's parameters become the builder's before its signature, which
                // may use them, is set.
                builder = ContainingType.Builder.DefineMethod(GetName(), methodAttributes);
                genericArguments.BindGenericParameters(builder.DefineGenericParameters(genericArguments.GetNames()));
            }
            System.Type[] clrTypes = Parameters.GetSystemTypes();
            MethodInfo implemented = FindImplementedMember(clrTypes);
            if (builder == null)
            {
                builder = ContainingType.Builder.DefineMethod(GetName(), methodAttributes, zceao9qtbu6().GetSystemType(), clrTypes);
            }
            else
            {
                builder.SetReturnType(zceao9qtbu6().GetSystemType());
                builder.SetParameters(clrTypes);
            }
            // The method is mapped to the interface method it implements, whatever the two names.
            if (implemented != null)
            {
                ContainingType.Builder.DefineMethodOverride(builder, implemented);
            }
            spec.SetInfo(builder);
            spec.SetElementType(LihWrgMHvn);
            spec.SetDeclaringType(ContainingType.Parent);
            spec.SetArity(genericArguments == null ? 0 : genericArguments.Count);
            spec.SetModifiers(modifiers);
            // Calls of the method find it in its type's member table.
            ContainingType.nXfeu6NeXF().U4y4lqZM1tn(spec);
            return true;
        }
    
        /// <summary>
        /// Gives the method its body (SetBody under the name the generated members use).
        /// </summary>
        public void vWDagmd6Acw(Targets.AttributeTarget block)
        {
            SetBody(block);
        }

        /// <summary>
        /// The method's spec, as a call of it names it.
        /// </summary>
        public ModelMethods.AttributeBuilderSource erJagXtyxlC()
        {
            return spec;
        }
            /// <summary>
        /// The interface an explicit implementation names (I of I.M; for an accessor, its
        /// property's); null for other members.
        /// </summary>
        public Syntax.ExpressionNode explicitInterface;

        /// <summary>
        /// For an instance method in a type with interface methods to implement: the interface
        /// method it implements (by its name and signature; one the compiler declares for itself,
        /// COMPILER_GENERATED, may take one of another name), recorded as implemented, with the
        /// attributes an implementation takes (as Generated.Emit.MethodEmitter sets them); null
        /// when it implements none.
        /// </summary>
        protected MethodInfo FindImplementedMember(System.Type[] parameterTypes)
        {
            TypeWrapperFactory pending = ContainingType.GetPendingImplementations();
            if (pending == null || (modifiers & ModifierFlags.ModifierFlags.STATIC) != 0)
            {
                return null;
            }
            if (explicitInterface == null && memberName != null)
            {
                explicitInterface = memberName.ExplicitInterface;
            }
            if (explicitInterface != null && InterfaceType == null)
            {
                InterfaceType = explicitInterface.Resolve(ContainingType, false);
            }
            MethodInfo implemented = pending.ImplementGenerated(GetName(), InterfaceType, zceao9qtbu6().GetSystemType(), parameterTypes, (modifiers & ModifierFlags.ModifierFlags.COMPILER_GENERATED) != 0);
            if (implemented == null)
            {
                return null;
            }
            if ((modifiers & ModifierFlags.ModifierFlags.OVERRIDE) == 0)
            {
                methodAttributes |= MethodAttributes.NewSlot;
            }
            methodAttributes |= MethodAttributes.Virtual | MethodAttributes.HideBySig;
            if ((modifiers & (ModifierFlags.ModifierFlags.ABSTRACT | ModifierFlags.ModifierFlags.VIRTUAL | ModifierFlags.ModifierFlags.OVERRIDE)) == 0)
            {
                methodAttributes |= MethodAttributes.Final;
            }
            return implemented;
        }
    }
}
