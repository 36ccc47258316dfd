/*
 * Attaches custom attributes to Reflection.Emit builders, using attribute types that are resolved
 * lazily and doing nothing when a type or constructor cannot be found. CustomAttributeBase names
 * an attribute class by namespace and type name, resolves it on first use, caches its
 * parameterless constructor and attaches it to any builder kind with the bare prologue blob. The
 * emitter subclasses handle attributes that take an enum or decimal argument: they build the
 * argument blob with BinaryBufferWriter, attach it, then pass the assemblies reported for that
 * blob to the context. AttributeRegistry holds one read-only handle per supported attribute,
 * including the typed emitters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using AttributeModel;
using ComparisonSupport;
using Context;
using CustomAttributeEmission;
using DebuggableEmission;
using DebuggerBrowsableEmission;
using DecimalConstantEmission;
using MemberAttributeWriters;
using ModelMethods;
using ModuleCompilation;
using MemberTables;
using WellKnownTypeLookups;
using ModuleStartup;
using Serialization;
using Signatures;
using StringAttributeWriters;
using Bindings;
using MemberKinds;
using MemberFilters;

namespace AttributeEmission
{
    /// <summary>
    /// Each field is a read-only handle to one attribute type. The plain CustomAttributeBase slots
    /// can only attach the parameterless form, while the fields typed as emitters add methods that
    /// write constructor arguments.
    /// </summary>
    public class AttributeRegistry
    {
        public readonly CustomAttributeBase ParamArrayAttribute;
        public readonly CustomAttributeBase AttributeSlot02;
        public readonly CustomAttributeBase AttributeSlot03;
        public readonly CustomAttributeBase AttributeSlot04;
        public readonly CustomAttributeBase AttributeSlot05;
        public readonly CustomAttributeBase AttributeSlot06;
        public readonly CustomAttributeBase AttributeSlot07;
        public readonly CustomAttributeBase AttributeSlot08;
        public readonly CustomAttributeBase AttributeSlot09;
        public readonly CustomAttributeBase CLSCompliantAttribute;
        public readonly CustomAttributeBase AttributeSlot11;
        public readonly CustomAttributeBase AttributeSlot12;
        public readonly CustomAttributeBase GuidAttribute;
        public readonly CustomAttributeBase AttributeSlot14;
        public readonly CustomAttributeBase AttributeSlot15;
        public readonly CustomAttributeBase AttributeSlot16;
        public readonly CustomAttributeBase AttributeSlot17;
        public readonly CustomAttributeBase AttributeSlot18;
        public readonly CustomAttributeBase AttributeSlot19;
        public readonly CustomAttributeBase ComImportAttribute;
        public readonly CustomAttributeBase AttributeSlot21;
        public readonly CustomAttributeBase AttributeSlot22;
        public readonly CustomAttributeBase AttributeSlot23;
        public readonly CustomAttributeBase AttributeSlot24;
        public readonly CustomAttributeBase AttributeSlot25;
        public readonly CustomAttributeBase AttributeSlot26;
        public readonly CustomAttributeBase AttributeSlot27;
        public readonly CustomAttributeBase AttributeSlot28;
        public readonly CustomAttributeBase AttributeSlot29;
        public readonly CustomAttributeBase AttributeSlot30;
        public readonly CustomAttributeBase AttributeSlot31;
        public readonly CustomAttributeBase AttributeSlot32;
        public readonly CustomAttributeBase AttributeSlot33;
        public readonly CustomAttributeBase AttributeSlot34;
        public readonly DebuggerBrowsableEmitter DebuggerBrowsableEmitter;
        public readonly CustomAttributeBase AttributeSlot36;
        public readonly DebuggableEmitter DebuggableEmitter;
        public readonly CustomAttributeBase AttributeSlot38;
        public readonly CustomAttributeBase AttributeSlot39;
        public readonly MemberAttributeEmitter ModuleEmitter;
        public readonly MethodAttributeEmitter MethodEmitter;
        public readonly StringAttributeEmitter StringEmitter;
        public readonly CustomAttributeBase AttributeSlot43;
        public readonly CustomAttributeBase IsReadOnlyAttribute;
        public readonly CustomAttributeBase IsByRefLikeAttribute;
        public readonly CustomAttributeBase AttributeSlot46;
        public readonly DecimalConstantEmitter DecimalConstantEmitter;
        public readonly CustomAttributeBase StructLayoutAttribute;
        public readonly CustomAttributeBase AttributeSlot49;
        public readonly CustomAttributeBase AttributeSlot50;
        public readonly CustomAttributeBase AttributeSlot51;
        public readonly CustomAttributeBase AttributeSlot52;
        public readonly CustomAttributeBase AttributeSlot53;
        public readonly CustomAttributeBase AttributeSlot54;
        public readonly CustomAttributeBase AttributeSlot55;
        public readonly CustomAttributeBase AttributeSlot56;
        public readonly EmitServices.WellKnownMember DefaultMember = new EmitServices.WellKnownMember();
        public readonly CustomAttributeBase Host;

        /// <summary>
        /// The handles of module that the compiler applies: params arrays (ParamArrayAttribute),
        /// read-only and by-ref-like types (IsReadOnlyAttribute, IsByRefLikeAttribute), dynamic positions,
        /// element names, decimal constants, the debuggable mode and the one that dynamic needs
        /// (Host). No line of the first commit names their types, so each names none: it resolves
        /// to nothing, as an attribute type the references lack, and attaches nothing.
        /// </summary>
        public AttributeRegistry(EmitContext module)
        {
            ParamArrayAttribute = new CustomAttributeBase(module, string.Empty, string.Empty);
            IsReadOnlyAttribute = new CustomAttributeBase(module, string.Empty, string.Empty);
            IsByRefLikeAttribute = new CustomAttributeBase(module, string.Empty, string.Empty);
            ModuleEmitter = new MemberAttributeEmitter(module, string.Empty, string.Empty);
            StringEmitter = new StringAttributeEmitter(module, string.Empty, string.Empty);
            DecimalConstantEmitter = new DecimalConstantEmitter(module, string.Empty, string.Empty);
            DebuggableEmitter = new DebuggableEmitter(module, string.Empty, string.Empty);
            Host = new CustomAttributeBase(module, string.Empty, string.Empty);
        }
    }
}

namespace ComparisonSupport
{
    public class CustomAttributeBase : LazySymbol
    {
        /// <summary>
        /// Stays null until IsAttributeTypeResolved finds the parameterless constructor; if that
        /// lookup fails it remains null and the next call tries again.
        /// </summary>
        protected AttributeBuilderSource AttributeType;

        /// <summary>
        /// Always passes TypeKind.Class, so every handle is looked up as a class by its namespace
        /// and type name; nothing is resolved at construction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CustomAttributeBase(EmitContext emitContext, string namespaceName, string typeName)
                : base(emitContext, TypeKind.Class, namespaceName, typeName) { Initializer.EnsureInitialized(); }

        /// <summary>
        /// Returns the cached source without attempting resolution, so the result is null until
        /// IsAttributeTypeResolved has succeeded once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public AttributeBuilderSource GetAttributeType() { return AttributeType; }

        /// <summary>
        /// Whether the attribute type can be found among the referenced assemblies.
        /// </summary>
        public bool IsInteractive() { return TryResolve(); }

        /// <summary>
        /// The attribute type's full name, for messages.
        /// </summary>
        public string GetDescription() { return GetFullName(); }

        /// <summary>
        /// True only when the resolved symbol of pa is non-null and is the same reference as type;
        /// pa must be a LazySymbol or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public static bool op_Equality(object type, object pa) { return type == (object)((CustomAttributeBase)pa).resolved && ((CustomAttributeBase)pa).resolved != null; }
        /// <summary>
        /// Compares by reference only, returning true whenever type is not the resolved symbol of
        /// pa.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public static bool op_Inequality(object type, object pa) { return !(type == (object)((CustomAttributeBase)pa).resolved); }
        public static bool operator ==(ModelTypes.TypeInfo type, CustomAttributeBase pa) { return op_Equality(type, pa); }
        public static bool operator !=(ModelTypes.TypeInfo type, CustomAttributeBase pa) { return op_Inequality(type, pa); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Always throws NotSupportedException, so instances can be compared only by reference or
        /// through the operators above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj) { throw new System.NotSupportedException(); }


        /// <summary>
        /// Each ApplyTo method attaches the attribute through its parameterless constructor, with
        /// BinaryBufferWriter.Prologue as the whole blob; when the type or constructor cannot be
        /// resolved, the builder is left unchanged and no error is raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyToConstructor(ConstructorBuilder builder)
        {
            if (IsAttributeTypeResolved()) builder.SetCustomAttribute(GetAttributeConstructor(), BinaryBufferWriter.Prologue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyToMethod(MethodBuilder builder)
        {
            if (IsAttributeTypeResolved()) builder.SetCustomAttribute(GetAttributeConstructor(), BinaryBufferWriter.Prologue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyToProperty(PropertyBuilder builder)
        {
            if (IsAttributeTypeResolved()) builder.SetCustomAttribute(GetAttributeConstructor(), BinaryBufferWriter.Prologue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyToField(FieldBuilder builder)
        {
            if (IsAttributeTypeResolved()) builder.SetCustomAttribute(GetAttributeConstructor(), BinaryBufferWriter.Prologue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyToType(TypeBuilder builder)
        {
            if (IsAttributeTypeResolved()) builder.SetCustomAttribute(GetAttributeConstructor(), BinaryBufferWriter.Prologue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyToAssembly(AssemblyBuilder builder)
        {
            if (IsAttributeTypeResolved()) builder.SetCustomAttribute(GetAttributeConstructor(), BinaryBufferWriter.Prologue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyToModule(ModuleBuilder builder)
        {
            if (IsAttributeTypeResolved()) builder.SetCustomAttribute(GetAttributeConstructor(), BinaryBufferWriter.Prologue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyToParameter(ParameterBuilder builder)
        {
            if (IsAttributeTypeResolved()) builder.SetCustomAttribute(GetAttributeConstructor(), BinaryBufferWriter.Prologue);
        }


        /// <summary>
        /// Reached only after IsAttributeTypeResolved returned true, so AttributeType is set here;
        /// the cast is needed because SetCustomAttribute takes a ConstructorInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ConstructorInfo GetAttributeConstructor()
        {
            return (ConstructorInfo)AttributeType.NcX4wliuHOS();
        }


        /// <summary>
        /// Resolves in two steps: TryResolve finds the symbol, then BindingContext.FindMember
        /// looks for a constructor with the empty signature in constructor mode. Only a successful
        /// lookup is cached, so after the first success later calls return true at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsAttributeTypeResolved()
        {
            if (AttributeType != null) return true;
            if (!TryResolve()) return false;
            AttributeType = (AttributeBuilderSource)BindingContext.FindMember(resolved, FieldAccess.Constructor(MethodSignature.Empty), BindingMode.Constructor);
            return AttributeType != null;
        }
    }
}


namespace DebuggerBrowsableEmission
{
    public class DebuggerBrowsableEmitter : CustomAttributeBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DebuggerBrowsableEmitter(EmitContext emitContext, string namespaceName, string typeName)
                : base(emitContext, namespaceName, typeName) { Initializer.EnsureInitialized(); }

        /// <summary>
        /// Writes a blob whose single Int32 argument is the state, so
        /// DebuggerBrowsableState.Collapsed becomes 2 and Never becomes 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyDebuggerBrowsable(FieldBuilder field, DebuggerBrowsableState state)
        {
            // The constructor source comes from the context, not from this instance's
            // AttributeType; when it is null the field gets no attribute.
            AttributeBuilderSource attributeSource = context.fR0457L91DA().DebuggerBrowsableConstructor.Get();
            if (attributeSource == null) return;

            BinaryBufferWriter writer = new BinaryBufferWriter();
            writer.WriteInt32((int)state);
            writer.WriteNull();

            List<Assembly> references;
            field.SetCustomAttribute((ConstructorInfo)attributeSource.NcX4wliuHOS(), writer.ToArray(out references));

            // ToArray also reports the assemblies the written blob depends on, and they are passed
            // to the context only after the attribute has been set.
            context.AddReferencedAssemblies(references);
        }
    }
}

namespace DebuggableEmission
{

    public class DebuggableEmitter : CustomAttributeBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DebuggableEmitter(EmitContext emitContext, string namespaceName, string typeName)
                : base(emitContext, namespaceName, typeName) { Initializer.EnsureInitialized(); }

        /// <summary>
        /// Works through the DebuggableEmitter reached via context.e4Y45ycTSXG() rather than this
        /// instance, and returns without change when that one cannot resolve its type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyDebuggableAttribute(AssemblyBuilder assembly, DebuggableAttribute.DebuggingModes modes)
        {
            DebuggableEmitter registered = context.e4Y45ycTSXG().DebuggableEmitter;
            if (!registered.TryResolve()) return;

            AttributeBuilderSource debugAttribute = null;
            // Scans the constructors found for the resolved target and keeps one whose only
            // parameter is an enum, which selects the overload taking the modes value over
            // constructors of other shapes; if several match, the last one wins.
            foreach (AttributeBuilderSource candidate in (IEnumerable)BindingContext.rhx4luc0fgd(registered.GetTarget(), BindingOptions.bBN4VDSnwgN, true))
            {
                if (candidate.KQba6DhrOSg().iqp494qclif() == 1)
                    if (candidate.KQba6DhrOSg().vDN49BcqYP9()[0].EXT02dbFP2 == TypeKind.Enum)
                        debugAttribute = candidate;
            }

            // Without a single-enum constructor no attribute is written.
            if (debugAttribute == null) return;

            BinaryBufferWriter writer = new BinaryBufferWriter();
            // The flags are written as their combined Int32, so Default | DisableOptimizations is
            // written as 1 + 256 = 257.
            writer.WriteInt32((int)modes);
            writer.WriteNull();

            List<Assembly> references;
            assembly.SetCustomAttribute((ConstructorInfo)debugAttribute.NcX4wliuHOS(), writer.ToArray(out references));

            context.AddReferencedAssemblies(references);
        }
    }
}

namespace DecimalConstantEmission
{

    public class DecimalConstantEmitter : CustomAttributeBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DecimalConstantEmitter(EmitContext emitContext, string namespaceName, string typeName)
                : base(emitContext, namespaceName, typeName) { Initializer.EnsureInitialized(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyDecimalConstantToParameter(ParameterBuilder parameter, decimal value, SourceLocation location)
        {
            // The constructor source is looked up on every call with the caller's location; a null
            // result leaves the parameter unchanged.
            AttributeBuilderSource constructTypeMethod = context.fR0457L91DA().DecimalConstantAttributeConstructor.Resolve(location);
            if (constructTypeMethod == null) return;

            // decimal.GetBits returns lo, mid, hi and a flags word whose bits 16 to 23 hold the
            // scale and whose top bit holds the sign. The writes follow the scale, sign, hi, mid,
            // lo argument order; for 1.5m the bits are 15, 0, 0 and 0x00010000, giving scale 1,
            // sign 0, hi 0, mid 0, lo 15.
            int[] decimalData = decimal.GetBits(value);
            BinaryBufferWriter writer = new BinaryBufferWriter();
            // The byte cast keeps only the low eight bits after the shift, so the sign bit above
            // them is dropped; for -2.25m the flags word 0x80020000 yields 2.
            writer.WriteByte((byte)(decimalData[3] >> 16));
            // An arithmetic shift of the flags word leaves all ones for a negative value, so the
            // byte is 255 for negatives and 0 otherwise.
            writer.WriteByte((byte)(decimalData[3] >> 31));
            writer.WriteUInt32((uint)decimalData[2]);
            writer.WriteUInt32((uint)decimalData[1]);
            writer.WriteUInt32((uint)decimalData[0]);
            writer.WriteNull();

            List<Assembly> references;
            parameter.SetCustomAttribute((ConstructorInfo)constructTypeMethod.NcX4wliuHOS(), writer.ToArray(out references));

            context.AddReferencedAssemblies(references);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyDecimalConstantToField(FieldBuilder field, decimal value, SourceLocation location)
        {
            AttributeBuilderSource constructTypeMethod = context.fR0457L91DA().DecimalConstantAttributeConstructor.Resolve(location);
            if (constructTypeMethod == null) return;

            int[] decimalData = decimal.GetBits(value);
            BinaryBufferWriter writer = new BinaryBufferWriter();
            // The mask keeps only bits 16 to 23 before shifting, so the byte is the scale; for
            // -2.25m the flags word is 0x80020000 and the byte is 2.
            writer.WriteByte((byte)((decimalData[3] & (255 << 16)) >> 16));
            // The arithmetic shift spreads the sign bit and the left shift moves it to bit 7,
            // giving 128 for negatives and 0 otherwise; for -2.25m the mantissa words that follow
            // are hi 0, mid 0, lo 225.
            writer.WriteByte((byte)(decimalData[3] >> 31 << 7));
            writer.WriteUInt32((uint)decimalData[2]);
            writer.WriteUInt32((uint)decimalData[1]);
            writer.WriteUInt32((uint)decimalData[0]);
            writer.WriteNull();

            List<Assembly> references;
            field.SetCustomAttribute((ConstructorInfo)constructTypeMethod.NcX4wliuHOS(), writer.ToArray(out references));

            // As in the other emitters, the assemblies reported by ToArray are handed to the
            // context only after the field has received the attribute.
            context.AddReferencedAssemblies(references);
        }
    }
}
