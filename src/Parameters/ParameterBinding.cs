/*
 * The fixed statement as the parser builds it: the declaration of the pointer variables
 * (BindingKind, which checks and emits as App.Traversal.BindingGroup), the body and the place it
 * was written. An array or string initializer is pinned while the body runs: the pointer gets the
 * address of its first element or character (null for a null or empty array), and the pinned
 * locals are cleared after the body. Any other initializer is assigned as in a declaration. The
 * visitor (App.Visitors.NodeVisitor) has a handler for it.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using CodeModel;
using ILWriting;
using TreeCloning;
using FlowAnalysis;

namespace Parameters
{
    public class ParameterBinding : CodeNode
    {
        public class BindingKind : App.Traversal.BindingGroup
        {
            private readonly List<Pinned> pins = new List<Pinned>();

            public BindingKind(Syntax.ExpressionNode type, BindingNodes.BindingNode target) : base(type, target)
            {
            }

            protected override ExpressionModel.Expression2 ResolveMember(Visitation.EmitContext context, BindingNodes.BindingNode node, ExpressionModel.Expression2 value)
            {
                // The initializer is resolved before its type is inspected; a failed resolution
                // yields null, which is passed straight back to the caller.
                ExpressionModel.Expression2 resolved = value.Resolve(context);
                if (resolved == null)
                {
                    return null;
                }
                ModelTypes.TypeInfo element = null;
                // A string pins to its first character, so the element type is the stage's Char; a
                // single-dimension array pins to its element type, and arrays of any other rank
                // leave element null.
                if (resolved.Type.IsString())
                {
                    element = context.GetCursor().GetStage().Char;
                }
                else if (resolved.Type is ArrayTypeProxies.ArrayTypeProxy && ((ArrayTypeProxies.ArrayTypeProxy)resolved.Type).GetRank() == 1)
                {
                    element = ((ArrayTypeProxies.ArrayTypeProxy)resolved.Type).Inner();
                }
                // Only a string or rank-one array assigned to a pointer-typed variable is pinned;
                // every other case goes through the base class as an ordinary declaration with the
                // resolved value.
                if (element == null || !node.Type.IsPointer())
                {
                    return base.ResolveMember(context, node, resolved);
                }
                // The pinned expression is typed as a pointer to the element, so an int[]
                // initializer yields an int* value; it is recorded in pins so Release can clear
                // its local after the body.
                Pinned pinned = new Pinned(resolved, element, PointerTypeProxies.PointerTypeProxy.GetOrCreatePointer(context.GetCursor(), element));
                pins.Add(pinned);
                return base.ResolveMember(context, node, pinned);
            }

            /// <summary>
            /// After the body: the pinned locals no longer hold their objects.
            /// </summary>
            public void Release(ILWriter writer)
            {
                foreach (Pinned pinned in pins)
                {
                    pinned.Release(writer);
                }
            }
        }

        /// <summary>
        /// The address of an array's first element or a string's first character, kept pinned in
        /// a local.
        /// </summary>
        public sealed class Pinned : ExpressionModel.Expression2
        {
            private readonly ExpressionModel.Expression2 operand;
            private readonly ModelTypes.TypeInfo element;
            /// <summary>
            /// Assigned only when Emit runs; Release checks it and emits nothing while it is still
            /// null.
            /// </summary>
            private LocalBuilder local;

            public Pinned(ExpressionModel.Expression2 operand, ModelTypes.TypeInfo element, ModelTypes.TypeInfo pointer)
            {
                this.operand = operand;
                this.element = element;
                Type = pointer;
            }

            public override void Emit(ILWriter writer)
            {
                if (operand.Type.IsString())
                {
                    // The string is kept in a pinned local of the string type; the object's
                    // address (conv.u) is then offset to its character data.
                    local = writer.GetGenerator().DeclareLocal(operand.Type.GetRuntimeType(), true);
                    Label end = writer.DefineLabel();
                    operand.Emit(writer);
                    writer.EmitLocal(OpCodes.Stloc, local);
                    writer.EmitLocal(OpCodes.Ldloc, local);
                    writer.Emit(OpCodes.Conv_U);
                    // The duplicate is consumed by the null test, so a null string leaves 0 on the
                    // stack and skips the offset; otherwise OffsetToStringData is added to reach
                    // the first character.
                    writer.Emit(OpCodes.Dup);
                    writer.Emit(OpCodes.Brfalse, end);
                    writer.Emit(OpCodes.Call, typeof(System.Runtime.CompilerServices.RuntimeHelpers).GetProperty(nameof(System.Runtime.CompilerServices.RuntimeHelpers.OffsetToStringData)).GetGetMethod());
                    writer.Emit(OpCodes.Add);
                    writer.MarkLabel(end);
                    return;
                }
                // An ordinary local holds the array so the operand is evaluated once, while the
                // pinned local is a by-ref to the element type and keeps the array fixed through
                // the reference it holds.
                LocalBuilder array = writer.DeclareLocal(operand.Type);
                local = writer.GetGenerator().DeclareLocal(element.GetRuntimeType().MakeByRefType(), true);
                Label empty = writer.DefineLabel();
                Label done = writer.DefineLabel();
                operand.Emit(writer);
                writer.EmitLocal(OpCodes.Stloc, array);
                writer.EmitLocal(OpCodes.Ldloc, array);
                // A null array, or one whose length (ldlen, narrowed by conv.i4) is zero, goes to
                // empty; for example new int[0] yields a null pointer rather than indexing element
                // 0.
                writer.Emit(OpCodes.Brfalse, empty);
                writer.EmitLocal(OpCodes.Ldloc, array);
                writer.Emit(OpCodes.Ldlen);
                writer.Emit(OpCodes.Conv_I4);
                writer.Emit(OpCodes.Brfalse, empty);
                writer.EmitLocal(OpCodes.Ldloc, array);
                writer.Emit(OpCodes.Ldc_I4_0);
                // ldelema takes the address of element 0; storing it in the pinned by-ref local
                // pins the array, and conv.u turns the reference into the pointer value.
                writer.Emit(OpCodes.Ldelema, element);
                writer.EmitLocal(OpCodes.Stloc, local);
                writer.EmitLocal(OpCodes.Ldloc, local);
                writer.Emit(OpCodes.Conv_U);
                writer.Emit(OpCodes.Br, done);
                writer.MarkLabel(empty);
                // Both paths leave one native unsigned integer on the stack: zero here, the
                // element address on the other path.
                writer.Emit(OpCodes.Ldc_I4_0);
                writer.Emit(OpCodes.Conv_U);
                writer.MarkLabel(done);
            }

            public void Release(ILWriter writer)
            {
                if (local == null)
                {
                    return;
                }
                // The string local takes a null reference, and the by-ref local a zero native
                // integer, so neither still refers to its object.
                if (operand.Type.IsString())
                {
                    writer.Emit(OpCodes.Ldnull);
                }
                else
                {
                    writer.Emit(OpCodes.Ldc_I4_0);
                    writer.Emit(OpCodes.Conv_U);
                }
                writer.EmitLocal(OpCodes.Stloc, local);
            }
        }

        private BindingKind declaration;
        private CodeNode body;

        public ParameterBinding(BindingKind declaration, CodeNode body, Context.SourceLocation location)
        {
            this.declaration = declaration;
            this.body = body;
            Target = location;
        }

        public BindingKind GetDeclaration()
        {
            return declaration;
        }

        public CodeNode GetBody()
        {
            return body;
        }

        public override bool CanApply(Visitation.EmitContext context)
        {
            // The non-short-circuit & evaluates body.CanApply even when the declaration fails.
            return declaration.CanApply(context) & body.CanApply(context);
        }

        protected override bool TryMatch(CanHandleContext matchContext)
        {
            // The declaration is matched first for its effects on the context; only the body's
            // result decides the match.
            declaration.Match(matchContext);
            return body.Match(matchContext);
        }

        public override Reachability.ExpressionNode Transform(Reachability.ExpressionNode state)
        {
            base.Transform(state);
            // Flow state passes through the declaration before the body, as the statement
            // executes.
            return body.Transform(declaration.Transform(state));
        }

        protected override void EmitBody(ILWriter writer)
        {
            // The pinned locals must be assigned before the body runs and cleared only after it,
            // so this order cannot change.
            declaration.Generate(writer);
            body.Generate(writer);
            declaration.Release(writer);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            ParameterBinding copy = (ParameterBinding)target;
            // The declaration is always cloned; the body only when present, otherwise the copy
            // keeps whatever body it already had.
            copy.declaration = (BindingKind)declaration.Clone(cloneContext);
            if (body != null)
            {
                copy.body = body.Clone(cloneContext);
            }
        }
    }
}
