/*
 * Resolves a named reference to a constant into a value of the owner's type. ResolveTarget caches
 * the result together with its type. ResolveCore uses a flag to detect circular resolution,
 * converts the result to the owner's type and reports failed conversions, and it falls back to a
 * wrapped or default value when nothing usable remains.
 */
using System.Runtime.CompilerServices;
using App.Visitors;
using CodeWrapping;
using Data.Options;
using Dynamic.Conversion;
using ModelTypes;
using Messages;
using Checksums;
using NewArrays;
using EnumMemberDeclarations;
using MemberContexts;
using ExpressionModel;

namespace Naming
{
    public class NamedReference : ExpressionVisitor
    {
        /// <summary>
        /// Set only while this reference's expression is being resolved, so a re-entry during that
        /// time means the reference depends on itself.
        /// </summary>
        private bool resolving;
        private readonly ChecksumCalculator owner;
        private string name;

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return name;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                name = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 ResolveTarget(OptionSet options)
        {
            // Once a type has been recorded, the earlier result is returned, so resolution runs
            // only once.
            if (gQSyyqMeb0 != null)
            {
                return eFdfHgXVif;
            }

            OptionSet.OptionFlags flags = OptionSet.OptionFlags.InferType;
            if ((object)owner is ProxyBuilder)
            {
                flags |= OptionSet.OptionFlags.FromProxy;
            }
            OptionSet resolveOptions = new OptionSet((VisitContext)owner, flags);
            eFdfHgXVif = ResolveCore(resolveOptions);
            gQSyyqMeb0 = eFdfHgXVif.Type;
            return eFdfHgXVif;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual Expression2 ResolveCore(OptionSet options)
        {
            // A nested call that arrives while the flag is still set reports a circular-reference
            // diagnostic and drops the expression, which breaks the cycle.
            if (!resolving)
            {
                resolving = true;
                eFdfHgXVif = eFdfHgXVif.TSpy9abYHL(options);
            }
            else
            {
                owner.FindModule().O2unWMou62().QtI4BKvky1N(110, eFdfHgXVif.m7vyGV3LWM(), StringTable.XXj41KveaYT(42766), Describe());
                eFdfHgXVif = null;
            }
            resolving = false;

            if (eFdfHgXVif != null)
            {
                ValueNode node = eFdfHgXVif as ValueNode;
                if (node != null)
                {
                    node = owner.E9iaqLqqj92(options, node);
                }
                // A failed conversion is reported unless the expression is a NewArrayNode. In both
                // cases the expression becomes null here and falls through to the default below.
                if (node == null && !(eFdfHgXVif is NewArrayNode))
                {
                    // The error that is reported depends on the owner type check and on whether
                    // the expression was a value.
                    if (TypeInfo.IsValueTypeInfo(owner.zceao9qtbu6()))
                    {
                        P18ISWOI38(options, owner.zceao9qtbu6(), eFdfHgXVif.m7vyGV3LWM(), Describe());
                    }
                    else if (eFdfHgXVif is ValueNode)
                    {
                        eFdfHgXVif.Q8ta6Xd7LU6(options, owner.zceao9qtbu6(), false);
                    }
                    else
                    {
                        OwbIkPFRbv(options, eFdfHgXVif.m7vyGV3LWM(), Describe());
                    }
                }
                eFdfHgXVif = node;
            }

            if (eFdfHgXVif != null)
            {
                return eFdfHgXVif;
            }

            // Cycles and failures still produce an expression: either a wrapped value for the
            // owner type or a typed node with a null value, and it is resolved before it is
            // returned.
            eFdfHgXVif = CallEmitter.WrapValue(owner.zceao9qtbu6(), m7vyGV3LWM());
            if (eFdfHgXVif == null)
            {
                eFdfHgXVif = ValueNode.CreateTypedNode(owner.zceao9qtbu6(), null, m7vyGV3LWM());
            }
            eFdfHgXVif = eFdfHgXVif.TSpy9abYHL(options);
            return eFdfHgXVif;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Describe()
        {
            // An unnamed reference describes the owner itself, while a named one joins the owner's
            // ContainingType text, a separator string and the name.
            if (Name == null)
            {
                return owner.GetDiagnosticText();
            }
            return owner.ContainingType.GetDiagnosticText() + StringTable.XXj41KveaYT(25006) + Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object AcceptVisitor(NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// The value expression of owner (an enum member's or a constant's), written at location.
        /// </summary>
        public NamedReference(ChecksumCalculator owner, Expression2 inner, Context.SourceLocation location) : base(inner)
        {
            this.owner = owner;
            this.location = location;
        }
    }
}
