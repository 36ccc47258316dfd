/*
 * Represents a node that takes its type from the document range's result type and reports numbered
 * errors when it is misused. Call-site conversion always reports error 831 and then defers to the
 * base. Diagnostics report either error 1511 or error 1512, depending on whether the option set is
 * closed. After the base emits its body, a result whose type is the module's builtin boxed type is
 * loaded by value and boxed.
 */
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Context;
using Data.Options;
using App.Visitors;
using ExpressionModel;
using ModelTypes;
using ILWriting;
using Flags;

namespace Emit.Expressions
{
    public class ExpressionEmitter : App.Symbols.BoundSymbol
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExpressionEmitter(SourceLocation a) : base(a)
        {
        }

        public ExpressionEmitter(TypeInfo type, SourceLocation a) : base(a) { this.type = type; State = EmitState.Variable; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDisplayName()
        {
            return Messages.StringTable.Get(61392);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 VisitCallSite(OptionSet a)
        {
            // Error 831 is reported every time, but the base result is still returned, so the
            // caller keeps a node to work with.
            a.GetSiblingCursor().Error(831, loc, Messages.StringTable.Get(120636));
            return base.VisitCallSite(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitBody(ILWriter a)
        {
            base.EmitBody(a);
            // This is a reference comparison, so only the exact builtin boxed type descriptor
            // triggers the extra load and box.
            if ((object)type == (object)a.GetEmitContext().GetModule().GetBuiltinTypes().BoxedType)
            {
                TypeInfo b = a.GetCurrentType();
                // Ldobj pops an address and pushes the value stored there, so base.EmitBody must
                // leave an address of type b on the stack; Box then wraps that value as an object.
                a.EmitType(OpCodes.Ldobj, b);
                a.EmitType(OpCodes.Box, b);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ReportDiagnostics(OptionSet a)
        {
            // Exactly one of the two errors is reported on each call: 1511 when the set is closed,
            // 1512 otherwise.
            if (a.IsClosed())
            {
                a.GetSiblingCursor().Error(1511, loc, Messages.StringTable.Get(120736));
            }
            else
            {
                a.GetSiblingCursor().Error(1512, loc, Messages.StringTable.Get(120840));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Bind(OptionSet a)
        {
            base.Bind(a);
            // The type is assigned after base.Bind, so it overrides anything the base set. Bind
            // must run before EmitBody, whose boxing check reads this type.
            type = a.GetDocumentRange().GetResultType();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object AcceptVisitor(NodeVisitor a)
        {
            return a.Visit(this);
        }
    }

}
