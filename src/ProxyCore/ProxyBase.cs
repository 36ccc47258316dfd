/*
 * Resolves a node to a value of the target type and emits IL that produces it. ResolveWithHandler
 * checks the child nodes and takes the result type from the options, using the inner type for
 * class proxies. It then builds a source from that type, which it stores in _source. EmitBody
 * either emits a method call through that source or zero-initialises the result type. Resolution
 * must run first, because it sets both ResultType and _source, and EmitBody reads them. Dispatch
 * passes the child nodes on to the visitor context.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

using App.Visiting;
using CallEmission;
using Compilation;
using Data.Options;
using Emission;
using ILWriting;
using ExpressionModel;


namespace ProxyCore
{

    public abstract class ProxyBase : StatementExpressions.BaseHandler
    {
        /// <summary>
        /// Child nodes, which may be null, in which case validation and dispatch skip them;
        /// CreateSource takes them by ref and may replace them.
        /// </summary>
        private NodeList _nodes;
        /// <summary>
        /// Stays null unless resolution gets as far as CreateSource; when non-null, EmitBody emits
        /// a call through it instead of initobj.
        /// </summary>
        private ModelMethods.AttributeBuilderSource _source;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ProxyBase(NodeList nodes, Context.SourceLocation location)
        {
            _nodes = nodes;
            Location = location;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeList GetInnerHandler()
        {
            return _nodes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ValidateState()
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 VisitCallSite(OptionSet options)
        {
            throw new NotSupportedException(Messages.StringTable.Get(14504));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 ResolveWithHandler(OptionSet options)
        {
            // The state is set before any check, so it stays Resolving even when an early return
            // follows.
            State = EmitState.Resolving;

            // The cast throws InvalidCastException if options.Inner holds some other type.
            AttributeModel.BindingOptions binding = (AttributeModel.BindingOptions)options.Inner;

            // The ValueContext flag lasts only for validation and source creation; it is released
            // before the self-reference check below.
            using (options.Set(OptionSet.OptionFlags.ValueContext))
            {
                if (_nodes != null)
                {
                    bool hasErrors;
                    _nodes.ValidateTypes(options, out hasErrors);

                    // Any child type error is reported once and ends resolution with null, so no
                    // source is built.
                    if (hasErrors)
                    {
                        options.GetSiblingCursor().ReportError(1975, Location, Messages.StringTable.Get(145176));
                        return null;
                    }
                }

                ResultType = options.GetDocumentRange();

                // ClassProxy and its subclasses resolve to the inner type; when there is none, or
                // the range is open, they return without a source, so EmitBody takes the initobj
                // path.
                if (this is ProxyTypes.ClassProxy)
                {
                    if (options.GetDocumentRange().GetInnerType() == null)
                        return this;

                    ResultType = options.GetDocumentRange().GetInnerType();

                    if (options.GetDocumentRange().IsOpen())
                    {
                        options.GetSiblingCursor().ReportWarning(522, Location, Messages.StringTable.Get(145348), binding.GetName());
                        return this;
                    }
                }

                _source = ExpressionModel.Expression2.CreateSource(options, ResultType, ref _nodes, Location);
            }

            // Warns when the created source's definition is the same object as the binding
            // target's own definition.
            if (_source != null && ReferenceEquals(_source.GetDefinition(), binding.GetTarget().GetDefinition()))
                options.GetSiblingCursor().ReportWarning(516, Location, Messages.StringTable.Get(145464), binding.GetName());

            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitBody(ILWriter writer)
        {
            if (_source != null)
            {
                MethodCallEmitter emitter = default(MethodCallEmitter);
                emitter.receiver = new PassThroughVisitor(ResultType, Location);
                emitter.EmitCore(writer, _source, _nodes, false, null);
                return;
            }

            // A void result leaves nothing to initialise, so nothing is emitted.
            if (ReferenceEquals(ResultType, writer.GetKnownTypes().Void))
                return;

            // Loads the address in argument 0, which initobj then fills with ResultType's default
            // value.
            writer.Emit(OpCodes.Ldarg_0);
            writer.Emit(OpCodes.Initobj, ResultType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitEntry(ILWriter writer)
        {
            EmitBody(writer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispatch(FlowAnalysis.CanHandleContext context)
        {
            if (_nodes != null)
                _nodes.EmitItems(context, null);
        }
    }

}
