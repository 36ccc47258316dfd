/*
 * Compiles one piece of interpolated text into a call to a string-formatting method. CompositeNode
 * keeps the start and end literals and, when placeholders exist, a list that alternates
 * placeholders and literal pieces. ParseTemplate must run first. It joins everything into one
 * composite format string and fills the arguments list, which Resolve, Expand, Emit and
 * FindFormatMethod all read. Text without placeholders never builds a call and is emitted as a
 * string constant instead.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace Templating
{
    internal class CompositeNode : ExpressionModel.Expression2
    {
        private readonly Literals.String.StringLiteral startLiteral;

        private readonly Literals.String.StringLiteral endLiteral;

        /// <summary>
        /// Placeholders sit at even indices and literal pieces at odd ones, as the casts in
        /// ParseTemplate require. Null means the text had no placeholders.
        /// </summary>
        private List<ExpressionModel.Expression2> parts;

        /// <summary>
        /// ParseTemplate fills this list. Slot 0 holds the finished format string, followed by one
        /// item per placeholder in order. FindFormatMethod passes it by ref, so overload resolution
        /// may replace it.
        /// </summary>
        private Compilation.NodeList arguments;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CompositeNode(Literals.String.StringLiteral start, List<ExpressionModel.Expression2> items, Literals.String.StringLiteral end)
			{
			ModuleStartup.Initializer.EnsureInitialized();
			startLiteral = start;
			endLiteral = end;
				parts = items;
				// fVQyfuNfgR is copied from the start literal and handed to every node and emitter
				// this class creates.
				fVQyfuNfgR = start.m7vyGV3LWM();
				}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void TransformChildren(TreeCloning.CloneContext context, ExpressionModel.Expression2 target)
        {
            CompositeNode copy = (CompositeNode)target;
            if (parts != null)
            {
                // A fresh list keeps the clone from sharing its parts with the original, and each
                // part is cloned through QYLa6n1wXyt with the same context.
                copy.parts = new List<ExpressionModel.Expression2>();
                foreach (ExpressionModel.Expression2 part in parts)
                    copy.parts.Add(part.QYLa6n1wXyt(context));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExpressionModel.Expression2 Resolve(Data.Options.OptionSet options, ModelTypes.TypeInfo targetType)
        {
            ModelTypes.TypeInfo formattableType = options.GetCursor().LUD45EsaD0V().FormattableStringType.NI14hqvgvcl();
            // When this chain yields no type, Resolve gives null and nothing is bound.
            if (formattableType != null)
            {
                // Wraps formattableType and a string-table name in a binding node over the
                // arguments from ParseTemplate, then resolves that node through TSpy9abYHL.
                ExpressionModel.Expression2 result = new Bindings.BindingNode(new ConditionalNodes.ConditionalNode(new Rewriting.PassthroughNode(formattableType, fVQyfuNfgR), Messages.StringTable.XXj41KveaYT(7920), fVQyfuNfgR), arguments).TSpy9abYHL(options);
                // A conversion is added only when the bound type differs from targetType. A null
                // result is returned unchanged.
                if (result != null && result.Type != targetType)
                {
                    result = BindingSupport.ExpressionBuilder.EmitConversion(options, result, targetType, fVQyfuNfgR);
                }
                return result;
            }
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool HasPlaceholders()
        {
            // Null or empty parts give false. Otherwise the scan stops at the first part that
            // reports placeholders.
            if (parts != null)
            {
                foreach (ExpressionModel.Expression2 part in parts)
                    if (part.HasPlaceholders()) {
						return true;
					}
            }
			return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 VisitCallSite(Data.Options.OptionSet options)
        {
            ModelMethods.AttributeBuilderSource formatMethod = FindFormatMethod(options);
            // Without a matching format method the expansion gives null.
            if(formatMethod == null) return null;
            ExpressionModel.Expression2 writer = new Diagnostics.DiagnosticWriter(fVQyfuNfgR);
            // CreateBound combines the writer and an emitter for the chosen method with the
            // placeholder arguments before the call is built.
            Compilation.NodeList callArguments = Compilation.NodeList.CreateBound(options, arguments, new ExpressionModel.Expression2[] { writer, new Compilation.ArgumentEmitter(formatMethod, fVQyfuNfgR) });
            return CreateCall(options, Messages.StringTable.XXj41KveaYT(103152), callArguments);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 ParseTemplate(Data.Options.OptionSet options)
        {
            string text;
            if (parts is null)
            {
                // Without parts the start literal is the whole text, so the list holds only the
                // format string inserted below.
                text = startLiteral.Value;
                arguments = new Compilation.NodeList(1);
            }
            else
            {
                arguments = new Compilation.NodeList(parts.Count);
                System.Text.StringBuilder builder = new System.Text.StringBuilder(startLiteral.Value);
                int index = 0;
                // Worked example: start "a", parts [P0, " b ", P1] and end "c". P0 has alignment 5
                // and format X, and P1 has neither. The loop builds a{0,5:X} b {1}c and adds P0
                // and P1 as arguments.
                while (index < parts.Count)
                {
                    if (index % 2 != 0)
                    {
                        builder.Append(((Literals.String.StringLiteral)parts[index]).Value);
                        index++;
                        continue;
                    }
                    // index / 2 numbers the placeholders 0, 1, 2…, because literal pieces fill the
                    // odd slots between them.
                    builder.Append('{').Append(index / 2);
                    Placeholders.PlaceholderNode placeholder = (Placeholders.PlaceholderNode)parts[index];
                    if (placeholder.GetInnerNode() != null)
                    {
                        builder.Append(',');
                        // ResolveAlignment may report an out-of-range value, but it still returns
                        // that value, and the value is written.
                        Nullable<int> alignment = placeholder.ResolveAlignment(options);
                        if (alignment != null)
                        {
                            builder.Append(alignment.Value);
                        }
                    }
                    if (placeholder.Format != null)
                    {
                        builder.Append(':');
                        builder.Append(placeholder.Format);
                    }
                    builder.Append('}');
                    // Each placeholder is resolved as it is numbered, so argument order matches
                    // the indices written into the format string.
                    arguments.Add(new Ast.ListItem(placeholder.TSpy9abYHL(options)));
                    index++;
                }
                builder.Append(endLiteral.Value);
                text = builder.ToString();
            }
            // Inserting at 0 puts the format string ahead of the placeholder values, the order the
            // format call takes.
            arguments.InsertAt(0, new Ast.ListItem(new Literals.String.StringLiteral(options.GetSelection(), text, startLiteral.m7vyGV3LWM())));
            NODyITWjuS = ExpressionModel.EmitState.Value;
            // gQSyyqMeb0 takes the same FUE4Kln6Co9 value whose members FindFormatMethod searches.
            gQSyyqMeb0 = options.GetSelection().FUE4Kln6Co9;
            return this;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Emit(ILWriting.ILWriter writer)
        {
            if (this.parts == null)
            {
                // Two string-table replacements run on the start literal. Comparing the result
                // with the original shows whether anything changed.
                string unescaped = startLiteral.Value.Replace(Messages.StringTable.XXj41KveaYT(123800), Messages.StringTable.XXj41KveaYT(6660)).Replace(Messages.StringTable.XXj41KveaYT(123808), Messages.StringTable.XXj41KveaYT(40336));
                if (unescaped != startLiteral.Value)
                {
                    // A new constant is emitted only for changed text. Otherwise the literal emits
                    // itself.
                    new IL.Strings.StringConstant(writer.OOvFdisVTf(), unescaped, fVQyfuNfgR).Emit(writer);
                }
                else
                {
                    startLiteral.Emit(writer);
                }
                return;
            }
            // Emit receives no options, so an option set is rebuilt from the writer. A missing
            // method means nothing is emitted.
            ModelMethods.AttributeBuilderSource formatMethod = FindFormatMethod(new Data.Options.OptionSet(writer.eo1FjKmTtJ()));
            if (formatMethod == null)
            {
                return;
            }
            CallEmission.MethodCallEmitter callEmitter = new CallEmission.MethodCallEmitter();
            callEmitter.Emit(writer, formatMethod, arguments, fVQyfuNfgR);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Visit(FlowAnalysis.CanHandleContext context)
        {
            // Text without placeholders has no children to visit.
            if (parts is null) {
                return;
			}
            foreach (ExpressionModel.Expression2 part in parts)
                part.Visit(context);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ModelMethods.AttributeBuilderSource FindFormatMethod(Data.Options.OptionSet options)
        {
            // Gathers the candidate members named by a string-table entry on FUE4Kln6Co9. The
            // CollectionNode then picks one against the current arguments, and callers treat a
            // null result as no match.
            IList<ModelMembers.ArrayNode> members = MemberTables.BindingContext.rhx4luc0fgd(options.GetSelection().FUE4Kln6Co9, Messages.StringTable.XXj41KveaYT(123816), true);
            OverloadResolution.CollectionNode resolver = new OverloadResolution.CollectionNode(members, OverloadResolution.CollectionNode.ResolutionFlags.rTq3jqSFlA, fVQyfuNfgR);
            return resolver.ResolveOverload<ModelMethods.AttributeBuilderSource>(options, ref arguments);
        }
    }
}
