/*
 * Describes one user-defined operator and checks it before it is emitted, keyed by its Kind, which
 * indexes a static table of name and alias pairs. ShouldEmit reports a diagnostic for modifiers
 * that are not public and static, then defers to the base check. It registers kinds 24 and 25
 * under each other's alias, and checks operand and return types by kind. MarkSpecialName and
 * ResolveOwner adjust emission. The static lookups and GetPairedKind read the shared table, and
 * FormatDetails builds the text passed into ShouldEmit's diagnostics.
 */
using System.Runtime.CompilerServices;
using System.Text;
using App.Visitors;
using EmitSupport;
using ModelTypes;
using MethodDeclarations;
using IteratorMethods;
using Messages;
using ModelMethods;
using ReflectionHelpers;
using ModuleStartup;
using ModelMembers;
using ComparisonSupport;

namespace Metadata.Descriptors
{
    public partial class ElementDescriptor : DescriptorBase
    {
        /// <summary>
        /// Index into kindNames: GetName, GetAlias, DescribeSignature, FormatDetails and every
        /// kind-specific branch of ShouldEmit select their behaviour from this value.
        /// </summary>
        public readonly ElementDescriptor.NodeKind Kind;

        /// <summary>
        /// Built once by the static constructor: 27 rows, each holding the name at index 0 and the
        /// alias at index 1, so a kind's numeric value is its row number.
        /// </summary>
        private static readonly string[][] kindNames;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ElementDescriptor()
        {
            // Runs before any table entry is resolved through StringTable.
            Initializer.EnsureInitialized();
            kindNames = new string[27][];
            kindNames[0] = new string[] { StringTable.XXj41KveaYT(42458), StringTable.XXj41KveaYT(41808) };
            kindNames[1] = new string[] { StringTable.XXj41KveaYT(42464), StringTable.XXj41KveaYT(41838) };
            kindNames[2] = new string[] { StringTable.XXj41KveaYT(42470), StringTable.XXj41KveaYT(41876) };
            kindNames[3] = new string[] { StringTable.XXj41KveaYT(42478), StringTable.XXj41KveaYT(41904) };
            kindNames[4] = new string[] { StringTable.XXj41KveaYT(42486), StringTable.XXj41KveaYT(41932) };
            kindNames[5] = new string[] { StringTable.XXj41KveaYT(42498), StringTable.XXj41KveaYT(41950) };
            // Rows 6 and 8 use the same name key, as do rows 7 and 9. GetName returns equal
            // strings for each pair, and FindAliasByName stops at the lower row.
            kindNames[6] = new string[] { StringTable.XXj41KveaYT(23840), StringTable.XXj41KveaYT(41970) };
            kindNames[7] = new string[] { StringTable.XXj41KveaYT(42452), StringTable.XXj41KveaYT(41996) };
            kindNames[8] = new string[] { StringTable.XXj41KveaYT(23840), StringTable.XXj41KveaYT(41744) };
            kindNames[9] = new string[] { StringTable.XXj41KveaYT(42452), StringTable.XXj41KveaYT(41772) };
            kindNames[10] = new string[] { StringTable.XXj41KveaYT(42512), StringTable.XXj41KveaYT(42028) };
            kindNames[11] = new string[] { StringTable.XXj41KveaYT(1612), StringTable.XXj41KveaYT(42054) };
            kindNames[12] = new string[] { StringTable.XXj41KveaYT(42518), StringTable.XXj41KveaYT(42080) };
            kindNames[13] = new string[] { StringTable.XXj41KveaYT(42524), StringTable.XXj41KveaYT(42104) };
            kindNames[14] = new string[] { StringTable.XXj41KveaYT(42530), StringTable.XXj41KveaYT(42134) };
            kindNames[15] = new string[] { StringTable.XXj41KveaYT(42536), StringTable.XXj41KveaYT(42162) };
            kindNames[16] = new string[] { StringTable.XXj41KveaYT(42542), StringTable.XXj41KveaYT(42194) };
            kindNames[17] = new string[] { StringTable.XXj41KveaYT(42550), StringTable.XXj41KveaYT(42222) };
            kindNames[18] = new string[] { StringTable.XXj41KveaYT(42558), StringTable.XXj41KveaYT(42252) };
            kindNames[19] = new string[] { StringTable.XXj41KveaYT(42566), StringTable.XXj41KveaYT(42278) };
            kindNames[20] = new string[] { StringTable.XXj41KveaYT(534), StringTable.XXj41KveaYT(42308) };
            kindNames[21] = new string[] { StringTable.XXj41KveaYT(520), StringTable.XXj41KveaYT(42340) };
            kindNames[22] = new string[] { StringTable.XXj41KveaYT(42574), StringTable.XXj41KveaYT(42366) };
            kindNames[23] = new string[] { StringTable.XXj41KveaYT(42582), StringTable.XXj41KveaYT(42412) };
            kindNames[24] = new string[] { StringTable.XXj41KveaYT(61650), StringTable.XXj41KveaYT(40522) };
            kindNames[25] = new string[] { StringTable.XXj41KveaYT(61534), StringTable.XXj41KveaYT(40496) };
            kindNames[26] = new string[] { StringTable.XXj41KveaYT(61678), StringTable.XXj41KveaYT(148254) };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Accept(NodeVisitor visitor)
        {
            // Double dispatch: the visitor's overload for ElementDescriptor is chosen at compile
            // time, so visitors handle operators without type tests.
            visitor.Visit(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteDefinition(EmitContext context, AttributeBuilderSource source, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            // When the attribute in the context equals the registry's ninth slot, MarkSlot09Attribute
            // handles it and the base rewrite is skipped entirely. All other attributes go through
            // the base implementation.
            if (CustomAttributeBase.op_Equality(context.swqH7Nq0Kw, registry.AttributeSlot09))
            {
                this.MarkSlot09Attribute();
                return;
            }

            base.WriteDefinition(context, source, data, registry);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldEmit()
        {
            ModifierFlags.ModifierFlags publicStatic = ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.STATIC;
            // The mask test needs both flags set: a method that is public but not static still
            // fails. Diagnostic 558 is reported here, but execution continues, so the remaining
            // checks still run and can report more.
            if ((this.gFT8yvuNrQ() & publicStatic) != publicStatic)
            {
                this.FindDiagnosticSink().QtI4BKvky1N(558, this.irVa6s446EH(), StringTable.XXj41KveaYT(148268), this.FormatDetails());
            }

            // Only after the base checks pass are the operator-specific rules applied. A base
            // failure returns false without them.
            if (!base.ShouldEmit())
            {
                return false;
            }

            if (this.Body != null)
            {
                // When IsIterator holds, the declaring type is notified through
                // OwnerType.CreateIterator with the current modifiers. DEBUGGER_HIDDEN is then added
                // to those modifiers.
                if (this.Body.IsIterator())
                {
                    OwnerType.CreateIterator(this, this.ContainingType.GetPrimaryPart(), this.gFT8yvuNrQ());
                    this.SetModifiers(this.gFT8yvuNrQ() | ModifierFlags.ModifierFlags.DEBUGGER_HIDDEN);
                }

                if (this.FindModule().GetCompilerSettings().WriteMetadataOnly)
                {
                    this.Body = null;
                }
            }

            // Kinds 24 and 25 are paired: each registers this descriptor under the other's alias,
            // so both members of the pair can find each other.
            if (this.Kind == (ElementDescriptor.NodeKind)25)
            {
                this.ContainingType.nXfeu6NeXF().AddAlias(this, ElementDescriptor.GetAlias((ElementDescriptor.NodeKind)24), this.Parameters);
            }
            else if (this.Kind == (ElementDescriptor.NodeKind)24)
            {
                this.ContainingType.nXfeu6NeXF().AddAlias(this, ElementDescriptor.GetAlias((ElementDescriptor.NodeKind)25), this.Parameters);
            }

            TypeInfo declaringType = this.ContainingType.GetPrimaryPart().Ao0aM9IOQbc();
            TypeInfo returnType = this.zceao9qtbu6();
            // Index 0 is read unconditionally, so every operator reaching this point must have at
            // least one parameter.
            TypeInfo firstParameterType = this.GetParameterTypes()[0];
            TypeInfo firstOperand = firstParameterType;
            // When jZFaqeHDRq0 holds, the comparisons use the type's first generic argument
            // instead. For example, a parameter wrapping the declaring type counts as the
            // declaring type for firstOperand.
            if (firstParameterType.jZFaqeHDRq0())
            {
                firstOperand = BindingHelpers.GetFirstArgument(firstParameterType);
            }

            TypeInfo returnOperand = returnType;
            if (returnType.jZFaqeHDRq0())
            {
                returnOperand = BindingHelpers.GetFirstArgument(returnType);
            }

            if (this.Kind == (ElementDescriptor.NodeKind)24 || this.Kind == (ElementDescriptor.NodeKind)25)
            {
                // Diagnostic 555: after unwrapping, both the parameter and the return are the
                // declaring type itself.
                if (ReferenceEquals(firstOperand, returnOperand) && ReferenceEquals(firstOperand, declaringType))
                {
                    this.FindDiagnosticSink().t754Bqt9pBo(555, this.irVa6s446EH(), StringTable.XXj41KveaYT(148396));
                    return false;
                }

                TypeInfo otherType;
                // otherType is the side that is not the declaring type. The return side is tested
                // first, and otherType keeps the raw, unwrapped type. If neither side involves the
                // declaring type, 556 is reported.
                if (ReferenceEquals(declaringType, returnType) || ReferenceEquals(declaringType, returnOperand))
                {
                    otherType = firstParameterType;
                }
                else if (ReferenceEquals(declaringType, firstParameterType) || ReferenceEquals(declaringType, firstOperand))
                {
                    otherType = returnType;
                }
                else
                {
                    this.FindDiagnosticSink().t754Bqt9pBo(556, this.irVa6s446EH(), StringTable.XXj41KveaYT(148624));
                    return false;
                }

                // The remaining checks all reject otherType: type code 17 gives 1964, and
                // PsY4ast5FQX gives 552.
                if (otherType.TypeCode() == (FieldDescriptor.FieldTypeCode)17)
                {
                    this.FindDiagnosticSink().QtI4BKvky1N(1964, this.irVa6s446EH(), StringTable.XXj41KveaYT(148760), this.FormatDetails());
                    return false;
                }

                if (otherType.PsY4ast5FQX())
                {
                    this.FindDiagnosticSink().QtI4BKvky1N(552, this.irVa6s446EH(), StringTable.XXj41KveaYT(148908), this.FormatDetails());
                    return false;
                }

                // When YlP4aRMsmrR is false, the two euk4aFneaEN relation checks below are skipped
                // and the operator is accepted.
                if (!otherType.YlP4aRMsmrR())
                {
                    return true;
                }

                // Checked in both directions: with declaringType first and true, failure reports
                // 553; with otherType first and false, it reports 554.
                if (TypeInfo.euk4aFneaEN(declaringType, otherType, true))
                {
                    this.FindDiagnosticSink().QtI4BKvky1N(553, this.irVa6s446EH(), StringTable.XXj41KveaYT(149058), this.FormatDetails());
                    return false;
                }

                if (TypeInfo.euk4aFneaEN(otherType, declaringType, false))
                {
                    this.FindDiagnosticSink().QtI4BKvky1N(554, this.irVa6s446EH(), StringTable.XXj41KveaYT(149198), this.FormatDetails());
                    return false;
                }

                return true;
            }

            if (this.Kind == (ElementDescriptor.NodeKind)16 || this.Kind == (ElementDescriptor.NodeKind)17)
            {
                // Kinds 16 and 17 require the first parameter to be exactly the declaring type,
                // with no unwrapping. The second parameter's type, read through Parameters, must
                // have type code 7. Anything else reports 564.
                if (ReferenceEquals(firstParameterType, declaringType) && this.Parameters.vDN49BcqYP9()[1].TypeCode() == (FieldDescriptor.FieldTypeCode)7)
                {
                    return true;
                }

                this.FindDiagnosticSink().t754Bqt9pBo(564, this.irVa6s446EH(), StringTable.XXj41KveaYT(149344));
                return false;
            }

            // A count of 1 from Parameters selects the single-operand rules. Any other count
            // falls through to the two-operand check at the end.
            if (this.Parameters.iqp494qclif() == 1)
            {
                if (this.Kind == (ElementDescriptor.NodeKind)2 || this.Kind == (ElementDescriptor.NodeKind)3)
                {
                    // For kinds 2 and 3, the return must be the declaring type or satisfy
                    // euk4aFneaEN against it (448). The raw first parameter must be exactly the
                    // declaring type (559), which makes the 562 check below always pass for these
                    // kinds.
                    if (!ReferenceEquals(returnType, declaringType) && !TypeInfo.euk4aFneaEN(returnType, declaringType, false))
                    {
                        this.FindDiagnosticSink().t754Bqt9pBo(448, this.irVa6s446EH(), StringTable.XXj41KveaYT(149620));
                        return false;
                    }

                    if (!ReferenceEquals(firstParameterType, declaringType))
                    {
                        this.FindDiagnosticSink().t754Bqt9pBo(559, this.irVa6s446EH(), StringTable.XXj41KveaYT(149826));
                        return false;
                    }
                }

                // Every single-operand kind needs its unwrapped operand to be the declaring type.
                // Otherwise 562 is reported.
                if (!ReferenceEquals(firstOperand, declaringType))
                {
                    this.FindDiagnosticSink().t754Bqt9pBo(562, this.irVa6s446EH(), StringTable.XXj41KveaYT(149966));
                    return false;
                }

                // Kinds 4 and 5 also require a return type code of 1, reporting 215 otherwise.
                // Other single-operand kinds are accepted here.
                if ((this.Kind == (ElementDescriptor.NodeKind)4 || this.Kind == (ElementDescriptor.NodeKind)5) && returnType.TypeCode() != (FieldDescriptor.FieldTypeCode)1)
                {
                    this.FindDiagnosticSink().t754Bqt9pBo(215, this.irVa6s446EH(), StringTable.XXj41KveaYT(150102));
                    return false;
                }

                return true;
            }

            // Two-operand rule: the operator is accepted if either unwrapped operand is the
            // declaring type. The second parameter is read only when the first does not match, so
            // it must exist at index 1.
            if (ReferenceEquals(firstOperand, declaringType))
            {
                return true;
            }

            TypeInfo secondOperand = this.GetParameterTypes()[1];
            if (secondOperand.jZFaqeHDRq0())
            {
                secondOperand = BindingHelpers.GetFirstArgument(secondOperand);
            }

            if (ReferenceEquals(secondOperand, declaringType))
            {
                return true;
            }

            // Neither operand matched, so diagnostic 563 is reported.
            this.FindDiagnosticSink().t754Bqt9pBo(563, this.irVa6s446EH(), StringTable.XXj41KveaYT(150214));
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool MarkSpecialName()
        {
            // The flags are added only when the base step succeeds. A base failure leaves
            // methodAttributes unchanged and returns false.
            bool flag = !base.MarkSpecialName();
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                // SpecialName and HideBySig are ORed in, so flags already set by the base call are
                // kept.
                this.methodAttributes |= System.Reflection.MethodAttributes.SpecialName | System.Reflection.MethodAttributes.HideBySig;
                result = true;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ArrayNode ResolveOwner(out ArrayNode owner, ref bool handled)
        {
            // Both the out value and the result are always null.
            owner = null;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetName(ElementDescriptor.NodeKind kind)
        {
            // No range check: a kind outside 0–26 throws IndexOutOfRangeException.
            return ElementDescriptor.kindNames[(int)kind][0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FindNameByAlias(object alias)
        {
            int i = 0;
            while (i < ElementDescriptor.kindNames.Length)
            {
                // A linear scan with string equality, returning the first matching row. A
                // non-string argument throws InvalidCastException at the cast. An unmatched alias
                // returns null.
                bool flag = ElementDescriptor.kindNames[i][1] == (string)alias;
                if (flag)
                {
                    return ElementDescriptor.kindNames[i][0];
                }

                i++;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAlias(ElementDescriptor.NodeKind kind)
        {
            // Same indexing rule as GetName, but returns the alias column.
            return ElementDescriptor.kindNames[(int)kind][1];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FindAliasByName(object name)
        {
            int i = 0;
            while (i < ElementDescriptor.kindNames.Length)
            {
                // Mirrors FindNameByAlias, but matches the name column. Because rows 6/8 and 7/9
                // share names, it can only ever return the alias of row 6 or 7 for those names.
                bool flag = ElementDescriptor.kindNames[i][0] == (string)name;
                if (flag)
                {
                    return ElementDescriptor.kindNames[i][1];
                }

                i++;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementDescriptor.NodeKind? FindKindByAlias(object alias)
        {
            for (int i = 0; i < ElementDescriptor.kindNames.Length; i++)
            {
                bool flag = ElementDescriptor.kindNames[i][1] == (string)alias;
                if (flag)
                {
                    // The row index becomes the kind, so a match in row 24 yields NodeKind 24. The
                    // byte cast holds because the table has 27 rows.
                    return new ElementDescriptor.NodeKind?((ElementDescriptor.NodeKind)((byte)i));
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElementDescriptor.NodeKind GetPairedKind()
        {
            ElementDescriptor.NodeKind kind = this.Kind;
            // Kinds pair off as 4↔5, 18↔19, 20↔21 and 22↔23. For example, Kind 20 returns 21.
            bool flag = kind == (ElementDescriptor.NodeKind)4;
            ElementDescriptor.NodeKind result;
            if (flag)
            {
                result = (ElementDescriptor.NodeKind)5;
            }
            else
            {
                bool flag2 = kind == (ElementDescriptor.NodeKind)5;
                if (flag2)
                {
                    result = (ElementDescriptor.NodeKind)4;
                }
                else
                {
                    switch (kind)
                    {
                        case (ElementDescriptor.NodeKind)18:
                            return (ElementDescriptor.NodeKind)19;
                        case (ElementDescriptor.NodeKind)19:
                            return (ElementDescriptor.NodeKind)18;
                        case (ElementDescriptor.NodeKind)20:
                            return (ElementDescriptor.NodeKind)21;
                        case (ElementDescriptor.NodeKind)21:
                            return (ElementDescriptor.NodeKind)20;
                        case (ElementDescriptor.NodeKind)22:
                            return (ElementDescriptor.NodeKind)23;
                        case (ElementDescriptor.NodeKind)23:
                            return (ElementDescriptor.NodeKind)22;
                    }

                    // Any unpaired kind returns 27, which is one past the last table row, so
                    // passing it to GetName or GetAlias would throw.
                    result = (ElementDescriptor.NodeKind)27;
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DescribeSignature()
        {
            string text = base.DescribeSignature();
            // Only kinds 24 and 25 add extra text: the string from row 1's name key, followed by
            // ITwao3EdAre of GetReturnType.
            bool flag = this.Kind == (ElementDescriptor.NodeKind)24 || this.Kind == (ElementDescriptor.NodeKind)25;
            if (flag)
            {
                text = text + StringTable.XXj41KveaYT(42464) + this.GetReturnType().ITwao3EdAre();
            }

            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string FormatDetails()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Two different format strings are used. Kinds 24 and 25 pass a third argument, taken
            // from LihWrgMHvn when it is set and from returnTypeSyntax otherwise.
            bool flag = this.Kind != (ElementDescriptor.NodeKind)24 && this.Kind != (ElementDescriptor.NodeKind)25;
            if (flag)
            {
                stringBuilder.AppendFormat(StringTable.XXj41KveaYT(150402), this.ContainingType.GetDiagnosticText(), ElementDescriptor.GetName(this.Kind));
            }
            else
            {
                stringBuilder.AppendFormat(StringTable.XXj41KveaYT(150358), this.ContainingType.GetDiagnosticText(), ElementDescriptor.GetName(this.Kind), (this.LihWrgMHvn == null) ? this.returnTypeSyntax.GetDiagnosticText() : this.LihWrgMHvn.GetDiagnosticText());
            }

            // The text from Parameters.Ve74bLaDPPq is always appended after the formatted prefix.
            // ShouldEmit passes this result into diagnostics 558, 1964, 552, 553 and 554.
            stringBuilder.Append(this.Parameters.Ve74bLaDPPq());
            return stringBuilder.ToString();
        }
    }
}
