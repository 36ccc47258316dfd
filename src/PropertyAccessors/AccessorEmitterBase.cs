/*
 * Emits a property's accessor methods on a generated type and extends the base access check.
 * EmitAccessorBody takes the name and signature from a source when one is given. Otherwise it
 * derives them from the prefix, where a leading 's' marks a setter with a trailing value
 * parameter, and passes the resulting member to FindDiagnosticSink().
 */
using System;
using System.Runtime.CompilerServices;
using BindingsNamespace = Bindings;

namespace PropertyAccessors
{
    public abstract class AccessorEmitterBase : MemberDeclarations.AttributeSpec
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected AccessorEmitterBase(Emit.Generated.ProxyTypeBase declaringType, Syntax.ExpressionNode expression,
            ModifierFlags.ModifierFlags modifiers, ModifierFlags.ModifierFlags accessModifiers,
            MemberNames.CacheOptions cacheOptions, ItemRegistry.ItemCollection items)
            : base(declaringType, expression, modifiers, accessModifiers, cacheOptions, items)
        {
            ModuleStartup.Initializer.EnsureInitialized();
        }

        /// <summary>
        /// The prefix must be non-empty when no source is given, since its first character tells a
        /// setter ('s') from a getter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void EmitAccessorBody(string prefix, ModelMethods.AttributeBuilderSource source)
        {
            string name;
            ParameterLists.ContextHandle signature;
            ModelMembers.ArrayNode member;
            SignatureParameters.TypeReference[] parameters;
            ModelTypes.TypeInfo[] parameterTypes;

            // A supplied source fixes both name and signature, so the prefix and all setter logic
            // below are skipped.
            if (source != null)
            {
                name = source.NdwaPBBGKFe();
                signature = source.KQba6DhrOSg();
            }
            else
            {
                name = prefix + tYOgkbDfED();
                // When pnegz459GQ is set, the VNC81qbyLr value of GetDeclaredName() and a table string
                // are put in front of the name.
                if (pnegz459GQ)
                {
                    name = string.Concat(GetDeclaredName().VNC81qbyLr, Messages.StringTable.XXj41KveaYT(25006),
                        name);
                }

                // For an EmitHelper a getter keeps the helper's signature unchanged; only a setter
                // is rebuilt from it.
                if (this is DSvpcJoWOVZRIasehkH.EmitHelper)
                {
                    signature = ((DSvpcJoWOVZRIasehkH.EmitHelper)(object)this).GetIndexerParameters();
                    if (prefix[0] == 's')
                    {
                        // With a helper signature of two parameters, both arrays get length 3:
                        // indexes 0 and 1 are copied, and index 2 takes the value argument typed
                        // LihWrgMHvn.
                        parameters = new SignatureParameters.TypeReference[signature.iqp494qclif() + 1];
                        Array.Copy(signature.nC649l0R7qc(), parameters, parameters.Length - 1);
                        parameters[parameters.Length - 1] = new GeneratedParameters.ArgumentInfo(
                            Messages.StringTable.XXj41KveaYT(51178),
                            (ParameterDeclarations.Argument.BindingKind)0);

                        parameterTypes = new ModelTypes.TypeInfo[parameters.Length];
                        Array.Copy(signature.vDN49BcqYP9(), parameterTypes, parameters.Length - 1);
                        parameterTypes[parameters.Length - 1] = LihWrgMHvn;
                        signature = new ResolvedSignatures.ResolvedMethodSignature(parameters, parameterTypes, false);
                    }
                }
                else if (prefix[0] != 's')
                {
                    // Without a helper, a getter takes no parameters and a setter takes exactly
                    // one, of type LihWrgMHvn.
                    signature = Signatures.MethodSignature.Empty;
                }
                else
                {
                    signature = Signatures.MethodSignature.CreateFromTypes(
                        new ModelTypes.TypeInfo[] { LihWrgMHvn });
                }
            }

            member = MemberTables.BindingContext.FindMember(ContainingType.kweelg6FpS(),
                new MemberFilters.FieldAccess(name, 0, MemberKinds.TypeKind.Method, signature,
                    null), (BindingsNamespace.BindingMode)10);
            // Only a non-null member is handed to FindDiagnosticSink() and then reported with code 82.
            if (member != null)
            {
                FindDiagnosticSink().BbP4BXOnDa0(member);
                FindDiagnosticSink().QtI4BKvky1N(82, irVa6s446EH(), Messages.StringTable.XXj41KveaYT(140712),
                    member.GetDiagnosticText());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckMemberAccess()
        {
            if (!base.CheckMemberAccess())
            {
                return false;
            }

            // A false ojL0dB1h9b() is reported with code 3003 and level 1 but does not fail the
            // check; only a failing base check returns false.
            if (!zceao9qtbu6().ojL0dB1h9b())
            {
                FindDiagnosticSink().ltw4BFKZkYI(3003, 1, irVa6s446EH(),
                    Messages.StringTable.XXj41KveaYT(126234),
                    GetDiagnosticText());
            }

            return true;
        }
    }
}
