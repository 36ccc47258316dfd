/*
 * Emits a constant field for its owner type and ties it to the expression that supplies the
 * field's value. DefineMembers picks the field attributes, defines the field, wraps the field and
 * its initialiser in a ValueHolder and registers that holder. Decimal fields also get an
 * initialisation stage, and each extra descriptor gets a sibling emitter that shares the same type
 * node. AfterEmit later resolves the holder's expression, and ApplyConstantValue writes the
 * resolved value into the field, so resolution has to happen before the value is applied.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Visitors;
using Data.Options;
using MemberNames;
using Sinks;
using KOXnEBKewMiGJULmyJa;
using Context;
using Naming;
using Checksums;
using Pipeline;
using ConstantFields;
using Rewriting;
using ModelMembers;
using MemberModel;
using Dynamic.Conversion;
using Messages;
using MemberContexts;


namespace DynamicEmit
{
    public partial class ProxyTypeEmitter : ChecksumCalculator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool DefineMembers()
        {
            // The base definition must succeed first; if it fails, no field is defined and the
            // caller gets false.
            if (!base.DefineMembers())
            {
                return false;
            }
            if (!LihWrgMHvn.CanBeConstant())
            {
                ReportField(LihWrgMHvn, irVa6s446EH(), FindDiagnosticSink());
            }

            // Static is always set, and the remaining attribute bits are derived from this
            // member's modifier flags.
            FieldAttributes attributes = FieldAttributes.Static | FieldAccessMapping.FieldAccessMapper.GetFieldAccessAttributes(gFT8yvuNrQ());
            // Decimal cannot be stored as a metadata literal, so a decimal becomes a static
            // read-only field set while the type initialises, and every other type becomes a
            // literal constant.
            if (LihWrgMHvn.TypeCode() == FieldDescriptor.FieldTypeCode.Decimal)
            {
                attributes |= FieldAttributes.InitOnly;
            }
            else
            {
                attributes |= FieldAttributes.Literal;
            }

            uowkVyfRrC = ContainingType.jkIg5r5MKl.DefineField(ynqkdDrjl4(), zceao9qtbu6().gBeaq8ieWFT(), attributes);
            FieldSpec = new ValueHolder(ContainingType.kweelg6FpS(), this, zceao9qtbu6(), uowkVyfRrC, gFT8yvuNrQ(), hPHkrQkWYt);
            ContainingType.nXfeu6NeXF().U4y4lqZM1tn(FieldSpec);
            if ((attributes & FieldAttributes.InitOnly) != 0)
            {
                // Only InitOnly fields, which here means decimals, need a stage that assigns the
                // value when the type initialises.
                ContainingType.GetPrimaryPart().AddFieldInitializer(this, new CompositeStage(this, hPHkrQkWYt, irVa6s446EH()));
            }

            if (ExtraDeclarators == null)
            {
                return true;
            }

            PassthroughNode passthrough = new PassthroughNode(zceao9qtbu6(), uNqWwtTFyI().m7vyGV3LWM());
            foreach (Descriptor descriptor in ExtraDeclarators)
            {
                // Each extra descriptor gets its own emitter that shares the same type node.
                // Virtual is cleared from its modifiers, its reference is renamed to the
                // descriptor's name, and it is defined and added to the list straight away.
                ProxyTypeEmitter emitter = new ProxyTypeEmitter(ContainingType, passthrough, gFT8yvuNrQ() & ~ModifierFlags.ModifierFlags.Virtual, new CacheOptions(descriptor.GetName().Value, descriptor.GetName().Location), YtjaM8i0P6B());
                emitter.hPHkrQkWYt = descriptor.GetInitializer();
                ((NamedReference)emitter.hPHkrQkWYt).Name = descriptor.GetName().Value;
                emitter.DefineMembers();
                ContainingType.GetPrimaryPart().YcEePfJ7lW().Add((CacheBackend)emitter);
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyHolderTransform()
        {
            OptionSet options = new OptionSet((VisitContext)this);
            ((ValueHolder)FieldSpec).Resolve(options);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ApplyConstantValue()
        {
            // Expects the holder to be resolved to a ValueNode already, which AfterEmit ensures. A
            // decimal is passed on together with the field and the source location, because
            // SetConstant cannot store it.
            ValueNode value = ((ValueHolder)FieldSpec).Value as ValueNode;
            if (value.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Decimal)
            {
                FindModule().e4Y45ycTSXG().DecimalConstantEmitter.ApplyDecimalConstantToField(uowkVyfRrC, (decimal)value.GetValue(), value.m7vyGV3LWM());
            }
            else
            {
                uowkVyfRrC.SetConstant(value.GetValue());
            }
            base.ApplyConstantValue();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReportField(object field, SourceLocation location, object sink)
        {
            DiagnosticSink diagnostics = (DiagnosticSink)sink;
            // This check on the field chooses which of two diagnostics is reported, and both carry
            // the field's display text.
            if (((ModelTypes.TypeInfo)field).ftl4aUBG524())
            {
                diagnostics.QtI4BKvky1N(1959, location, StringTable.XXj41KveaYT(42590), ((ArrayNode)field).GetDiagnosticText());
            }
            else
            {
                diagnostics.QtI4BKvky1N(283, location, StringTable.XXj41KveaYT(42684), ((ArrayNode)field).GetDiagnosticText());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Accept(NodeVisitor visitor)
        {
            visitor.Visit(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AfterEmit()
        {
            base.AfterEmit();
            // Resolution runs after the base work, so the holder contains a ValueNode before
            // ApplyConstantValue reads it.
            ApplyHolderTransform();
        }
    }
}
