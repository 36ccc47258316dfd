/*
 * Before preparing, builds its component from the accessor and location, and binds the argument
 * through the options' binder to set its inner expression. Scoped execution runs the base with the
 * Scoped flag turned on.
 */
using System.Runtime.CompilerServices;
using Generics;
using ExpressionModel;
using Indexing;
using EmitNodes;
using AttributeRecords;
using Data.Options;
using Arguments;
using ParameterDeclarations;
using Emit;
using ILWriting;
using Flags;
using Components;
using Checksums;

namespace Scopes
{
    internal class ScopedWrapper : IndexNode
    {
        private readonly AccessorMethod accessor;
        private readonly Argument argument;

        public ScopedWrapper(AccessorMethod accessor, Argument argument, Context.SourceLocation location) : base(null, null, location)
        {
            this.accessor = accessor;
            this.argument = argument;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Prepare(OptionSet options)
        {
            this.Component = new ComponentBase((ChecksumCalculator)accessor, Location);
            // Both assignments must come before base preparation, which then sees the new
            // component and inner expression.
            this.Inner = options.Reference.Binder.ForArgument(argument).Bind(options, Location);
            return base.Prepare(options);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ExecuteScoped(ILWriter writer)
        {
            using (BitFlags.FlagScope scope = writer.ApplyFlag(BitFlags.EmitFlag.Scoped, true))
            {
                base.ExecuteScoped(writer);
            }
        }
    }
}
