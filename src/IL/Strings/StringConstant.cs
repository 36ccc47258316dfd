/*
 * Holds a string literal, or null, from a compiled console expression and emits, serialises and
 * converts it. Emit checks three cases in turn: a null value, a shared empty-string field and a
 * substitution table. If none applies it falls back to a plain Ldstr. Subclasses set Value through
 * the protected setter, so a node's text can be filled in after construction.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using NullLiterals;
using Context;
using ModelTypes;
using ILWriting;
using Dynamic.Conversion;
using Messages;
using ModelFields;
using MemberContexts;
using Serialization;

namespace IL.Strings
{
    internal class StringConstant : ValueNode
    {
        private string _value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected StringConstant(SourceLocation location) : base(location)
        {
        }

        public StringConstant(TypeInfo type, string value, SourceLocation location) : base(location)
        {
            this.type = type;
            _value = value;
        }

        public StringConstant(Pipeline.Stages.PipelineStage stage, string value, SourceLocation location) : this(stage.String, value, location)
        {
        }

        public string Value {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set => _value = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object GetValue()
        {
            return Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string FormatValue()
        {
            // Wraps the text in the same table string on both sides; characters inside Value are
            // not escaped.
            return StringTable.XXj41KveaYT(43450) + Value + StringTable.XXj41KveaYT(43450);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override long GetLongKey()
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Emit(ILWriter writer)
        {
            // A null Value takes its own writer call instead of Ldstr.
            if (Value == null)
            {
                writer.YVUWilSR90();
                return;
            }

            // An empty string is loaded from a static field only when the flag in the writer's
            // settings is set and the writer's current type is not the string type. If the field
            // lookup returns null, it falls through to Ldstr.
            if (Value.Length == 0 && writer.lSmFKBJ91s().FindModule().GetCompilerSettings().Optimize)
            {
                FieldDescriptor stringType = writer.OOvFdisVTf().FUE4Kln6Co9;
                if (!ReferenceEquals(writer.P22F5KW3Rs(), stringType))
                {
                    CallbackHandle emptyField = writer.lSmFKBJ91s().fR0457L91DA().StringEmpty.Get();
                    if (emptyField != null)
                    {
                        writer.NQlW8PKqL2(OpCodes.Ldsfld, emptyField);
                        return;
                    }
                }
            }

            string typeName = Value;
            // When a substitution table exists, the emitted text comes from it. A miss restores
            // the original Value, because the out argument is not used after a failed lookup. With
            // no table the text goes out unchanged.
            if (writer.lSmFKBJ91s().GetResourceStrings() != null && !writer.lSmFKBJ91s().GetResourceStrings().TryGetValue(typeName, out typeName))
            {
                typeName = Value;
            }

            writer.o27W1J3LjQ(OpCodes.Ldstr, typeName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteTo(VisitContext context, BinaryBufferWriter writer, TypeInfo targetType, TypeInfo parameterType)
        {
            // The type signature is written only when the node's type differs from the expected
            // target type, so a reader that expects this type gets just the text.
            if (gQSyyqMeb0 != targetType)
            {
                writer.WriteTypeSignature(gQSyyqMeb0);
            }

            writer.WriteString(Value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsExactType()
        {
            // True only for the null literal; IsNullOrUnset reuses this result.
            return Value == null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNullable()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNullOrUnset()
        {
            return IsExactType();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ValueNode ConvertTo(bool isChecked, TypeInfo targetType)
        {
            // A string never folds into a constant of another type.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ValueNode FindConversion(TypeInfo targetType)
        {
            // A null literal converted to Object yields a new node of the target type; every other
            // case goes to the base lookup.
            if (IsExactType() && targetType.TypeCode() == FieldDescriptor.FieldTypeCode.Object)
            {
                return new LogWriterBase(targetType, fVQyfuNfgR);
            }
            return base.FindConversion(targetType);
        }
    }
}
