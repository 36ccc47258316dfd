/*
 * Defines and checks the members of a generated proxy type during emission. CanEmitMembers walks
 * the base types in ChildTypes, defines the owner and then the child nodes in two passes, and
 * finally calls CollectMemberNames. CollectMemberNames sets hasUnnamedMember and lastMemberName,
 * which ApplyAssemblyAttributes later reads to decide whether to attach a default-member
 * attribute. VerifyMembers runs after definition and issues warnings for unimplemented or
 * unassigned members before deferring to the base class.
 */
using System;
using System.Collections.Generic;
using TypeContainers;
using AttributeModel;
using AttributeRecords;
using MemberDeclarations;
using MemberTables;
using CilModel;
using CodeWrapping;
using Configuration;
using ModelTypes;
using Dynamic.Conversion;
using TypeDefinitions;
using EmitSupport;
using DefinitionAttributes;
using InterfaceModel;
using VarianceAndAddressFlags;
using Markers;
using MemberModel;
using Messages;
using ModelMethods;
using TypeParameterVariance;
using Serialization;
using ModelMembers;
using StructuralComparers;
using MemberKinds;
using DSvpcJoWOVZRIasehkH;
using EventDeclarations;
using TypeResolution;
using Wrappers;

namespace Emit.Generated
{
    public abstract partial class ProxyTypeBase : ArrayType, FieldSource, ICustomAttributes
    {
        /// <summary>
        /// Returns false only when a generic base type still contains an unresolved type on a
        /// non-imported type. Returns true early when defining the owner completes this type;
        /// otherwise it returns true after all members are defined.
        /// </summary>
        protected virtual bool CanEmitMembers()
        {
            if (ChildTypes != null)
            {
                TypeInfo[] childTypes = ChildTypes;
                for (int index = 0; index < childTypes.Length; index++)
                {
                    TypeInfo childType = childTypes[index];
                    // Null entries are skipped here, and they also end the duplicate scan below.
                    if (childType == null)
                    {
                        continue;
                    }
                    // An interface base is defined before it is visited, so its descendants exist
                    // when they are visited against this type.
                    InterfaceTypeDefinition interfaceDefinition = childType.GetDefinition() as InterfaceTypeDefinition;
                    if (interfaceDefinition != null)
                    {
                        interfaceDefinition.Define();
                    }
                    childType.VisitDescendants(this, GetLocation());
                    if (childType.GetGenericArgumentCount() > 0)
                    {
                        // Generic bases are resolved immediately. The cast below throws
                        // InvalidCastException if such an entry is not a ConstructedType.
                        Resolver.Resolve(childType, EmitFlags.Immediate, this);
                        if (((ConstructedType)childType).ContainsUnresolvedType() && !IsImported())
                        {
                            Reporter().ReportErrorTwoArgs(1966, GetLocation(), StringTable.Lookup(27854), ToDisplayString(), childType.ToDisplayString());
                            return false;
                        }
                    }
                    // Only interface bases are checked for duplicates.
                    if (!childType.IsInterface())
                    {
                        continue;
                    }
                    // Scans only the entries before the current one and stops at the current entry
                    // or at a null, so each pair is compared once and reported at the later entry.
                    // For example, with [A, B, A2] where A2 equals A: at index 2, A matches and is
                    // reported, B does not match, and the scan stops at A2.
                    TypeInfo[] earlierTypes = ChildTypes;
                    for (int other = 0; other < earlierTypes.Length; other++)
                    {
                        TypeInfo earlier = earlierTypes[other];
                        if (ReferenceEquals(earlier, childType) || earlier == null)
                        {
                            break;
                        }
                        if (ArrayEquality.ListComparer.CollectionsEqual(childType, earlier))
                        {
                            Reporter().ReportErrorArgs(695, GetLocation(), StringTable.Lookup(27956), new string[] { ToDisplayString(), earlier.ToDisplayString(), childType.ToDisplayString() });
                        }
                    }
                }
                // For an interface, every member of Parent is registered, but only when ChildTypes
                // is non-null.
                if (Kind == TypeKind.Interface)
                {
                    foreach (TypeInfo member in Parent.GetMembers())
                    {
                        MemberRegistry().Register(member);
                    }
                }
            }

            if (Owner != null)
            {
                if (activeMember != null)
                {
                    Owner.VisitDescendants(this, activeMember.GetSourceLocation());
                    // A sealed owner is reported at the active member's source location, not at
                    // the type's.
                    if (ShouldCheckOwner() && Owner.IsSealedType())
                    {
                        Reporter().ReportError(698, activeMember.GetSourceLocation(), StringTable.Lookup(28168), Owner.ToDisplayString());
                    }
                }
                MethodDefinition ownerDefinition = Owner.GetDefinition() as MethodDefinition;
                if (ownerDefinition != null)
                {
                    ownerDefinition.Define();
                    // If defining the owner already completed this type, the rest of the member
                    // definition is skipped.
                    if (IsComplete())
                    {
                        return true;
                    }
                }
            }

            // Only structs and classes get a type wrapper.
            if (Kind == TypeKind.Struct || Kind == TypeKind.Class)
            {
                typeWrapper = TypeWrapperFactory.Create(this);
            }

            // The count is read once, so nodes added to childNodes during Define are not visited
            // by either pass.
            int count = childNodes.Count;
            // Early attribute specs are defined first so that they are in place before any other
            // member is defined. A failure is rethrown as a ConfigurationException that carries
            // the failing spec.
            for (int i = 0; i < count; i++)
            {
                AttributeSpec spec = childNodes[i] as AttributeSpec;
                if (spec != null && spec.IsEarly)
                {
                    try
                    {
                        spec.Define();
                    }
                    catch (Exception ex)
                    {
                        throw new ConfigurationException((CacheBackend)spec, ex);
                    }
                }
            }
            // The second pass skips the early specs defined above and any nested ArrayType nodes,
            // then defines everything else in list order.
            for (int i = 0; i < count; i++)
            {
                AttributeSpec spec = childNodes[i] as AttributeSpec;
                if (spec != null && spec.IsEarly)
                {
                    continue;
                }
                if (childNodes[i] is ArrayType)
                {
                    continue;
                }
                try
                {
                    childNodes[i].Define();
                }
                catch (Exception ex)
                {
                    throw new ConfigurationException(childNodes[i], ex);
                }
            }

            if (HasDefaultMembers())
            {
                AddDefaultMembers();
            }
            // Runs after every member is defined, because it reads the bound nodes of Parent.
            CollectMemberNames();
            // Reported at warning level 3 rather than as an error.
            if (IsSealed() && !AllowsSealing())
            {
                Reporter().ReportWithLevel(659, 3, GetLocation(), StringTable.Lookup(28316), ToDisplayString());
            }
            if (Kind == TypeKind.Interface && ChildTypes != null)
            {
                MemberRegistry().RegisterType(Parent);
            }
            return true;
        }

        /// <summary>
        /// Considers only nodes whose declaring type is Parent. The first name found is stored in
        /// lastMemberName, and each later node with a different name gets error 668 at its own
        /// location. If the binding context returns null, both fields are left untouched.
        /// </summary>
        private void CollectMemberNames()
        {
            IList<ArrayNode> nodes = BindingContext.CollectNodes(Parent, BindingContext.DefaultMode, true);
            if (nodes == null)
            {
                return;
            }
            string memberName = null;
            foreach (ArrayNode node in nodes)
            {
                if (!ReferenceEquals(node.GetDeclaringType(), Parent))
                {
                    continue;
                }
                // Set to true as soon as one node declared by Parent exists, regardless of its
                // name.
                hasUnnamedMember = true;
                if (memberName == null)
                {
                    lastMemberName = memberName = node.GetMemberName();
                }
                else if (node.GetMemberName() != memberName)
                {
                    // The cast requires the node's source to be an EmitHelper.
                    Reporter().ReportErrorNoArgs(668, ((EmitHelper)node.GetSource()).GetLocation(), StringTable.Lookup(28480));
                }
            }
        }

        /// <summary>
        /// Depends on hasUnnamedMember from CollectMemberNames, so it must run after
        /// CanEmitMembers. It does nothing if the owner has no default-member attribute source.
        /// </summary>
        private void ApplyAssemblyAttributes()
        {
            if (!hasUnnamedMember)
            {
                return;
            }
            AttributeBuilderSource source = GetOwner().GetWellKnownAttributes().DefaultMember.Get();
            if (source == null)
            {
                return;
            }
            // Builds the attribute blob: the default member name as a string, followed by a null
            // entry.
            BinaryBufferWriter writer = new BinaryBufferWriter();
            writer.WriteString(GetDefaultMemberName());
            writer.WriteNull();
            List<System.Reflection.Assembly> referencedAssemblies;
            // Assemblies that the blob refers to are returned through the out list and added to
            // the owner's references, so the emitted attribute can be resolved.
            Builder.SetCustomAttribute((System.Reflection.ConstructorInfo)source.GetConstructor(), writer.ToArray(out referencedAssemblies));
            GetOwner().AddAssemblyReferences(referencedAssemblies);
        }

        /// <summary>
        /// Warnings are produced only for a non-imported primary definition at warning level 3 or
        /// higher. base.VerifyMembers always runs, even when these checks are skipped.
        /// </summary>
        public override void VerifyMembers()
        {
            if (!IsImported() && Context().GetOptions().WarningLevel >= 3 && ReferenceEquals(this, PrimaryDefinition()))
            {
                // Structs and final types never mark their non-private members virtual; those
                // members are skipped entirely.
                bool skipVirtual = Kind == TypeKind.Struct || IsFinalType();
                foreach (CacheBackend member in childNodes)
                {
                    // Attribute markers are handled separately: an unimplemented one triggers
                    // warning 67 unless the primary definition suppresses warnings, and no other
                    // check applies to it.
                    if (member is AttributeMarker)
                    {
                        if (!member.IsImplemented() && !PrimaryDefinition().SuppressesWarnings())
                        {
                            Reporter().ReportWithLevel(67, 3, member.GetLocation(), StringTable.Lookup(28730), member.ToDisplayString());
                        }
                        continue;
                    }
                    // A non-private member is either skipped or marked virtual. Private members go
                    // straight to the accessor checks below.
                    if ((member.GetModifiers() & ModifierFlags.ModifierFlags.AccessibilityMask) != ModifierFlags.ModifierFlags.PRIVATE)
                    {
                        if (skipVirtual)
                        {
                            continue;
                        }
                        member.MarkVirtual();
                    }
                    AccessorMethod accessor = member as AccessorMethod;
                    if (accessor == null)
                    {
                        continue;
                    }
                    // An unimplemented accessor gets warning 414 if it is generated and warning
                    // 169 if it is not, then its checks end.
                    if (!member.IsImplemented())
                    {
                        if (PrimaryDefinition().SuppressesWarnings())
                        {
                            continue;
                        }
                        if ((member.Flags & CacheBackend.EntryFlags.Generated) != 0)
                        {
                            Reporter().ReportWithLevel(414, 3, member.GetLocation(), StringTable.Lookup(28870), member.ToDisplayString());
                        }
                        else
                        {
                            Reporter().ReportWithLevel(169, 3, member.GetLocation(), StringTable.Lookup(28792), member.ToDisplayString());
                        }
                        continue;
                    }
                    if ((accessor.Flags & CacheBackend.EntryFlags.Generated) != 0)
                    {
                        continue;
                    }
                    // The remaining check applies only to non-generated, implemented accessors
                    // that have no implementation object, and only at warning level 4.
                    if (Context().GetOptions().WarningLevel < 4)
                    {
                        continue;
                    }
                    if (accessor.GetImplementation() != null)
                    {
                        continue;
                    }
                    if (PrimaryDefinition().SuppressesWarnings())
                    {
                        continue;
                    }
                    // Builds the default-value text: the wrapped value's source text if one
                    // exists, a fixed string for reference types, and otherwise null. Text that
                    // exists is enclosed in a prefix and a suffix before being passed to warning
                    // 649.
                    ValueNode value = CallEmitter.WrapValue(accessor.GetReturnType(), accessor.GetLocation());
                    string defaultText;
                    if (value != null)
                    {
                        defaultText = value.ToSourceText();
                    }
                    else if (TypeInfo.IsReferenceType(accessor.GetReturnType()))
                    {
                        defaultText = StringTable.Lookup(1300);
                    }
                    else
                    {
                        defaultText = null;
                    }
                    if (defaultText != null)
                    {
                        defaultText = string.Concat(StringTable.Lookup(29000), defaultText, StringTable.Lookup(29008));
                    }
                    Reporter().ReportWithLevelTwoArgs(649, 4, accessor.GetLocation(), StringTable.Lookup(29014), accessor.ToDisplayString(), defaultText);
                }
            }
            base.VerifyMembers();
        }
    }
}
